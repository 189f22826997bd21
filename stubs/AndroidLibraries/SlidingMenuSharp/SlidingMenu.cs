// Stands in for SlidingMenuSharp (a C# port of Jeremy Feinstein's SlidingMenu): a layout holding a
// content view and a menu view behind it that slides in. Plain stand-in: no sliding is drawn; the
// menu is either showing or not, ShowMenu/ShowContent switch between the two and raise the
// Open/Opened and Close/Closed events, and the views are kept as children, each filling the layout
// (the menu's invisible while the menu is closed, as the library hides the view behind).
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace SlidingMenuSharp
{
    /// <summary>Where a touch may start dragging the menu open.</summary>
    public enum TouchMode
    {
        Margin = 0,
        Fullscreen = 1,
        None = 2,
    }

    public class SlidingMenu : RelativeLayout
    {
        private Android.Views.View _content;
        private Android.Views.View _menu;

        public SlidingMenu (Context context) : base (context)
        {
        }

        public SlidingMenu (Context context, IAttributeSet attrs) : base (context, attrs)
        {
        }

        public SlidingMenu (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
        {
        }

        /// <summary>Raised when the menu starts to open.</summary>
        public event EventHandler Open;

        /// <summary>Raised when the menu has opened.</summary>
        public event EventHandler Opened;

        /// <summary>Raised when the menu starts to close.</summary>
        public event EventHandler Close;

        /// <summary>Raised when the menu has closed.</summary>
        public event EventHandler Closed;

        public TouchMode TouchModeAbove { get; set; } = TouchMode.Margin;

        /// <summary>Width of the menu, in pixels.</summary>
        public int BehindWidth { get; set; }

        public bool IsMenuShowing { get; private set; }

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams () => new ViewGroup.LayoutParams (ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

        public void SetContent (Android.Views.View view)
        {
            ReplaceChild (ref _content, view);
        }

        public Android.Views.View GetContent ()
        {
            return _content;
        }

        public void SetMenu (Android.Views.View view)
        {
            ReplaceChild (ref _menu, view);
            ShowMenuView ();
        }

        public Android.Views.View GetMenu ()
        {
            return _menu;
        }

        public void ShowMenu (bool animate = true)
        {
            if (IsMenuShowing)
                return;
            Open?.Invoke (this, EventArgs.Empty);
            IsMenuShowing = true;
            ShowMenuView ();
            Opened?.Invoke (this, EventArgs.Empty);
        }

        public void ShowContent (bool animate = true)
        {
            if (!IsMenuShowing)
                return;
            Close?.Invoke (this, EventArgs.Empty);
            IsMenuShowing = false;
            ShowMenuView ();
            Closed?.Invoke (this, EventArgs.Empty);
        }

        public void Toggle (bool animate = true)
        {
            if (IsMenuShowing)
                ShowContent (animate);
            else
                ShowMenu (animate);
        }

        private void ShowMenuView ()
        {
            if (_menu != null)
                _menu.Visibility = IsMenuShowing ? ViewStates.Visible : ViewStates.Invisible;
        }

        private void ReplaceChild (ref Android.Views.View slot, Android.Views.View view)
        {
            if (slot != null)
                RemoveView (slot);
            slot = view;
            if (view != null)
                AddView (view);
        }
    }
}
