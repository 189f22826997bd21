/*
 * Holds a selected index and item, and seeds a new NativeListPickerDialogViewModel with them on
 * each GetListPicker call, returning it as the generic dialog view model type.
 */
using Obnevio.Mobile.Core.ViewModel.Dialog;

namespace Obnevio.Mobile.Droid.Util.User_Interface
{
    public class SliderListPicker : Core.Util.User_Interface.ISliderListPicker
    {
        public int SelectedIndex { get; set; }
        public ListPickerDialogItem SelectedItem { get; set; }

        public ListPickerDialogViewModel<ListPickerDialogItem> GetListPicker()
        {
            return new NativeListPickerDialogViewModel()
            {
                SelectedIndex = this.SelectedIndex,
                SelectedItem = this.SelectedItem
            };
        }
    }
}
