using Android.Content;
using Android.Text;
using Obnevio.Mobile.Core.Util;
using MvvmCross.Platforms.Android;

namespace Obnevio.Mobile.Droid.Util
{
    /// <summary>
    /// Opens the user's mail app with a new message through a send intent. The user picks the app
    /// from a chooser, whose title is dialogTitle.
    /// </summary>
    public class ComposeEmailTask : MvxAndroidTask, IComposeEmailTaskEx
    {
        /// <summary>
        /// Android mail apps take a body given as styled text, so an HTML body can be used.
        /// </summary>
        public bool CanUseHtmlFormat => true;

        /// <summary>
        /// True when some installed app handles mailto links.
        /// </summary>
        public bool CanSendEmail
        {
            get
            {
                var context = Android.App.Application.Context;
                var intent = new Intent(Intent.ActionSendto, Android.Net.Uri.Parse("mailto:"));
                var handlers = context?.PackageManager?.QueryIntentActivities(intent, 0);
                return handlers != null && handlers.Count > 0;
            }
        }

        /// <summary>
        /// Empty or null recipients are left out of the message rather than sent as blanks.
        /// </summary>
        public void ComposeEmail(string to, string cc = null, string subject = null, string body = null, bool isHtml = false, string dialogTitle = null)
        {
            var emailIntent = new Intent(Intent.ActionSend);

            if (!string.IsNullOrEmpty(to))
            {
                emailIntent.PutExtra(Intent.ExtraEmail, new[] { to });
            }
            if (!string.IsNullOrEmpty(cc))
            {
                emailIntent.PutExtra(Intent.ExtraCc, new[] { cc });
            }

            emailIntent.PutExtra(Intent.ExtraSubject, subject ?? string.Empty);

            body = body ?? string.Empty;
            if (isHtml)
            {
                emailIntent.SetType("text/html");
                emailIntent.PutExtra(Intent.ExtraText, Html.FromHtml(body));
            }
            else
            {
                emailIntent.SetType("text/plain");
                emailIntent.PutExtra(Intent.ExtraText, body);
            }

            StartActivity(Intent.CreateChooser(emailIntent, dialogTitle ?? string.Empty));
        }
    }
}
