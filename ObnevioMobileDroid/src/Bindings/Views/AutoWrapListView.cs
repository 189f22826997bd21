/*
 * Arranges the views an adapter supplies in rows, left to right, starting a new row when the next
 * item would not fit the width, and sets its own height to the total of the row heights. OnMeasure
 * asks the adapter for temporary views only to add up that height. OnLayout asks for the views
 * again, reusing the previous pass's children through a queue, and places them with the same
 * wrapping rule. Adapter changes reach the view through the registered observer and trigger a
 * redraw and relayout on the Activity's UI thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;
using Android.Content;
using Android.Database;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using MvvmCross.Binding.Attributes;
using MvvmCross.Platforms.Android.Binding.Views;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    using View = Android.Views.View;
    /// <summary>
    /// Custom list view that auto wraps it's contents
    /// </summary>
    public class AutoWrapListView : AdapterView<IMvxAdapter>, IDataSetObserver
    {
        #region Constructors
        /// <summary>
        /// An MvxAdapter is supplied here so a view inflated from XML starts with an adapter.
        /// </summary>
        public AutoWrapListView(Context context, IAttributeSet attrs) : this(context, attrs, new MvxAdapter(context)) { }
        public AutoWrapListView(Context context, IAttributeSet attrs, IMvxAdapter adapter) : base(context, attrs)
        {
            // With a null adapter no template is read and Adapter stays null, so the measure and
            // layout passes return early, and ItemsSource and ItemTemplateId must not be used.
            if (adapter == null)
            {
                return;
            }

            var templateId = MvxAttributeHelpers.ReadListItemTemplateId(context, attrs);
            adapter.ItemTemplateId = templateId;
            Adapter = adapter;
        }
        #endregion

        #region Members
        private SimpleDataSetObserver _observer;
        private IMvxAdapter _adapter;
        #endregion

        #region Properties
        public override IMvxAdapter Adapter
        {
            get
            {
                return _adapter;
            }
            set
            {
                var oldAdapter = Adapter;
                if (oldAdapter == value)
                {
                    return;
                }
                // The new adapter takes over the old adapter's items and template, so bound data
                // stays in place when the adapter is replaced.
                if (value != null && oldAdapter != null)
                {
                    value.ItemsSource = oldAdapter.ItemsSource;
                    value.ItemTemplateId = oldAdapter.ItemTemplateId;
                }
                if (oldAdapter != null)
                {
                    // The old adapter is unregistered, so its changes no longer cause this view to
                    // lay out again.
                    oldAdapter.UnregisterDataSetObserver(_observer);
                }
                _adapter = value;
                if (_adapter != null)
                {
                    // The observer is created once and then registered with each later adapter.
                    if (_observer == null)
                    {
                        _observer = new SimpleDataSetObserver(this);
                    }
                    _adapter.RegisterDataSetObserver(_observer);
                }
                Invalidate();
            }
        }

        /// <summary>
        /// MvvmCross sets this property to null when the binding is released.
        /// </summary>
        [MvxSetToNullAfterBinding]
        public IEnumerable ItemsSource
        {
            get { return Adapter.ItemsSource; }
            set { Adapter.ItemsSource = value; }
        }

        public int ItemTemplateId
        {
            get { return Adapter.ItemTemplateId; }
            set { Adapter.ItemTemplateId = value; }
        }

        public ICommand ItemClickCommand { get; set; }
        #endregion

        #region Overrides
        /// <summary>
        /// Selection is not supported: this call does nothing and SelectedView is always null.
        /// </summary>
        public override void SetSelection(int position)
        {
            // No op
        }

        public override View SelectedView => null;

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

            // An empty adapter leaves the size from the base measure unchanged.
            if (Adapter == null || Adapter.Count <= 0)
            {
                return;
            }

            // Children are measured AtMost the inner width, so no child is wider than a row; a
            // height spec of 0 means Unspecified.
            var width = MeasureSpec.GetSize(widthMeasureSpec) - PaddingLeft - PaddingRight;
            var childMeasureSpec = MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.AtMost);
            var height = PaddingTop;
            var currentRowWidth = 0;
            var currentRowHeight = 0;
            for (var i = 0; i < Adapter.Count; i++)
            {
                // Each view here is built without recycling and disposed right after measuring;
                // only its size is kept.
                var view = Adapter.GetView(i, null, this);
                view.Measure(childMeasureSpec, 0);
                // Example: inner width 100 and items 40x20, 40x25, 30x10. The first two fit (80)
                // and make a row 25 high. The third would reach 110, so a new row starts and the
                // height becomes padding + 25 + 10.
                if (currentRowWidth + view.MeasuredWidth > width)
                {
                    height += currentRowHeight;
                    currentRowHeight = 0;
                    currentRowWidth = 0;
                }
                currentRowWidth += view.MeasuredWidth;
                currentRowHeight = System.Math.Max(currentRowHeight, view.MeasuredHeight);
                view.Dispose();
            }
            height += currentRowHeight;
            height += PaddingBottom;
            // Only the height is replaced; the width from the base measure is kept.
            SetMeasuredDimension(MeasuredWidth, height);
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            if (Adapter == null)
            {
                return;
            }

            // The previous children are queued, so GetView can reuse them as convertView instead
            // of inflating new ones.
            _currentViews.ForEach(view => _cachedViews.Enqueue(view));
            RemoveAllViewsInLayout();
            _currentViews.Clear();
            var width = MeasureSpec.GetSize(Width) - PaddingLeft - PaddingRight;
            var childMeasureSpec = MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.AtMost);
            var height = PaddingTop;
            var currentRowWidth = 0;
            var currentRowHeight = 0;
            for (var i = 0; i < Adapter.Count; i++)
            {
                var convertView = _cachedViews.Count > 0 ? _cachedViews.Dequeue() : null;
                var view = Adapter.GetView(i, convertView, this);
                // Adding with preventRequestLayout set to true keeps the layout pass from asking
                // for another layout.
                AddViewInLayout(view, -1, view.LayoutParameters, true);
                _currentViews.Add(view);
                view.Measure(childMeasureSpec, 0);
                if (currentRowWidth + view.MeasuredWidth > width)
                {
                    height += currentRowHeight;
                    currentRowHeight = 0;
                    currentRowWidth = 0;
                }
                // The child is placed at the running row offset inside the left padding, with its
                // top at the height of the rows above.
                view.Layout(
                    PaddingLeft + currentRowWidth,
                    height,
                    PaddingLeft + currentRowWidth + view.MeasuredWidth,
                    height + view.MeasuredHeight
                );
                currentRowWidth += view.MeasuredWidth;
                currentRowHeight = System.Math.Max(currentRowHeight, view.MeasuredHeight);
            }
        }
        #endregion

        #region Members
        /// <summary>
        /// The queue holds the recyclable views from the last layout, and the list holds the
        /// children added in the current layout.
        /// </summary>
        private readonly Queue<View> _cachedViews = new Queue<View>();
        private readonly List<View> _currentViews = new List<View>();
        #endregion

        #region IDataSetObserver Members
        /// <summary>
        /// This method is called when the content of the adapter changes.
        /// </summary>
        public void OnChanged()
        {
            ((Android.App.Activity)Context).RunOnUiThread(() =>
            {
                // The redraw and relayout run on the UI thread; Context must be an Activity for
                // this cast to succeed.
                Invalidate();
                RequestLayout();
            });
        }

        /// <summary>
        /// This method is called when the content of the adapter becomes invalid.
        /// </summary>
        public void OnInvalidated()
        {
            ((Android.App.Activity)Context).RunOnUiThread(() =>
            {
                Invalidate();
                RequestLayout();
            });
        }
        #endregion
    }
}
