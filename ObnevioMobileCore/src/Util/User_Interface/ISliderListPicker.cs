/*
 * List picker exposing selection by index or by item, plus its underlying list picker dialog view
 * model.
 */
using Obnevio.Mobile.Core.ViewModel.Dialog;

namespace Obnevio.Mobile.Core.Util.User_Interface
{
    public interface ISliderListPicker
    {
        int SelectedIndex { get; set; }
        ListPickerDialogItem SelectedItem { get; set; }
        ListPickerDialogViewModel<ListPickerDialogItem> GetListPicker();
    }
}
