/*
 * Bridge object that page JavaScript calls through the names in its Export attributes. Each method
 * forwards to the MetadataViewModel held in ViewModel and returns quietly while that property is
 * null.
 */
using Android.Webkit;
using Java.Interop;
using Obnevio.Mobile.Core.ViewModel.Metadata;
using MvvmCross;

namespace Obnevio.Mobile.Droid.View.Metadata
{
    /// <summary>
    /// One instance is made per cached web view and registered as that web view's JavaScript
    /// interface; MetadataFragment assigns ViewModel when its activity is created.
    /// </summary>
    public class MetadataJsProxy : JS2CS
    {
        public MetadataViewModel ViewModel { get; set; }

        /// <summary>
        /// JavaScript calls the Export string, such as syncAllFields, not the C# name, so changing
        /// the string breaks calls from the page.
        /// </summary>
        [Export("syncAllFields")]
        public void SyncAllFields()
        {
            // Guards against calls that arrive before the fragment has attached a view model.
            if (this.ViewModel == null)
                return;

            this.ViewModel.SyncAllFieldsCommand.Execute(null);
        }

        [Export("showChooseTemplate")]
        public void ShowChooseTemplate()
        {
            if (this.ViewModel == null)
                return;

            this.ViewModel.ShowChooseTemplateCommand.Execute(null);
        }

        /// <summary>
        /// The task from SetValueAsync is not awaited, so this returns to JavaScript before the
        /// value is stored.
        /// </summary>
        [Export("setValue")]
        public void SetValue(int fieldId, int indexId, string value, bool isRemoved)
        {
            if (this.ViewModel == null)
                return;
            this.ViewModel.SetValueAsync(fieldId, indexId, value, isRemoved);
        }

        [Export("showAddRemoveFields")]
        public void ShowAddRemoveFields()
        {
            if (this.ViewModel == null) return;
            this.ViewModel.ShowAddRemoveFieldsCommand.Execute(null);
        }

        [Export("saveAfterValidation")]
        public void SaveAfterValidation()
        {
            if (this.ViewModel == null) return;
            this.ViewModel.SaveAfterValidationCommand.Execute(null);
        }

        [Export("trySave")]
        public void TrySave()
        {
            if (this.ViewModel == null)
                return;
            this.ViewModel.TrySave();
        }

        /// <summary>
        /// The page's canClose call is handled as a back action on the view model.
        /// </summary>
        [Export("canClose")]
        public void CanClose()
        {
            if (this.ViewModel == null)
                return;
            this.ViewModel.DoBack();
        }

        /// <summary>
        /// The field and index ids are passed through unchanged; the view model decides which list
        /// to show.
        /// </summary>
        [Export("showListPicker")]
        public void ShowListPicker(int fieldId, int indexId)
        {
            if (this.ViewModel == null)
                return;
            this.ViewModel.ShowListPicker(fieldId, indexId);
        }

        /// <summary>
        /// The value string comes from the page as is; this method does not parse or check it.
        /// </summary>
        [Export("showDatePicker")]
        public void ShowDatePicker(int fieldId, int indexId, string value)
        {
            if (this.ViewModel == null)
                return;
            this.ViewModel.ShowDatePicker(fieldId, indexId, value);
        }

        [Export("showTimePicker")]
        public void ShowTimePicker(int fieldId, int indexId, string value)
        {
            if (this.ViewModel == null)
                return;
            this.ViewModel.ShowTimePicker(fieldId, indexId, value);
        }

        [Export("showDateTimePicker")]
        public void ShowDateTimePicker(int fieldId, int indexId, string value)
        {
            if (this.ViewModel == null)
                return;
            this.ViewModel.ShowDateTimePicker(fieldId, indexId, value);
        }

        /// <summary>
        /// Android's WebView calls interface methods on a background thread, so handlers of this
        /// refresh must move web view work to the UI thread themselves.
        /// </summary>
        [Export("refreshWebView")]
        public void RefreshWebView()
        {
            if (this.ViewModel == null)
                return;
            this.ViewModel.RefreshWebView();
        }

        [Export("enableWebView")]
        public void EnableWebView()
        {
            if (this.ViewModel == null)
                return;
            this.ViewModel.EnableWebView();
        }

        /// <summary>
        /// Asks the view model to hide the soft keyboard; no return value goes back to the page.
        /// </summary>
        [Export("dismissKeyboard")]
        public void DismissKeyboard()
        {
            if (this.ViewModel == null)
                return;
            this.ViewModel.DismissKeyboard();
        }        
    }
}
