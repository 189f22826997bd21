/*
 * Builds a radio-button list at runtime from the view model's items, one button per item added to
 * the layout's RadioGroup. Each button's click stores its item's index as SelectedIndex, and the
 * button whose index equals the current SelectedIndex starts checked. TextRadioListDialogView only
 * narrows ViewModel to the text view model.
 */
using Android.Views;
using Android.Widget;
using Obnevio.Mobile.Core.ViewModel.Dialog;

namespace Obnevio.Mobile.Droid.View.Dialog
{
    public class RadioListDialogView<TItem> : BaseDialogView<RadioListDialogViewModel<TItem>, ListPickerDialogResult<TItem>> where TItem : IListPickerDialogItem
    {
        protected override int DialogResource
        {
            get { return Resource.Layout.DialogRadioList; }
        }

        public override Android.App.Dialog OnCreateDialog(Android.OS.Bundle savedState)
        {
            var dialog = base.OnCreateDialog(savedState);
            var radioGroup = DialogContentView.FindViewById<RadioGroup>(Resource.Id.listRadioGroup);

            foreach (var listItem in ViewModel.Items)
            {
                // IndexOf returns the first match, so duplicate items share one index; clicking
                // either stores that index and both are checked at start.
                var listIndex = ViewModel.Items.IndexOf(listItem);

                var listRadioButton = new RadioButton(CurrentContext)
                {
                    LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent),
                    Text = listItem.ItemText,
                };
                listRadioButton.SetTextColor(Android.Graphics.Color.Black);

                // listIndex is declared inside the loop, so each click handler captures its own
                // index rather than the last one.
                listRadioButton.Click += (sender, args) =>
                {
                    ViewModel.SelectedIndex = listIndex;
                };

                radioGroup.AddView(listRadioButton);

                if (listIndex == ViewModel.SelectedIndex)
                {
                    // Checked is set after the button joins the RadioGroup, letting the group keep
                    // only one button checked.
                    listRadioButton.Checked = true;
                }
            }

            return dialog;
        }
    }

    public class TextRadioListDialogView : RadioListDialogView<ListPickerDialogItem>
    {
        public new TextRadioListDialogViewModel ViewModel
        {
            // A direct cast, so reading it throws if the assigned view model is not a
            // TextRadioListDialogViewModel.
            get { return (TextRadioListDialogViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }
    }
}
