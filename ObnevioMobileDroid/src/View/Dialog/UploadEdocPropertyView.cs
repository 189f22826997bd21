/*
 * Pairs UploadEdocPropertyViewModel and UploadEdocResult with BaseDialogView and gives its layout;
 * OnContentViewSet only calls the base.
 */
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Widget;
using Obnevio.Mobile.Core.ViewModel.Dialog;

namespace Obnevio.Mobile.Droid.View.Dialog
{
    public class UploadEdocPropertyView : BaseDialogView<UploadEdocPropertyViewModel, UploadEdocResult>
    {
        protected override int DialogResource => Resource.Layout.dialog_upload_edoc_property;

        protected override void OnContentViewSet()
        {
            base.OnContentViewSet();
        }
    }
}
