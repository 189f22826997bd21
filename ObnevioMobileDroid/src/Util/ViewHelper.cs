using Android.Text;
using Android.Text.Util;
using Android.Views;
using Android.Widget;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel;
using MvvmCross.ViewModels;

namespace Obnevio.Mobile.Droid.Util
{
    /// <summary>
    /// Collection of extension methods for view functionalities
    /// </summary>
    public static class ViewHelper
    {
        /// <summary>
        /// Detect and convert pattern into clickable link
        /// </summary>
        /// <param name="view">The display field where the clickable text is set</param>
        public static void MakeTextClickable(this TextView view)
        {
            // Each call adds another click handler, so calling it twice on one view runs the link
            // handling twice per tap.
            view.Click += (b, c) =>
            {
                // The whole current text is handed over as the link, read at click time rather
                // than when the handler is attached.
                new DeepLinkUtil().HandleUrl(view.Text);
            };
        }
    }
}
