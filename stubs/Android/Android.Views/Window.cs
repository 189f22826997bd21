// Stands in for Mono.Android's Android.Views.Window, IWindowManager, Display, WindowManagerLayoutParams,
// WindowFeatures, WindowManagerFlags, SoftInput and SurfaceOrientation (an activity's window and the screen).
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public enum WindowFeatures
    {
        OptionsPanel = 0,
        NoTitle = 1,
        Progress = 2,
        LeftIcon = 3,
        RightIcon = 4,
        IndeterminateProgress = 5,
        ContextMenu = 6,
        CustomTitle = 7,
        ActionBar = 8,
        ActionBarOverlay = 9,
        ActionModeOverlay = 10,
        ContentTransitions = 12,
    }

    [Flags]
    public enum WindowManagerFlags
    {
        AllowLockWhileScreenOn = 1,
        DimBehind = 2,
        NotFocusable = 8,
        NotTouchable = 16,
        KeepScreenOn = 128,
        LayoutInScreen = 256,
        LayoutNoLimits = 512,
        Fullscreen = 1024,
        ForceNotFullscreen = 2048,
        Secure = 8192,
        ShowWhenLocked = 524288,
        DismissKeyguard = 4194304,
        TranslucentStatus = 67108864,
        TranslucentNavigation = 134217728,
        DrawsSystemBarBackgrounds = -2147483648,
    }

    [Flags]
    public enum SoftInput
    {
        StateUnspecified = 0,
        StateUnchanged = 1,
        StateHidden = 2,
        StateAlwaysHidden = 3,
        StateVisible = 4,
        StateAlwaysVisible = 5,
        AdjustUnspecified = 0,
        AdjustResize = 16,
        AdjustPan = 32,
        AdjustNothing = 48,
    }

    public enum SurfaceOrientation
    {
        Rotation0 = 0,
        Rotation90 = 1,
        Rotation180 = 2,
        Rotation270 = 3,
    }

    [Register ("android/view/Window", DoNotGenerateAcw = true)]
    public class Window : Java.Lang.Object
    {
        readonly Context context;
        View decorView;

        internal Window (Context context)
        {
            this.context = context;
            Attributes = new WindowManagerLayoutParams ();
        }

        public Context Context => context;
        public WindowManagerLayoutParams Attributes { get; set; }
        public View DecorView => decorView ??= new Android.Widget.FrameLayout (context) { IsDecorView = true };
        /// <summary>
        /// Always null here; Android returns the window's focused view.
        /// </summary>
        public View CurrentFocus => null;
        public IWindowManager WindowManager => (IWindowManager) context.GetSystemService (Context.WindowService);
        public Color StatusBarColor { get; private set; }
        public Color NavigationBarColor { get; private set; }

        public void SetStatusBarColor (Color color) => StatusBarColor = color;
        public void SetNavigationBarColor (Color color) => NavigationBarColor = color;
        public void AddFlags (WindowManagerFlags flags) => Attributes.Flags |= flags;
        public void ClearFlags (WindowManagerFlags flags) => Attributes.Flags &= ~flags;
        public void SetFlags (WindowManagerFlags flags, WindowManagerFlags mask) => Attributes.Flags = (Attributes.Flags & ~mask) | (flags & mask);
        public void SetSoftInputMode (SoftInput mode) => Attributes.SoftInputMode = mode;
        public void SetLayout (int width, int height) { Attributes.Width = width; Attributes.Height = height; }
        public void SetGravity (GravityFlags gravity) => Attributes.Gravity = gravity;
        /// <summary>
        /// Background drawables are ignored here; Android draws them behind the decor view.
        /// </summary>
        public void SetBackgroundDrawable (Android.Graphics.Drawables.Drawable drawable) { }
        public void SetBackgroundDrawableResource (int resId) { }
        public void SetDimAmount (float amount) => Attributes.DimAmount = amount;
        /// <summary>
        /// Always true and records nothing here; Android returns false for a feature it can't give
        /// and throws once content has been added.
        /// </summary>
        public bool RequestFeature (WindowFeatures featureId) => true;
        public void SetHideOverlayWindows (bool hide) { }
        public void SetWindowAnimations (int resId) { }
        public View FindViewById (int id) => DecorView.FindViewById (id);
        public T FindViewById<T> (int id) where T : View => DecorView.FindViewById<T> (id);
    }

    [Register ("android/view/WindowManager$LayoutParams", DoNotGenerateAcw = true)]
    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams ()
            : base (MatchParent, MatchParent)
        {
        }

        public WindowManagerFlags Flags { get; set; }
        public SoftInput SoftInputMode { get; set; }
        public GravityFlags Gravity { get; set; }
        public float DimAmount { get; set; }
        public float Alpha { get; set; } = 1f;
        public float ScreenBrightness { get; set; } = -1f;
        public int X { get; set; }
        public int Y { get; set; }
        public int WindowAnimations { get; set; }
    }

    [Register ("android/view/WindowManager", "", "Android.Views.IWindowManagerInvoker")]
    public interface IWindowManager : IViewManager
    {
        Display DefaultDisplay { get; }
    }

    /// <summary>The window manager the host hands out for Context.WindowService.</summary>
    internal sealed class PlainWindowManager : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display ();
        /// <summary>
        /// Adding a view here only sets its layout parameters and removing one does nothing;
        /// Android's window manager shows and removes the view as a separate window.
        /// </summary>
        public void AddView (View view, ViewGroup.LayoutParams @params) { if (view != null) view.LayoutParameters = @params; }
        public void RemoveView (View view) { }
        public void UpdateViewLayout (View view, ViewGroup.LayoutParams @params) { if (view != null) view.LayoutParameters = @params; }
    }

    [Register ("android/view/Display", DoNotGenerateAcw = true)]
    public sealed class Display : Java.Lang.Object
    {
        internal Display ()
        {
        }

        public int DisplayId => 0;
        public string Name => "Built-in Screen";
        /// <summary>
        /// Fixed values here; Android reports the screen's current rotation and refresh rate.
        /// </summary>
        public SurfaceOrientation Rotation => SurfaceOrientation.Rotation0;
        public SurfaceOrientation Orientation => SurfaceOrientation.Rotation0;
        public int Width => Android.App.Application.Context.Resources.DisplayMetrics.WidthPixels;
        public int Height => Android.App.Application.Context.Resources.DisplayMetrics.HeightPixels;
        public float RefreshRate => 60f;

        public void GetMetrics (DisplayMetrics outMetrics) => outMetrics.SetTo (Android.App.Application.Context.Resources.DisplayMetrics);
        /// <summary>
        /// Same as GetMetrics here; on Android the real metrics also include the area the system
        /// bars take.
        /// </summary>
        public void GetRealMetrics (DisplayMetrics outMetrics) => GetMetrics (outMetrics);
        public void GetSize (Point outSize) => outSize.Set (Width, Height);
        public void GetRealSize (Point outSize) => GetSize (outSize);
        public void GetRectSize (Rect outSize) => outSize.Set (0, 0, Width, Height);
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        CenterHorizontal = 1,
        Left = 3,
        Right = 5,
        FillHorizontal = 7,
        CenterVertical = 16,
        Top = 48,
        Bottom = 80,
        FillVertical = 112,
        Center = 17,
        Fill = 119,
        ClipHorizontal = 8,
        ClipVertical = 128,
        Start = 8388611,
        End = 8388613,
    }
}
