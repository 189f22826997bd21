namespace Obnevio.Mobile.Droid.View.Document
{
    using Android.OS;
    using Android.Views;
    using Android.Views.InputMethods;
    using Android.Widget;
    using Obnevio.Mobile.Core.ViewModel.Document;
    using Obnevio.Mobile.Droid.View.Base;
    using MvvmCross.Platforms.Android.Binding.BindingContext;
    using System.Threading.Tasks;

    /// <summary>
    /// Fragment that shows the annotation metadata.
    /// </summary>
    /// <seealso cref="Obnevio.Mobile.Droid.View.Base.BaseFragment{Obnevio.Mobile.Core.ViewModel.Document.AnnotationMetadataViewModel}" />
    /// <seealso cref="Android.Views.View.IOnClickListener" />
    [BaseFragment.Panel(Identifier)]
    public class AnnotationMetadataFragment : BaseFragment<AnnotationMetadataViewModel>, View.IOnClickListener
    {
        /// <summary>
        /// The identifier for this fragment.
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
        /// The container
        /// </summary>
        private TableLayout _container;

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

            View view = this.BindingInflate(Resource.Layout.annotation_metadata, null);

            _cancelButton = view.FindViewById<ImageButton>(Resource.Id.cancel_button);
            // The handler is attached to a freshly inflated button on each view creation, so
            // handlers do not stack.
            _cancelButton.Click += this.CancelButtonOnClick;

            _container = view.FindViewById<TableLayout>(Resource.Id.container_layout_annotation);
            // Making the container clickable lets a tap on empty space reach OnClick and close the
            // keyboard.
            _container.Clickable = true;
            _container.SetOnClickListener(this);

            return view;
        }

        /// <summary>
        /// Called when the activity has been created.
        /// </summary>
        /// <param name="savedInstanceState">The saved instance state.</param>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // Only dialog placement gets the bottom-to-top animation; Dialog is accessed only when
            // ShowsDialog is true.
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
            // Returns null, not a task, when no document fragment or view model is found, so
            // callers must handle a null task.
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

            // How the panel closes depends on placement: dialogs close through the view model,
            // full-screen fragments through the parent, side panels by hiding all side panel
            // fragments.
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

        /// <summary>
        /// Called when a view has been clicked.
        /// </summary>
        /// <param name="v">The view that was clicked.</param>
        public void OnClick(View v)
        {
            // Only taps on the container hide the keyboard; other views are ignored.
            if (v == this._container)
            {
                InputMethodManager inputManager = (InputMethodManager)this.Activity.GetSystemService(Android.Content.Context.InputMethodService);
                inputManager.HideSoftInputFromWindow(this._container.WindowToken, HideSoftInputFlags.None);
            }
        }
    }
}
