// Stands in for Mono.Android's Android.App.ActionBar and ActionBarDisplayOptions (the title bar); it keeps its settings.
using System;
using Android.Runtime;

namespace Android.App
{
    [Flags]
    public enum ActionBarDisplayOptions
    {
        UseLogo = 1,
        ShowHome = 2,
        HomeAsUp = 4,
        ShowTitle = 8,
        ShowCustom = 16,
    }

    [Register ("android/app/ActionBar", DoNotGenerateAcw = true)]
    public abstract class ActionBar : Java.Lang.Object
    {
        public abstract string Title { get; set; }
        public abstract string Subtitle { get; set; }
        public abstract bool IsShowing { get; }
        public abstract Android.Views.View CustomView { get; set; }
        public abstract ActionBarDisplayOptions DisplayOptions { get; set; }
        public abstract void Show ();
        public abstract void Hide ();
        public abstract void SetDisplayHomeAsUpEnabled (bool showHomeAsUp);
        public abstract void SetDisplayShowTitleEnabled (bool showTitle);
        public abstract void SetDisplayShowCustomEnabled (bool showCustom);
        public abstract void SetBackgroundDrawable (Android.Graphics.Drawables.Drawable d);
        public abstract void SetHomeAsUpIndicator (int resId);
        public abstract void SetHomeAsUpIndicator (Android.Graphics.Drawables.Drawable indicator);
    }
}
