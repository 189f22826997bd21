// Stands in for Mono.Android's Android.Widget containers: AbsoluteLayout, ScrollView,
// HorizontalScrollView, GridView, TableLayout, TableRow, RadioGroup, ViewAnimator/ViewFlipper.
// Plain: they keep their children and settings; scrolling only records the position.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    [Register ("android/widget/AbsoluteLayout", DoNotGenerateAcw = true)]
    public class AbsoluteLayout : ViewGroup
    {
        public AbsoluteLayout (Context context) : base (context) { }
        public AbsoluteLayout (Context context, IAttributeSet attrs) : base (context, attrs) { }
        public AbsoluteLayout (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { }
        protected AbsoluteLayout (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }
    }

    [Register ("android/widget/ScrollView", DoNotGenerateAcw = true)]
    public class ScrollView : FrameLayout
    {
        public ScrollView (Context context) : base (context) { }
        public ScrollView (Context context, IAttributeSet attrs) : base (context, attrs) { }
        public ScrollView (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { }
        protected ScrollView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

        public bool FillViewport { get; set; }
        public bool SmoothScrollingEnabled { get; set; } = true;
        /// <summary>
        /// Nothing here raises this event, while Android raises it whenever the scroll position
        /// changes.
        /// </summary>
        public event EventHandler<ScrollChangeEventArgs> ScrollChange;
        /// <summary>
        /// Both smooth methods jump at once, with no animation.
        /// </summary>
        public void SmoothScrollTo (int x, int y) => ScrollTo (x, y);
        public void SmoothScrollBy (int dx, int dy) => ScrollBy (dx, dy);
        /// <summary>
        /// These return true and scroll nowhere, whereas Android's ScrollView scrolls to an edge,
        /// by a page or by an arrow step.
        /// </summary>
        public bool FullScroll (FocusSearchDirection direction) => true;
        public bool PageScroll (FocusSearchDirection direction) => true;
        public bool ArrowScroll (FocusSearchDirection direction) => true;
    }

    public class ScrollChangeEventArgs : EventArgs
    {
        public ScrollChangeEventArgs (View v, int scrollX, int scrollY, int oldScrollX, int oldScrollY)
        {
            V = v; ScrollX = scrollX; ScrollY = scrollY; OldScrollX = oldScrollX; OldScrollY = oldScrollY;
        }
        public View V { get; }
        public int ScrollX { get; }
        public int ScrollY { get; }
        public int OldScrollX { get; }
        public int OldScrollY { get; }
    }

    [Register ("android/widget/HorizontalScrollView", DoNotGenerateAcw = true)]
    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView (Context context) : base (context) { }
        public HorizontalScrollView (Context context, IAttributeSet attrs) : base (context, attrs) { }
        public HorizontalScrollView (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { }
        protected HorizontalScrollView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

        public bool FillViewport { get; set; }
        public bool SmoothScrollingEnabled { get; set; } = true;
        public void SmoothScrollTo (int x, int y) => ScrollTo (x, y);
        public void SmoothScrollBy (int dx, int dy) => ScrollBy (dx, dy);
        public bool FullScroll (FocusSearchDirection direction) => true;
    }

    [Register ("android/widget/GridView", DoNotGenerateAcw = true)]
    public class GridView : AbsListView
    {
        public GridView (Context context) : base (context) { }
        public GridView (Context context, IAttributeSet attrs) : base (context, attrs) { }
        public GridView (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { }
        protected GridView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

        public int NumColumns { get; private set; } = 1;
        public int ColumnWidth { get; private set; }
        public int HorizontalSpacing { get; private set; }
        public int VerticalSpacing { get; private set; }
        /// <summary>
        /// The default here is NoStretch, while Android's GridView starts at StretchColumnWidth.
        /// </summary>
        public StretchMode StretchMode { get; set; }
        public void SetNumColumns (int numColumns) => NumColumns = numColumns;
        public void SetColumnWidth (int columnWidth) => ColumnWidth = columnWidth;
        public void SetHorizontalSpacing (int horizontalSpacing) => HorizontalSpacing = horizontalSpacing;
        public void SetVerticalSpacing (int verticalSpacing) => VerticalSpacing = verticalSpacing;
    }

    public enum StretchMode
    {
        NoStretch = 0,
        StretchSpacing = 1,
        StretchColumnWidth = 2,
        StretchSpacingUniform = 3,
    }

    [Register ("android/widget/TableLayout", DoNotGenerateAcw = true)]
    public class TableLayout : LinearLayout
    {
        public TableLayout (Context context) : base (context) { Orientation = Orientation.Vertical; }
        public TableLayout (Context context, IAttributeSet attrs) : base (context, attrs) { Orientation = Orientation.Vertical; }
        protected TableLayout (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

        public bool StretchAllColumns { get; set; }
        public bool ShrinkAllColumns { get; set; }
        /// <summary>
        /// The column settings are ignored, whereas Android's TableLayout records them and lays its
        /// columns out again.
        /// </summary>
        public void SetColumnStretchable (int columnIndex, bool isStretchable) { }
        public void SetColumnShrinkable (int columnIndex, bool isShrinkable) { }
        public void SetColumnCollapsed (int columnIndex, bool isCollapsed) { }

        [Register ("android/widget/TableLayout$LayoutParams", DoNotGenerateAcw = true)]
        public new class LayoutParams : LinearLayout.LayoutParams
        {
            public LayoutParams () : base (MatchParent, WrapContent) { }
            /// <summary>
            /// The width is kept as given, whereas Android's TableLayout.LayoutParams always sets
            /// it to MatchParent.
            /// </summary>
            public LayoutParams (int w, int h) : base (w, h) { }
            public LayoutParams (int w, int h, float initWeight) : base (w, h, initWeight) { }
        }
    }

    [Register ("android/widget/TableRow", DoNotGenerateAcw = true)]
    public class TableRow : LinearLayout
    {
        public TableRow (Context context) : base (context) { }
        public TableRow (Context context, IAttributeSet attrs) : base (context, attrs) { }
        protected TableRow (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

        public View GetVirtualChildAt (int i) => GetChildAt (i);
        public int VirtualChildCount => ChildCount;

        [Register ("android/widget/TableRow$LayoutParams", DoNotGenerateAcw = true)]
        public new class LayoutParams : LinearLayout.LayoutParams
        {
            public LayoutParams () : base (MatchParent, WrapContent) { }
            public LayoutParams (int w, int h) : base (w, h) { }
            public LayoutParams (int w, int h, float initWeight) : base (w, h, initWeight) { }
            public LayoutParams (int column) : base (MatchParent, WrapContent) { Column = column; }
            /// <summary>
            /// Column starts at 0 here, while Android's TableRow.LayoutParams starts it at -1
            /// unless a column is given.
            /// </summary>
            public int Column { get; set; }
            public int Span { get; set; } = 1;
        }
    }

    [Register ("android/widget/RadioGroup", DoNotGenerateAcw = true)]
    public class RadioGroup : LinearLayout
    {
        int checkedId = -1;
        IOnCheckedChangeListener listener;

        public RadioGroup (Context context) : base (context) { Orientation = Orientation.Vertical; }
        /// <summary>
        /// Vertical is forced after the base reads the layout, so android:orientation="horizontal"
        /// has no effect here; Android's RadioGroup reads that attribute, with vertical as its
        /// default. android:checkedButton is not read either.
        /// </summary>
        public RadioGroup (Context context, IAttributeSet attrs) : base (context, attrs) { Orientation = Orientation.Vertical; }
        protected RadioGroup (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;
        public int CheckedRadioButtonId => checkedId;
        public void SetOnCheckedChangeListener (IOnCheckedChangeListener listener) => this.listener = listener;

        /// <summary>Checks the radio button with that id and clears the others.</summary>
        public void Check (int id)
        {
            if (id == checkedId)
                return;
            checkedId = id;
            for (int i = 0; i < ChildCount; i++)
                if (GetChildAt (i) is RadioButton button && button.Id != id && button.Checked)
                    button.Checked = false;
            if (id != -1 && FindViewById (id) is RadioButton chosen && !chosen.Checked)
                chosen.Checked = true;
            listener?.OnCheckedChanged (this, id);
            CheckedChange?.Invoke (this, new CheckedChangeEventArgs (id));
        }

        public void ClearCheck () => Check (-1);

        public override void AddView (View child, int index, ViewGroup.LayoutParams @params)
        {
            base.AddView (child, index, @params);
            if (child is RadioButton button) {
                if (button.Id == NoId)
                    button.Id = GenerateViewId ();
                button.CheckedChange += (s, e) => {
                    if (e.IsChecked)
                        Check (button.Id);
                };
                if (button.Checked)
                    Check (button.Id);
            }
        }

        [Register ("android/widget/RadioGroup$OnCheckedChangeListener", "", "Android.Widget.RadioGroup/IOnCheckedChangeListenerInvoker")]
        public interface IOnCheckedChangeListener : IJavaObject
        {
            void OnCheckedChanged (RadioGroup group, int checkedId);
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs (int checkedId) { CheckedId = checkedId; }
            public int CheckedId { get; }
        }
    }

    [Register ("android/widget/ViewAnimator", DoNotGenerateAcw = true)]
    public class ViewAnimator : FrameLayout
    {
        public ViewAnimator (Context context) : base (context) { }
        public ViewAnimator (Context context, IAttributeSet attrs) : base (context, attrs) { }
        protected ViewAnimator (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

        /// <summary>
        /// Any number is stored and no child is shown or hidden, whereas Android's ViewAnimator
        /// wraps an out-of-range index to the first or last child and shows only that one.
        /// </summary>
        public int DisplayedChild { get; set; }
        public View CurrentView => GetChildAt (DisplayedChild);
        public void ShowNext () => DisplayedChild = ChildCount == 0 ? 0 : (DisplayedChild + 1) % ChildCount;
        public void ShowPrevious () => DisplayedChild = ChildCount == 0 ? 0 : (DisplayedChild + ChildCount - 1) % ChildCount;
    }

    [Register ("android/widget/ViewFlipper", DoNotGenerateAcw = true)]
    public class ViewFlipper : ViewAnimator
    {
        public ViewFlipper (Context context) : base (context) { }
        public ViewFlipper (Context context, IAttributeSet attrs) : base (context, attrs) { }
        protected ViewFlipper (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }
    }
}
