/*
 * List picker item with an integer id, display text and a settable selection flag.
 */
namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    public interface IListPickerDialogItem
    {
        int ItemId { get; }
        string ItemText { get; }
        bool IsSelected { get; set; }
    }
}
