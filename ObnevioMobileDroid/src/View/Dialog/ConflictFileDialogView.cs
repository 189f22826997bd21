/*
 * Shows a conflict-file dialog as a radio group built at runtime, with one radio button per
 * view-model item in list order, and writes the user's choice back into the items' IsSelected
 * flags. OnContentViewSet fills the group once the base content view exists. OnCheckedChange turns
 * the checked button's id into a child position, which works because the group's children and
 * Items line up by index.
 */
using Android.Views;
using Android.Widget;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Droid.Bindings.Views;
using Obnevio.Mobile.Droid.View.Dialog;

namespace Obnevio.Mobile.Droid.View.Dialog
{
    public class ConflictFileDialogView : BaseDialogView<ConflictFileDialogViewModel, ListPickerDialogResultEx<ListPickerDialogItem>>
    {
        protected override int DialogResource => Resource.Layout.dialog_conflict_file;

        protected override void OnContentViewSet()
        {
            base.OnContentViewSet();
            RadioGroup radioGroup = DialogContentView.FindViewById<RadioGroup>(Resource.Id.dialog_conflict_file_group);

            // Buttons are added in Items order, so child index i always belongs to Items[i].
            for (int i = 0; i < ViewModel.Items.Count; i++)
            {
                RadioButton currRadioButton = new RadioButton(DialogContentView.Context);
                currRadioButton.Text = ViewModel.Items[i].ItemText;
                radioGroup.AddView(currRadioButton);
            }

            radioGroup.CheckedChange += OnCheckedChange;
        }

        private void OnCheckedChange(object sender, RadioGroup.CheckedChangeEventArgs e)
        {
            int checkedId = e.CheckedId;
            RadioGroup radioGroup = (RadioGroup)sender;
            // The buttons get no explicit ids, so the checked id is mapped back to its child
            // index; for example, checking the third button gives pos 2 and selects Items[2].
            int pos = radioGroup.IndexOfChild(radioGroup.FindViewById(checkedId));

            // Clears every flag first, so only the picked item stays selected.
            foreach (var entry in ViewModel.Items)
            {
                entry.IsSelected = false;
            }
            ViewModel.Items[pos].IsSelected = true;
        }
    }
}
