// Stands in for the device's system apps that the app starts by intent: the chooser
// (ACTION_CHOOSER), the documents UI (GET_CONTENT, OPEN_DOCUMENT: the files of the folder
// ANDROID_FILES_DIR names, none without it), the sound recorder (RECORD_SOUND: a short silent
// recording as the MediaRecorder stand-in writes it), a viewer (VIEW of a file or content URI), an
// email app (SENDTO mailto, SEND, SEND_MULTIPLE) and the browser (VIEW of an http or https link);
// the viewer and the email app read what they are handed and log it. They take an intent meant for
// them (their package, as the chooser or the app's own package query names it), so another app's
// VIEW or SEND still reaches this app; the browser also takes a link no activity of the app takes.
// Not a type of Mono.Android: AndroidHost and PackageManager hand such intents to it. The chooser,
// the documents UI and the browser show as dialogs over the caller. A chosen entry is started with
// the caller's request (its result goes to the caller, as the chooser forwards it); a chosen file or
// the recording goes back to the caller's OnActivityResult as a content URI of the device's
// documents provider; cancelling gives Canceled. The browser holds a web view with the page (the web
// view stand-in: no script runs); a link it is sent to that is not a web page (the app's own scheme)
// goes out as a VIEW intent to the app that takes it, as a browser hands it on, and the browser
// closes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;

namespace Android.App
{
    internal static class SystemApps
    {
        const string ActionRecordSound = "android.provider.MediaStore.RECORD_SOUND";

        /// <summary>The system apps' package.</summary>
        public const string Package = "android";

        /// <summary>The label of the system app that takes the intent; null when none does.</summary>
        public static string LabelOf (Intent intent)
        {
            switch (intent?.Action) {
            case Intent.ActionGetContent:
            case Intent.ActionOpenDocument:
                return "Files";
            case ActionRecordSound:
                return "Sound Recorder";
            case Intent.ActionView:
                return intent.Data?.Scheme == ContentResolver.SchemeContent || intent.Data?.Scheme == ContentResolver.SchemeFile ? "Viewer"
                    : IsWebPage (intent.Data) ? "Browser" : null;
            case Intent.ActionSend:
            case Intent.ActionSendMultiple:
                return "Email";
            case Intent.ActionSendto:
                return intent.Data?.Scheme == "mailto" ? "Email" : null;
            default:
                return null;
            }
        }

        static bool IsWebPage (Android.Net.Uri uri) => uri?.Scheme == "http" || uri?.Scheme == "https";

        /// <summary>Starts the system app that takes the intent for the caller's request; false when none does.</summary>
        public static bool Start (Activity caller, Intent intent, int requestCode)
        {
            switch (intent.Action) {
            case Intent.ActionChooser:
                Choose (caller, intent, requestCode);
                return true;
            case Intent.ActionGetContent:
            case Intent.ActionOpenDocument:
                PickDocument (caller, intent, requestCode);
                return true;
            case ActionRecordSound:
                Record (caller, requestCode);
                return true;
            case Intent.ActionView when IsWebPage (intent.Data) && (intent.Package == Package || intent.Package == null && AndroidHost.ResolveActivities (intent).Count == 0):
                Browse (caller, intent.DataString);
                return true;
            case Intent.ActionView:
            case Intent.ActionSend:
            case Intent.ActionSendMultiple:
            case Intent.ActionSendto:
                if (intent.Package != Package || LabelOf (intent) == null)
                    return false;
                Receive (intent);
                return true;
            default:
                return false;
            }
        }

