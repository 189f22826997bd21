/*
 * Lets the user pick one list item, with an optional message and an apply-to-all flag. On OK it
 * finds the selected item, packs its index, the item itself and the flag into the dialog result,
 * and then hands off to the base OK.
 */
using Obnevio.Mobile.Core.Resources;
using System.Collections.Generic;
using MvvmCross.Commands;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    public class ConflictFileDialogViewModel : BaseDialogViewModel<ListPickerDialogResultEx<ListPickerDialogItem>>
    {
        public List<ListPickerDialogItem> Items { get; set; }

        public virtual string Message { get; set; }

        public bool ShouldShowMessage
        {
            get { return !string.IsNullOrWhiteSpace(Message); }
        }

        public int SelectedIndex { get; set; }

        public string SubMessage { get; set; } = Strings.UI_CONFLICT_SUBTITLE;

        public string Doc { get; set; }

        public string ApplyAllString { get; set; } = Strings.UI_CONFLICT_APPLYTOALL;

        public bool ApplyAll { get; set; }

        protected override void OK()
        {
            // If several items are selected, the last one wins. If none is selected, SelectedIndex
            // keeps its earlier value, so Items must have an entry at that index.
            foreach (var i in Items)
            {
                if (i.IsSelected)
                {
                    SelectedIndex = Items.IndexOf(i);
                }
            }

            Result = new ListPickerDialogResultEx<ListPickerDialogItem>
            {
                ApplyAll = ApplyAll,
                SelectedIndex = SelectedIndex,
                SelectedItem = Items[SelectedIndex]
            };
            base.OK();
        }
    }
}
