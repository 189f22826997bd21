/*
 * Selection position marker: None, Begin or End.
 */
namespace Obnevio.Mobile.Core.ViewModel.Document
{
    public enum SelectedPos
    {
        None, Begin, End
    }
}