        /// <summary>The viewer or the email app: reads each file it is handed and logs what it got.</summary>
        static void Receive (Intent intent)
        {
            var uris = intent.Action == Intent.ActionView ? new List<Android.Net.Uri> { intent.Data }
                : intent.Action == Intent.ActionSendMultiple ? (intent.GetParcelableArrayListExtra (Intent.ExtraStream) ?? new List<Android.OS.IParcelable> ()).OfType<Android.Net.Uri> ().ToList ()
                : new List<Android.Net.Uri> { intent.GetParcelableExtra (Intent.ExtraStream) as Android.Net.Uri };
            var files = uris.Where (u => u != null).Select (u => {
                using (var stream = Application.Context.ContentResolver.OpenInputStream (u))
                using (var bytes = new MemoryStream ()) {
                    stream.CopyTo (bytes);
                    return Uri.UnescapeDataString (u.LastPathSegment ?? u.ToString ()) + " (" + (intent.Type ?? Application.Context.ContentResolver.GetType (u)) + ", " + bytes.Length + " bytes)";
                }
            });
            var to = intent.GetStringArrayExtra (Intent.ExtraEmail);
            Android.Util.Log.Info (LabelOf (intent), (intent.Action == Intent.ActionView ? "opened " : "to " + (to == null ? "" : string.Join (", ", to)) + ", subject \"" + intent.GetStringExtra (Intent.ExtraSubject) + "\", text \"" + intent.GetStringExtra (Intent.ExtraText) + "\", files: ")
                + string.Join ("; ", files));
        }

        /// <summary>
        /// The chooser: the apps that take its target, then its initial intents that an app takes,
        /// each by its label. With one entry and no initial intents it starts that one at once, as
        /// a device's chooser does; else it shows them as a list dialog.
        /// </summary>
        static void Choose (Activity caller, Intent chooser, int requestCode)
        {
            var entries = new List<KeyValuePair<string, Intent>> ();
            var target = chooser.GetParcelableExtra (Intent.ExtraIntent) as Intent;
            if (target != null) {
                if (LabelOf (target) is string system)
                    entries.Add (new KeyValuePair<string, Intent> (system, new Intent (target).SetPackage (Package)));
                foreach (var type in AndroidHost.ResolveActivities (target))
                    entries.Add (new KeyValuePair<string, Intent> (LabelOf (type), new Intent (target).SetClass (Application.Context, type)));
            }
            var initial = (chooser.GetParcelableArrayExtra (Intent.ExtraInitialIntents) ?? new Android.OS.IParcelable [0]).OfType<Intent> ().ToList ();
            foreach (var intent in initial) {
                var type = intent.ComponentType ?? (intent.Component == null ? AndroidHost.ResolveActivities (intent).FirstOrDefault () : null);
                if (type != null)
                    entries.Add (new KeyValuePair<string, Intent> (LabelOf (type), intent));
                else if (LabelOf (intent) is string system)
                    entries.Add (new KeyValuePair<string, Intent> (system, new Intent (intent).SetPackage (Package)));
            }
            if (entries.Count == 1 && initial.Count == 0) {
                After (() => StartFor (caller, entries [0].Value, requestCode));
                return;
            }
            var builder = new AlertDialog.Builder (caller ?? Application.Context)
                .SetTitle (entries.Count == 0 ? "No apps can perform this action." : chooser.GetStringExtra (Intent.ExtraTitle) ?? "Choose an action");
            if (entries.Count > 0)
                builder.SetItems (entries.Select (e => e.Key).ToArray (), (s, e) => StartFor (caller, entries [e.Which].Value, requestCode));
            Show (builder, caller, requestCode);
        }

        /// <summary>The documents UI: the files of ANDROID_FILES_DIR of the type asked for, by name; a tapped one goes back as a content URI.</summary>
        static void PickDocument (Activity caller, Intent intent, int requestCode)
        {
            string folder = System.Environment.GetEnvironmentVariable ("ANDROID_FILES_DIR");
            var files = string.IsNullOrEmpty (folder) || !Directory.Exists (folder) ? new List<string> ()
                : Directory.GetFiles (folder).Where (f => intent.Type == null || AndroidHost.MimeMatches (intent.Type, Android.Provider.DeviceDocuments.MimeTypeOf (f)))
                    .OrderBy (f => f, StringComparer.Ordinal).ToList ();
            var builder = new AlertDialog.Builder (caller ?? Application.Context)
                .SetTitle (string.IsNullOrEmpty (folder) ? "Files" : Path.GetFileName (Path.GetFullPath (folder).TrimEnd ('/')))
                .SetItems (files.Select (Path.GetFileName).ToArray (), (s, e) => {
                    var data = new Intent ();
                    data.SetData (Android.Provider.DeviceDocuments.UriOf (files [e.Which]));
                    data.AddFlags (ActivityFlags.GrantReadUriPermission);
                    Deliver (caller, requestCode, Result.Ok, data);
                });
            Show (builder, caller, requestCode);
        }

