/*
 * Dialog placement options, Middle or Bottom, as the values name them.
 */
namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    public enum DialogStyle
    {
        Middle,
        Bottom
    }
}
