namespace Obnevio.Mobile.Droid.View.Document
{
    using Android.OS;
    using Android.Views;
    using Android.Widget;
    using Obnevio.Mobile.Core.ViewModel.Document;
    using Obnevio.Mobile.Droid.View.Base;
    using MvvmCross.Platforms.Android.Binding.BindingContext;
    using System.Threading.Tasks;

    /// <summary>
    /// This fragment contains the page of annotation information for an audit entry that contains the sticky note text
    /// </summary>
    [BaseFragment.Panel(Identifier)]
    public class StickyNoteHistoryFragment : BaseFragment<StickyNoteHistoryViewModel>
    {
        /// <summary>
        /// Shares the "annotation" identifier and stack id with the annotation fragments, so they
        /// occupy the same panel stack.
        /// </summary>
        public const string Identifier = "annotation";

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

            View view = this.BindingInflate(Resource.Layout.stickynote_history, null);

            _cancelButton = view.FindViewById<ImageButton>(Resource.Id.cancel_button);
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

            if (this.ViewModel != null)
            {
                // The view model pushes annotation edits through this fragment to the document
                // view model.
                this.ViewModel.PushAnnotationChangeFunc = PushAnnotationChangeFunc;
            }
        }

        /// <summary>
        /// Gets the document fragment.
        /// </summary>
        /// <returns>The document fragment.</returns>
        private DocumentFragment GetDocumentFragment()
        {
            // The parent container is preferred; the main activity's top-right panel is the
            // fallback.
            DocumentFragment documentFragment = this.ParentContainer as DocumentFragment;
            if (documentFragment != null)
            {
                return documentFragment;
            }

            documentFragment = MainActivity.InstanceMainActivity.TopRight.Fragment as DocumentFragment;
            if (documentFragment != null)
            {
                return documentFragment;
            }

            return null;
        }

        /// <summary>
        /// Pushes the annotation changed.
        /// </summary>
        /// <param name="annotationInfo">The annotation information.</param>
        /// <returns>A task whether the push succeeded.</returns>
        private Task<bool> PushAnnotationChangeFunc(Core.Model.BusinessLayer.Annotation.AnnotationInfo annotationInfo)
        {
            DocumentFragment documentFragment = this.GetDocumentFragment();
            // Returns null, not a task, when no document fragment or view model is found.
            return documentFragment?.ViewModel?.PushChangedAnnotation(annotationInfo);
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

            // Unlike the annotation fragments there is no dialog branch, so a dialog placement
            // falls through to hiding side panels.
            if (this.Placement == FragmentPlacement.FullScreen)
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
