namespace Obnevio.Mobile.Droid.View.Document
{
    using Android.OS;
    using Android.Views;
    using Android.Widget;
    using Obnevio.Mobile.Core.ViewModel.Document;
    using Obnevio.Mobile.Droid.View.Base;
    using MvvmCross.Platforms.Android.Binding.BindingContext;

    /// <summary>
    /// Fragment that shows the annotation detail.
    /// </summary>
    /// <seealso cref="BaseFragment{Core.ViewModel.Document.AnnotationDetailViewModel}" />
    [BaseFragment.Panel(Identifier)]
    public class AnnotationDetailFragment : BaseFragment<AnnotationDetailViewModel>
    {
        /// <summary>
        /// The identifier for the fragment.
        /// </summary>
        public const string Identifier = "annotation";

        /// <summary>
        /// Gets the stack identifier.
        /// </summary>
        /// <value>
        /// The stack identifier.
        /// </value>
        public override string StackId => Identifier;

        /// <summary>
        /// The cancel button.
        /// </summary>
        private ImageButton _cancelButton;

        /// <summary>
        /// Initialize a view
        /// </summary>
        /// <param name="inflater">The LayoutInflater object that can be used to inflate any views in the fragment.</param>
        /// <param name="container">The container that the view will be attached to.</param>
        /// <param name="savedInstanceState">Any saved state that the Fragment can use to resume.</param>
        /// <returns>A created view.</returns>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base view is discarded; the bound layout below is the fragment's view.
            base.OnCreateView(inflater, container, savedInstanceState);

            View view = this.BindingInflate(Resource.Layout.annotation_detail, null);

            _cancelButton = view.FindViewById<ImageButton>(Resource.Id.cancel_button);
            // The handler is attached to a freshly inflated button on each view creation.
            _cancelButton.Click += this.CancelButtonOnClick;

            return view;
        }

        /// <summary>
        /// Called when the activity has been created.
        /// </summary>
        /// <param name="savedInstanceState">The saved instance state.</param>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // Only dialog placement gets the bottom-to-top animation.
            if (this.ShowsDialog)
            {
                this.Dialog.Window.SetWindowAnimations(Resource.Style.AnimatedFragmentDialogBottomToTopTheme);
            }
        }

        /// <summary>
        /// The cancel button on click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The event arguments.</param>
        private void CancelButtonOnClick(object sender, System.EventArgs eventArgs)
        {
            // Closing needs an activity that hosts fragment containers; otherwise the tap is
            // ignored.
            if (!(this.Activity is IFragmentContainer))
            {
                return;
            }

            // Dialogs close through the view model command, full-screen fragments through the
            // parent, anything else by hiding side panel fragments.
            if (this.Placement == FragmentPlacement.Dialog)
            {
                this.ViewModel.CloseCommand.Execute(null);
            }
            else if (this.Placement == FragmentPlacement.FullScreen)
            {
                this.ParentContainer.CloseFragment(this);
            }
            else
            {
                ((ISidePanelFragmentContainer)this.ParentContainer).HideSidePanelFragments();
            }
        }
    }
}
