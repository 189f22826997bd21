using Android.Content;
using Android.Graphics.Drawables.Shapes;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Droid.Animation;
using Obnevio.Mobile.Droid.Util;
using MvvmCross.Binding.Attributes;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using Java.Lang;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    using View = Android.Views.View;
    /// <summary>
    /// ListView adapter that keeps at most one row expanded, animates the change and remembers each
    /// row's natural height.
    /// </summary>
    public class SlideExpandableListAdapter : MvxAdapter
    {
        // The currently expanded list item view
        private View _lastOpenView;

        // The position of the expanded list item
        private int _lastOpenPosition = -1;

        // Saves the heights of the different list item views
        private readonly Dictionary<int, int> _viewHeights = new Dictionary<int, int>();

        public SlideExpandableListAdapter(Context context)
            : base(context)
        {
        }

        public SlideExpandableListAdapter(Context context, IMvxAndroidBindingContext bindingContext)
            : base(context, bindingContext)
        {
        }


        [MvxSetToNullAfterBinding]
        public new IEnumerable<IExpandable> ItemsSource
        {
            get { return (IEnumerable<IExpandable>)base.ItemsSource; }
            set { SetItemsSource(value); }
        }

        public int ExpandableViewId { get; set; }

        public void SlideExpandableListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var inner = e.View;
            var position = e.Position;

            var expandableView = GetExpandableView(inner);
            if (expandableView == null)
            {
                return;
            }
            inner.Animation = null;

            var animationType = expandableView.Visibility == ViewStates.Visible ? ExpandCollapseAnimation.Collapse : ExpandCollapseAnimation.Expand;

            // Taps on a row that is already open return without doing anything, so rows are never
            // collapsed by a tap.
            if (animationType == ExpandCollapseAnimation.Expand)
            {
                if (_lastOpenPosition != -1 && _lastOpenPosition != position)
                {
                    // Close the previously opened item
                    if (_lastOpenView != null)
                    {
                        UpdateView(_lastOpenView, ExpandCollapseAnimation.Collapse);
                        AnimateView(GetExpandableView(_lastOpenView), ExpandCollapseAnimation.Collapse, _lastOpenPosition);
                    }
                    else
                    {
                        // Just update the model, as we lost track of the open ListItem.
                        ItemsSource.ElementAt(_lastOpenPosition).Expanded = false;
                    }
                }
                _lastOpenView = inner;
                _lastOpenPosition = position;
            }
            else
            {
                return;
            }

            UpdateView(inner, animationType);

            AnimateView(expandableView, animationType, position);
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = base.GetView(position, convertView, parent);
            EnableFor(view, position);
            return view;
        }

        /// <summary>
        /// Gets the view that needs to be animated
        /// </summary>
        protected virtual View GetExpandableView(View view)
        {
            return view.FindViewById(ExpandableViewId);
        }

        /// <summary>
        /// The duration of the expand animation in ms
        /// </summary>
        protected int GetAnimationDuration()
        {
            return 330;
        }

        /// <summary>
        /// Enable the expandable behaviour for the given view and position
        /// </summary>
        private void EnableFor(View view, int position)
        {
            var targetView = GetExpandableView(view);
            // A recycled view that now shows another position no longer refers to the open row.
            if (view == _lastOpenView && position != _lastOpenPosition)
            {
                // Clear the state if current last open view is recycled out
                _lastOpenView = null;
            }
            if (position == _lastOpenPosition)
            {
                // Updated the state if current view is the last open one
                _lastOpenView = view;
            }
            else
            {
                // For animation perspective, there will be only one expanded cell and we just update the ViewModel here
                // If there was an expanded before, close it. Don't display direct change though as it's inconsistent...
                if (ItemsSource.ElementAt(position).Expanded)
                {
                    if (_lastOpenPosition != -1)
                    {
                        ItemsSource.ElementAt(_lastOpenPosition).Expanded = false;
                    }
                    _lastOpenPosition = position;
                    _lastOpenView = view;
                }
            }
            if (targetView == null)
            {
                return;
            }
            // Heights are cached by position, so reordering items can apply the wrong stored
            // height.
            var height = _viewHeights.ContainsKey(position) ? _viewHeights[position] : -1;
            // Check if we need to collect the "natural" height of the ListItem and update it accordingly.
            if (height == -1)
            {
                // Use a pre-draw listener to measure the height of the view - as they aren't measures and laid out at this stage
                var listener = new PreDrawListener();
                // The listener removes itself, so the measurement happens on the first pre-draw
                // only.
                listener.OnPreDrawAction = () =>
                {
                    targetView.ViewTreeObserver.RemoveOnPreDrawListener(listener);
                    if (_viewHeights.ContainsKey(position))
                    {
                        _viewHeights[position] = targetView.Height;
                    }
                    else
                    {
                        _viewHeights.Add(position, targetView.Height);
                    }

                    UpdateExpandable(targetView, position);
                    // Returning false cancels this frame so the next one is drawn with the
                    // corrected margins.
                    return false;
                };

                targetView.ViewTreeObserver.AddOnPreDrawListener(listener);
            }
            else
            {
                UpdateExpandable(targetView, position);
            }
        }

        /// <summary>
        /// The helper to update the expandable area for child view margin, we need this to recalculate as we recycle the cell
        /// </summary>
        private void UpdateExpandable(View target, int position)
        {
            LinearLayout.LayoutParams layoutParams = (LinearLayout.LayoutParams)target.LayoutParameters;
            if (_lastOpenPosition == position)
            {
                target.Visibility = ViewStates.Visible;
                layoutParams.BottomMargin = 0;
            }
            else
            {
                target.Visibility = ViewStates.Gone;
                // A negative bottom margin equal to the measured height hides the collapsed area;
                // the height must already be cached by then.
                layoutParams.BottomMargin = -_viewHeights[position];
            }
        }

        /// <summary>
        /// Performs the given animation on the given view
        /// </summary>
        private void AnimateView(View target, int type, int position)
        {
            Android.Views.Animations.Animation animation = new ExpandCollapseAnimation(target, type);
            animation.Duration = GetAnimationDuration();
            animation.AnimationEnd += (object sender, Android.Views.Animations.Animation.AnimationEndEventArgs args) =>
            {
                // The model flag changes only when the animation ends, so the data reflects the
                // final state.
                ItemsSource.ElementAt(position).Expanded = type == ExpandCollapseAnimation.Expand;
            };
            target.StartAnimation(animation);
        }

        /// <summary>
        /// Updates the extra elements in the list item.
        /// Depending on whether the view gets expanded or collapsed, the single line parameter of the description
        /// TextView is adjusted and the height of the header gets changed.
        /// </summary>
        private void UpdateView(View view, int type)
        {
            TextView description = view.FindViewById<TextView>(Resource.Id.profile_menu_item_subtitle);
            bool isCollapsing = type == ExpandCollapseAnimation.Collapse;
            if (description != null)
            {
                description.SetSingleLine(isCollapsing);
            }

            RelativeLayout header = view.FindViewById<RelativeLayout>(Resource.Id.profile_menu_header);
            if (header != null)
            {
                var layoutParams = header.LayoutParameters;
                // A collapsed header is fixed at 48dp; an expanded one wraps its content so the
                // full subtitle can show.
                layoutParams.Height = isCollapsing ? Setup.ConvertDpToPixel(48) : ViewGroup.LayoutParams.WrapContent;
                header.LayoutParameters = layoutParams;
            }
        }

        /// <summary>
        /// This class is used to update the expandable area of the list item when the view has been measured.
        /// </summary>
        private class PreDrawListener : Java.Lang.Object, ViewTreeObserver.IOnPreDrawListener
        {
            public System.Func<bool> OnPreDrawAction { get; set; }

            public bool OnPreDraw()
            {
                // With no action set the frame is allowed to draw.
                return OnPreDrawAction == null ||
                    OnPreDrawAction();
            }
        }
    }
}
