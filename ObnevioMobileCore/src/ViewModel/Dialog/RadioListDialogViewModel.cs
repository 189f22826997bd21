/*
 * Generic single-choice list dialog. Tapping an item records its index and runs OKCommand at once,
 * and OK then puts that index and item into the result. TextRadioListDialogViewModel fixes the
 * item type to ListPickerDialogItem.
 */
using System.Collections.Generic;
using System.Windows.Input;
using MvvmCross.Commands;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    public class RadioListDialogViewModel<TItem> : BaseDialogViewModel<ListPickerDialogResult<TItem>>
where TItem : IListPickerDialogItem
    {
        public List<TItem> Items { get; set; }

        public virtual string Message { get; set; }

        public bool ShouldShowMessage
        {
            get { return !string.IsNullOrWhiteSpace(Message); }
        }

        public int SelectedIndex { get; set; }

        public ICommand ItemClickCommand
        {
            // A new command instance is created on every read.
            get { return new MvxCommand<TItem>(ItemClick); }
        }

        private void ItemClick(TItem item)
        {
            // The item must be in Items. IndexOf returns -1 otherwise, and Items[-1] in OK would
            // throw.
            SelectedIndex = Items.IndexOf(item);
            OKCommand.Execute(null);
        }

        protected override void OK()
        {
            Result = new ListPickerDialogResult<TItem>
            {
                SelectedIndex = SelectedIndex,
                SelectedItem = Items[SelectedIndex]
            };
            base.OK();
        }
    }

    public class TextRadioListDialogViewModel : RadioListDialogViewModel<ListPickerDialogItem>
    {
    }
}
