/*
 * Library picker actions; Add is the only value declared.
 */
namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    public enum LibraryPickerAction
    {
        Add
    }
}
