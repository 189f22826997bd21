using System;

using Android.App;
using Android.Views;
using Android.Widget;

using MvvmCross;

using MvvmCross.Binding.BindingContext;
using Android.Content;
using MvvmCross.Platforms.Android;

namespace Obnevio.Mobile.Droid.View.Popup
{
    /// <summary>
    /// Base for pop-ups that build a new PopupWindow on each show. Subclasses supply the content
    /// through CreateContentView and are expected to set MeasuredWidth and MeasuredHeight, which
    /// this class never sets.
    /// </summary>
    public abstract class BasePopupView
    {
        /// <summary>
        /// Width and height default to WrapContent. Any value other than WrapContent or MatchParent
        /// is used as an explicit size in pixels.
        /// </summary>
        protected BasePopupView(Context applicationContext, int width = ViewGroup.LayoutParams.WrapContent, int height = ViewGroup.LayoutParams.WrapContent)
        {
            PopupApplicationContext = applicationContext;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// The context for the Android application that contains this popup
        /// </summary>
        protected Context PopupApplicationContext { get; private set; }

        /// <summary>
        /// The PopupWindow being managed by this instance.
        /// </summary>
        protected PopupWindow PopupWindowView { get; set; }

        /// <summary>
        /// The width of the created PopupWindow. If the popup's width is MATCH_PARENT or WRAP_CONTENT, the popup's width will actually
        /// be these values. Otherwise, set with the explicit dimensions.
        /// </summary>
        protected int Width { get; private set; }

        /// <summary>
        /// The height of the created PopupWindow. If the popup's height is MATCH_PARENT or WRAP_CONTENT, the popup's width will actually
        /// be these values. Otherwise, set with the explicit dimensions.
        /// </summary>
        protected int Height { get; private set; }

        /// <summary>
        /// The measured height of the content view
        /// </summary>
        public int MeasuredHeight { get; protected set; }

        /// <summary>
        /// The measured width of the content view
        /// </summary>
        public int MeasuredWidth { get; protected set; }

        /// <summary>
        /// An optional title that is shared by all sub classes
        /// </summary>
        protected string Title { get; set; }

        /// <summary>
        /// Listener that is called when a popup window has been dismissed.
        /// </summary>
        public PopupWindow.IOnDismissListener OnDismissListener { get; set; }

        /// <summary>
        /// Returns the top most activity of the application. This is used for 
        /// inflating controls and resolving resources.
        /// </summary>
        protected Activity TopActivity => Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

        /// <summary>
        /// A binding context is required to use any bindings. Android doesn't
        /// seem to provide this implementation from the application so it is 
        /// being provided here for use when inflating and using bindings.
        /// 
        /// We don't want this to act as a source binding so it returns the top 
        /// most activity as an instance of IMvxBindingContextOwner.
        /// 
        /// In the case that the top most activity IS NOT the actual MainActivity
        /// for the application then binding appears to fail because the binding 
        /// fails to convert the string values of the Style property to the 
        /// TextStyle Enum. The Mvx type conversion seems to validate based upon
        /// the instance of the type.
        /// </summary>
        protected IMvxBindingContextOwner BindingContext => TopActivity as IMvxBindingContextOwner;

        protected abstract Android.Views.View CreateContentView();

        protected virtual PopupWindow BuildNewPopup()
        {
            var newPopup = new PopupWindow(CreateContentView(), Width, Height, true);
            newPopup.Focusable = true;
            newPopup.SetBackgroundDrawable(null);
            newPopup.OutsideTouchable = true;

            // The listener is read only at build time, so setting OnDismissListener after a popup
            // is shown has no effect on that window.
            if (OnDismissListener != null)
            {
                newPopup.SetOnDismissListener(OnDismissListener);
            }

            return newPopup;
        }

        public virtual void ShowAsDropDown(Android.Views.View anchor)
        {
            PopupWindowView = BuildNewPopup();
            PopupWindowView.ShowAsDropDown(anchor);
        }

        public virtual void ShowAsDropDown(Android.Views.View anchor, int xoff, int yoff)
        {
            PopupWindowView = BuildNewPopup();
            PopupWindowView.ShowAsDropDown(anchor, xoff, yoff);
        }

        public int GetPopupWidth()
        {
            // The built window is neither shown nor kept. The value returned is whatever
            // MeasuredWidth the subclass recorded while creating the content.
            BuildNewPopup();
            return MeasuredWidth;
        }

        public virtual void ShowAtLocation(Android.Views.View parent, Android.Views.GravityFlags gravity, int x, int y)
        {
            PopupWindowView = BuildNewPopup();
            PopupWindowView.ShowAtLocation(parent, gravity, x, y);
        }

        /// <summary>
        /// Shows this popup above the specified anchor view.
        /// </summary>
        /// <param name="anchor">The anchor.</param>
        public virtual void ShowAbove(Android.Views.View anchor)
        {
            PopupWindowView = BuildNewPopup();
            // MeasuredHeight must be read after BuildNewPopup has run. Example: a content height
            // of 300 and an anchor height of 48 give a yoff of -348, so the popup's bottom edge
            // meets the anchor's top edge.
            PopupWindowView.ShowAsDropDown(anchor, 0, -MeasuredHeight - anchor.Height);
        }

        /// <summary>
        /// Performs a close of the popup window
        /// </summary>
        public virtual void Close()
        {
            // Do nothing if popup is null or not showing
            if (PopupWindowView == null || !PopupWindowView.IsShowing)
            {
                return;
            }

            PopupWindowView.Dismiss();
            // Clearing the reference makes the null check above treat the popup as closed. Each
            // later show builds a new window anyway.
            PopupWindowView = null;
        }

        /// <summary>
        /// Close the popup if is open, executing the provided callback before closing the view and a callback after
        /// closing the view.
        /// </summary>
        public virtual void Close(Func<bool> beforeCloseAction, Action afterCloseAction = null)
        {
            // Do nothing if popup is null or not showing
            if (PopupWindowView == null || !PopupWindowView.IsShowing)
            {
                return;
            }

            // When beforeCloseAction returns false, the popup stays open and afterCloseAction is
            // not run.
            if (beforeCloseAction())
            {
                Close();
                afterCloseAction?.Invoke();
            }
        }
    }
}
