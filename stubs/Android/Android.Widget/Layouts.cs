// Stands in for Mono.Android's Android.Widget layouts: FrameLayout, LinearLayout, RelativeLayout and
// their LayoutParams, and Orientation. Plain: they keep their children and settings; a frame (and a
// relative layout, whose rules are not applied) lays its children out at its top left, a linear
// layout one after another, sharing the room left by their weights.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1,
    }

    [Register ("android/widget/FrameLayout", DoNotGenerateAcw = true)]
    public class FrameLayout : ViewGroup
    {
        public FrameLayout (Context context) : base (context) { }
        public FrameLayout (Context context, IAttributeSet attrs) : base (context, attrs) { }
        public FrameLayout (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { }
        public FrameLayout (Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base (context, attrs, defStyleAttr, defStyleRes) { }
        protected FrameLayout (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

        public override ViewGroup.LayoutParams GenerateLayoutParams (IAttributeSet attrs) => new LayoutParams (Context, attrs);
        protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec) => MeasureAsFrame (widthMeasureSpec, heightMeasureSpec);
        protected override void OnLayout (bool changed, int left, int top, int right, int bottom) => LayoutAsFrame ();
        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams () => new LayoutParams (LayoutParams.MatchParent, LayoutParams.MatchParent);
        public bool MeasureAllChildren { get; set; }
        public Android.Graphics.Drawables.Drawable Foreground { get; set; }
        public GravityFlags ForegroundGravity { get; set; }

        [Register ("android/widget/FrameLayout$LayoutParams", DoNotGenerateAcw = true)]
        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams (int width, int height) : base (width, height) { }
            public LayoutParams (int width, int height, GravityFlags gravity) : base (width, height) { Gravity = gravity; }
            public LayoutParams (ViewGroup.LayoutParams source) : base (source) { }
            /// <summary>
            /// The layout's android:layout_gravity is not read here, unlike in Android's
            /// FrameLayout.LayoutParams.
            /// </summary>
            public LayoutParams (Context c, IAttributeSet attrs) : base (c, attrs) { }
            public GravityFlags Gravity { get; set; }
        }
    }

    [Register ("android/widget/LinearLayout", DoNotGenerateAcw = true)]
    public class LinearLayout : ViewGroup
    {
        public LinearLayout (Context context) : base (context) { }
        public LinearLayout (Context context, IAttributeSet attrs) : base (context, attrs) { ReadOrientation (attrs); }
        public LinearLayout (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { ReadOrientation (attrs); }
        public LinearLayout (Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base (context, attrs, defStyleAttr, defStyleRes) { ReadOrientation (attrs); }
        protected LinearLayout (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

        void ReadOrientation (IAttributeSet attrs)
        {
            // Only android:orientation is read, and only its "vertical" value, while Android's
            // LinearLayout also reads gravity, weightSum and baselineAligned from the layout.
            if ((attrs as LayoutAttributeSet)?.Android ("orientation") == "vertical")
                Orientation = Orientation.Vertical;
        }

        public override ViewGroup.LayoutParams GenerateLayoutParams (IAttributeSet attrs) => new LayoutParams (Context, attrs);
        protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec) => MeasureAsLine (Orientation == Orientation.Vertical, widthMeasureSpec, heightMeasureSpec, false);
        protected override void OnLayout (bool changed, int left, int top, int right, int bottom) => LayoutAsLine (Orientation == Orientation.Vertical);
        internal override float WeightOf (View child) => (child.LayoutParameters as LayoutParams)?.Weight ?? 0;
        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams () => Orientation == Orientation.Vertical ? new LayoutParams (LayoutParams.MatchParent, LayoutParams.WrapContent) : new LayoutParams (LayoutParams.WrapContent, LayoutParams.WrapContent);
        public Orientation Orientation { get; set; }
        public float WeightSum { get; set; }
        public bool BaselineAligned { get; set; } = true;
        public GravityFlags Gravity { get; private set; }
        public void SetGravity (GravityFlags gravity) => Gravity = gravity;
        /// <summary>
        /// Both setters replace the whole gravity, whereas Android's LinearLayout replaces only the
        /// horizontal or vertical part and keeps the other; SetGravity here also adds no default
        /// start or top part, as Android's does.
        /// </summary>
        public void SetHorizontalGravity (GravityFlags horizontalGravity) => Gravity = horizontalGravity;
        public void SetVerticalGravity (GravityFlags verticalGravity) => Gravity = verticalGravity;

        [Register ("android/widget/LinearLayout$LayoutParams", DoNotGenerateAcw = true)]
        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams (int width, int height) : base (width, height) { }
            public LayoutParams (int width, int height, float weight) : base (width, height) { Weight = weight; }
            public LayoutParams (ViewGroup.LayoutParams p) : base (p) { }
            public LayoutParams (Context c, IAttributeSet attrs) : base (c, attrs)
            {
                if (float.TryParse ((attrs as LayoutAttributeSet)?.Android ("layout_weight"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var weight))
                    Weight = weight;
            }
            public float Weight { get; set; }
            public GravityFlags Gravity { get; set; }
        }
    }

    public enum LayoutRules
    {
        LeftOf = 0,
        RightOf = 1,
        Above = 2,
        Below = 3,
        AlignBaseline = 4,
        AlignLeft = 5,
        AlignTop = 6,
        AlignRight = 7,
        AlignBottom = 8,
        AlignParentLeft = 9,
        AlignParentTop = 10,
        AlignParentRight = 11,
        AlignParentBottom = 12,
        CenterInParent = 13,
        CenterHorizontal = 14,
        CenterVertical = 15,
        StartOf = 16,
        EndOf = 17,
        AlignStart = 18,
        AlignEnd = 19,
        AlignParentStart = 20,
        AlignParentEnd = 21,
    }

    [Register ("android/widget/RelativeLayout", DoNotGenerateAcw = true)]
    public class RelativeLayout : ViewGroup
    {
        public const int True = -1;

        public RelativeLayout (Context context) : base (context) { }
        public RelativeLayout (Context context, IAttributeSet attrs) : base (context, attrs) { }
        public RelativeLayout (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { }
        public RelativeLayout (Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base (context, attrs, defStyleAttr, defStyleRes) { }
        protected RelativeLayout (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

        public GravityFlags Gravity { get; private set; }
        public void SetGravity (GravityFlags gravity) => Gravity = gravity;
        public override ViewGroup.LayoutParams GenerateLayoutParams (IAttributeSet attrs) => new LayoutParams (Context, attrs);
        protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec) => MeasureAsFrame (widthMeasureSpec, heightMeasureSpec);
        protected override void OnLayout (bool changed, int left, int top, int right, int bottom) => LayoutAsFrame ();

        [Register ("android/widget/RelativeLayout$LayoutParams", DoNotGenerateAcw = true)]
        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            readonly int[] rules = new int [22];

            public LayoutParams (int w, int h) : base (w, h) { }
            public LayoutParams (ViewGroup.LayoutParams source) : base (source) { }
            /// <summary>
            /// No layout_below, layout_alignParentTop or other rule is read from the layout, unlike
            /// Android, which fills the rules from these attributes.
            /// </summary>
            public LayoutParams (Context c, IAttributeSet attrs) : base (c, attrs) { }

            public bool AlignWithParent { get; set; }
            /// <summary>
            /// A copy is returned, so writing to it changes nothing, whereas Android's GetRules
            /// returns the params' own array.
            /// </summary>
            public int[] GetRules () => (int[]) rules.Clone ();
            public void AddRule (LayoutRules verb) => rules [(int) verb] = True;
            public void AddRule (LayoutRules verb, int subject) => rules [(int) verb] = subject;
            public void RemoveRule (LayoutRules verb) => rules [(int) verb] = 0;
        }
    }
}
