/*
 * Shows a document's metadata panel from a bound layout and then adjusts four text entries by
 * hand. The map link and links entries get a blue or light grey color, and the tags and sign
 * entries get a blue or grey text style. Each choice comes from a view model flag that is read
 * once, when the activity is created. While the view exists, the fragment listens to the view
 * model and scrolls the metadata down when the advanced section is shown.
 */
namespace Obnevio.Mobile.Droid.View.Document
{
    using Android.Graphics;
    using Android.OS;
    using Android.Views;
    using Android.Widget;
    using Obnevio.Mobile.Core.ViewModel.Document;
    using Obnevio.Mobile.Droid.View.Base;
    using MvvmCross.Platforms.Android.Binding.BindingContext;
    using System.ComponentModel;

    /// <summary>
    /// Registers the fragment as a panel under Identifier, which StackId also returns.
    /// </summary>
    [BaseFragment.Panel(Identifier)]
    public class DocumentMetadataFragment : BaseFragment<DocumentMetadataViewModel>
    {
        public const string Identifier = "documentMetadata";

        public override string StackId => Identifier;

        private TextView _openMapLink;
        private TextView _editTagsTextValue;
        private TextView _linksTextValue;
        private TextView _signTextValue;
        private ScrollView _metadatascrollview;

        private Color clickEnabledColor;
        private Color clickDisabledColor;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // A null container falls back to the fragment's own Container before the base call.
            base.OnCreateView(inflater, container ?? Container, savedInstanceState);
            View view = this.BindingInflate(Resource.Layout.document_metadata, null);

            return view;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // Resolved here because a Context is needed; both colors are used only for the two
            // text entries below.
            clickEnabledColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(this.Context, Resource.Color.obneVioBlue));
            clickDisabledColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(this.Context, Resource.Color.grey_light));

            _openMapLink = this.View.FindViewById<TextView>(Resource.Id.document_metadata_entry_open_map_link);
            _openMapLink.SetTextColor(ViewModel.ShouldEnableLocationCommand ? clickEnabledColor : clickDisabledColor);

            _linksTextValue = this.View.FindViewById<TextView>(Resource.Id.document_metadata_entry_links_text);
            _linksTextValue.SetTextColor(ViewModel.LinksDetailEnabled ? clickEnabledColor : clickDisabledColor);

            _editTagsTextValue = this.View.FindViewById<TextView>(Resource.Id.document_metadata_entry_tags_edit);
            // The one-argument SetTextAppearance exists only from API level 23, so older devices
            // use the overload that also takes a Context.
            if ((int)Android.OS.Build.VERSION.SdkInt < 23)
            {
                _editTagsTextValue.SetTextAppearance(this.Context, ViewModel.CanEditTags ? Resource.Style.document_metadata_textview_blue : Resource.Style.document_metadata_textview_grey);
            }
            else
            {
                _editTagsTextValue.SetTextAppearance(ViewModel.CanEditTags ? Resource.Style.document_metadata_textview_blue : Resource.Style.document_metadata_textview_grey);
            }

            _signTextValue = this.View.FindViewById<TextView>(Resource.Id.document_metadata_entry_sign_text);
            if ((int)Android.OS.Build.VERSION.SdkInt < 23)
            {
                _signTextValue.SetTextAppearance(this.Context, ViewModel.IsSignEnabled ? Resource.Style.document_metadata_textview_blue : Resource.Style.document_metadata_textview_grey);
            }
            else
            {
                _signTextValue.SetTextAppearance(ViewModel.IsSignEnabled ? Resource.Style.document_metadata_textview_blue : Resource.Style.document_metadata_textview_grey);
            }

            // The handler is added on each activity creation and removed when the view is destroyed.
            this.ViewModel.PropertyChanged += this.ViewModel_PropertyChanged;

            _metadatascrollview = this.View.FindViewById<ScrollView>(Resource.Id.entry_metadata_textView);
            
        }
        public override void OnDestroyView()
        {
            // Pairs with the subscription in OnActivityCreated; without it a recreated view would
            // add a second handler, and the old one would still scroll a destroyed view.
            this.ViewModel.PropertyChanged -= this.ViewModel_PropertyChanged;
            base.OnDestroyView();
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts only when ShouldShowAdvaced changes to true; turning it false leaves the
            // scroll position alone.
            if (e.PropertyName == nameof(ViewModel.ShouldShowAdvaced))
            {
                if (ViewModel.ShouldShowAdvaced)
                { 
                    // Scrolls down by a fixed 244 dp, converted to pixels for the screen density,
                    // animating from the current position.
                    this._metadatascrollview.SmoothScrollBy(0, Setup.ConvertDpToPixel(244));
                }
            }
        }
    }
}
