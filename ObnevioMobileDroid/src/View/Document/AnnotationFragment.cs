/*
 * Shows the annotation list of a document as a panel fragment and routes the list's user actions
 * to the document view that owns the pages. Once the activity is created, it finds the grouped
 * list view and sets the view model's action delegates. Each delegate runs on the UI thread and
 * forwards to the view model of a DocumentFragment. That fragment is found either as this
 * fragment's parent container or as the top-right panel of the main activity. A hierarchy listener
 * on the list makes link text in each added row clickable.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Obnevio.Mobile.Core;
using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using Obnevio.Mobile.Core.ViewModel.Document;
using Obnevio.Mobile.Droid.Bindings.Views;
using Obnevio.Mobile.Droid.Util;
using Obnevio.Mobile.Droid.View.Base;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System;
using System.ComponentModel;
using System.Linq;

namespace Obnevio.Mobile.Droid.View.Document
{
    /// <summary>
    /// The panel name matches Identifier, which StackId also returns.
    /// </summary>
    [BaseFragment.Panel("annotation")]
    public class AnnotationFragment : BaseFragment<AnnotationViewModel>
    {
        /// <summary>
        /// List view for list of annotation items.
        /// </summary>
        private GroupListView _annotationListView;
        public const string Identifier = "annotation";

        public override string StackId => Identifier;

        /// <summary>
        /// Runs for each row view added to the list; rows without the link text view are left
        /// unchanged, and removals need no work.
        /// </summary>
        public class LinkTextHierarchyChangeListener : Java.Lang.Object, ViewGroup.IOnHierarchyChangeListener
        {
            public void OnChildViewAdded(Android.Views.View parent, Android.Views.View child)
            {
                var annotationTextView = child.FindViewById<TextView>(Resource.Id.annotation_entry_list_linktext);
                if (annotationTextView != null)
                {
                    ViewHelper.MakeTextClickable(annotationTextView);
                }
            }

            public void OnChildViewRemoved(Android.Views.View parent, Android.Views.View child)
            {
            }
        }

        /// <summary>
        /// Oncreate Event Handler.
        /// </summary>
        /// <param name="inflater">LayoutInflater</param>
        /// <param name="container">ViewGroup</param>
        /// <param name="savedInstanceState">Bundle</param>
        /// <returns>View</returns>
        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Falls back to the fragment's own Container when Android passes no parent, and
            // returns the binding-inflated layout rather than the base result.
            base.OnCreateView(inflater, container ?? Container, savedInstanceState);
            return this.BindingInflate(Resource.Layout.annotation_list, null);
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            // Removing before adding keeps one subscription when this runs again for the same
            // fragment; subscribing before the base call lets the handler run if the base raises
            // the event during that call.
            OnActivityCreatedCalled -= AnnotationFragmentOnOnActivityCreatedCalled;
            OnActivityCreatedCalled += AnnotationFragmentOnOnActivityCreatedCalled;
            this.ViewModel.PropertyChanged -= HandlePropertyChanged;
            this.ViewModel.PropertyChanged += HandlePropertyChanged;
            base.OnActivityCreated(savedInstanceState);
        }

        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// The parent container is preferred; otherwise, in the tablet layout, the top-right panel
        /// is used, and null makes every forwarded action a no-op through the null-conditional
        /// calls.
        /// </summary>
        private DocumentFragment GetDocumentFragment()
        {
            // Get parent document fragment if it's not null
            DocumentFragment parent = ParentContainer as DocumentFragment;
            if (parent != null)
            {
                return parent;
            }

            // If we are dealing with tablet, the right panel should be the parent document fragment
            var rightPanelFragment = MainActivity.InstanceMainActivity.TopRight.Fragment as DocumentFragment;
            if (rightPanelFragment != null)
            {
                return rightPanelFragment;
            }

            return null;
        }

        private void AnnotationFragmentOnOnActivityCreatedCalled(object sender, EventArgs eventArgs)
        {
            _annotationListView = View.FindViewById<GroupListView>(Resource.Id.annotation_entry_list);

            if (ViewModel != null)
            {
                // Each delegate posts its work to the UI thread, so the document view model is
                // reached there whatever thread invokes the annotation view model.
                ViewModel.JumpToPageAction = page =>
                {
                    Activity.RunOnUiThread(() =>
                    {
                        GetDocumentFragment()?.ViewModel.JumpToPageAction(page);
                    });
                };

                ViewModel.SelectAnnotationAction = (AnnotationInfo info) =>
                {
                    Activity.RunOnUiThread(() =>
                    {
                        GetDocumentFragment()?.ViewModel.SelectAnnotationCommand.Execute(info);
                    });
                };

                ViewModel.DeleteAnnotationAction = (AnnotationInfo info) =>
                {
                    Activity.RunOnUiThread(() =>
                    {
                        GetDocumentFragment()?.ViewModel.DeleteAnnotation(info);
                    });
                };

                ViewModel.CreateAnnotationAction = () =>
                {
                    Activity.RunOnUiThread(() =>
                    {
                        GetDocumentFragment()?.ViewModel.CreateAnnotationCommand.Execute(null);
                    });
                };

                // Header keys are one higher than page, so the list index is the position of key
                // page + 1 in key order; with keys 1, 3, 4 and page 2, key 3 gives index 1, and
                // row is the child position inside that group.
                ViewModel.JumpToAnnotationAction = (int page, int row) =>
                {
                    Activity.RunOnUiThread(() =>
                    {
                        // calculate the the list index
                        int listIndex = ViewModel.AnnotationHeaders.Keys.ToList().IndexOf(page + 1);
                        // A page without an annotation header has no group, so the jump is
                        // dropped.
                        if (listIndex < 0)
                        {
                            return;
                        }

                        // set page to the index and set the focried row position
                        _annotationListView.SetSelection(listIndex, row);

                        // cast event on row to open dialog boxe
                        _annotationListView.PerformItemClick(listIndex, row);
                    });
                };
            }

            // Set whether or not a view model exists, so link text in rows added later becomes
            // clickable.
            _annotationListView.SetOnHierarchyChangeListener(new LinkTextHierarchyChangeListener());
        }
    }
}