        /// <summary>The sound recorder: records half a second of silence into the device's recordings and hands it back.</summary>
        static void Record (Activity caller, int requestCode)
        {
            var folder = new Java.IO.File (Android.OS.Environment.GetExternalStoragePublicDirectory (Android.OS.Environment.DirectoryMusic), "Recordings");
            folder.Mkdirs ();
            string path = Path.Combine (folder.AbsolutePath, "Recording " + DateTime.Now.ToString ("yyyyMMdd-HHmmss") + ".amr");
            var recorder = new Android.Media.MediaRecorder ();
            recorder.SetAudioSource (Android.Media.AudioSource.Mic);
            recorder.SetOutputFormat (Android.Media.OutputFormat.AmrNb);
            recorder.SetAudioEncoder (Android.Media.AudioEncoder.AmrNb);
            recorder.SetOutputFile (path);
            recorder.Prepare ();
            recorder.Start ();
            new Android.OS.Handler ().PostDelayed (() => {
                recorder.Stop ();
                recorder.Release ();
                Deliver (caller, requestCode, Result.Ok, new Intent ().SetData (Android.Provider.DeviceDocuments.UriOf (path)));
            }, 500);
        }

        /// <summary>The browser: a web view with the page; a link to another scheme goes out as a VIEW intent and closes it.</summary>
        static void Browse (Activity caller, string url)
        {
            var dialog = new Dialog (caller ?? Application.Context);
            dialog.SetTitle ("Browser");
            var webView = new Android.Webkit.WebView (dialog.Context);
            webView.SetWebViewClient (new BrowserClient (dialog));
            dialog.SetContentView (webView);
            dialog.Show ();
            webView.LoadUrl (url);
        }

        sealed class BrowserClient : Android.Webkit.WebViewClient
        {
            readonly Dialog browser;

            public BrowserClient (Dialog browser) => this.browser = browser;

            public override bool ShouldOverrideUrlLoading (Android.Webkit.WebView view, string url)
            {
                var uri = Android.Net.Uri.Parse (url);
                if (IsWebPage (uri))
                    return false;
                browser.Dismiss ();
                var intent = new Intent (Intent.ActionView, uri);
                intent.AddFlags (ActivityFlags.NewTask);
                AndroidHost.StartActivity (Application.Context, intent, -1, null);
                return true;
            }
        }

        /// <summary>Shows the system app's dialog over the caller; going back from it hands back Canceled.</summary>
        static void Show (AlertDialog.Builder builder, Activity caller, int requestCode)
        {
            var dialog = builder.Create ();
            dialog.CancelEvent += (s, e) => Deliver (caller, requestCode, Result.Canceled, null);
            dialog.Show ();
        }

        static void StartFor (Activity caller, Intent intent, int requestCode)
        {
            if (intent.Component == null && Start (caller, intent, requestCode))
                return;
            AndroidHost.StartActivity ((Context) caller ?? Application.Context, intent, caller == null ? -1 : requestCode, null);
        }

        /// <summary>The result of the caller's request, as the system hands it back once the caller's call has returned.</summary>
        static void Deliver (Activity caller, int requestCode, Result resultCode, Intent data)
        {
            if (caller != null && requestCode >= 0)
                After (() => caller.ReceiveResult (requestCode, resultCode, data));
        }

        static void After (Action action) => new Android.OS.Handler ().PostDelayed (action, 50);

        /// <summary>An activity's label as its manifest gives it (its Activity attribute's, resolved), else the app's.</summary>
        static string LabelOf (Type activity)
        {
            var attribute = (ActivityAttribute) Attribute.GetCustomAttribute (activity, typeof (ActivityAttribute), false);
            return Android.Content.Res.AppResources.Resolve (attribute?.Label) ?? activity.Name;
        }
    }
}
