/*
 * Adapter for the secure-share document list that lets each row's delete button ask the view model
 * to remove that row's entry. GetView takes the bound row from MvxAdapter, stores the row position
 * in the button's Tag and hooks deleteClicked. The handler reads the position back and calls
 * ShowRemoveDialog with it and false.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Droid.Bindings.Views;

namespace Obnevio.Mobile.Droid.View.Dialog
{
    using Context = Android.Content.Context;
    public class SecureShareDialogViewAdapter : MvxAdapter<Entry>
    {
        private SecureShareDialogViewModel secureShareViewModel;

        public SecureShareDialogViewAdapter(Context context, MvvmCross.Platforms.Android.Binding.BindingContext.IMvxAndroidBindingContext bindingContext, SecureShareDialogViewModel viewmodel)
            :base(context, bindingContext)
        {
            this.secureShareViewModel = viewmodel;
        }

        public override Android.Views.View GetView(int position, Android.Views.View convertView, ViewGroup parent)
        {
            // The base adapter builds or reuses the row and binds it to the entry.
            Android.Views.View view = base.GetView(position, convertView, parent);

            Android.Views.View deleteButton = view.FindViewById<ImageButton>(Resource.Id.secure_share_dialog_list_delete);
            // Rows are recycled, so the Tag is rewritten to the current position on each call; for
            // example, a view reused for row 4 then carries 4.
            deleteButton.Tag = position;
            // Removing the handler first keeps a recycled button from holding it twice and firing
            // twice per tap.
            deleteButton.Click -= deleteClicked;
            deleteButton.Click += deleteClicked;
            return view;
        }

        private void deleteClicked(object sender, System.EventArgs e)
        {
            if (sender is ImageButton)
            {
                var button = sender as ImageButton;
                // Reads back the position stored by GetView.
                int index = (int)button.Tag;
                secureShareViewModel.ShowRemoveDialog(index, false);
            }
        }
    }
}
