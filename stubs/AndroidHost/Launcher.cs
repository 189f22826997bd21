// Stands in for the Android system's launcher: it installs the app under the package its manifest
// names, reads the app's launcher activity from its [Activity(MainLauncher = true)] attribute (what
// the manifest says on a device), starts it with the MAIN/LAUNCHER intent and waits until the app
// has shown its first screen. Everything after that is the app's own code on the Android and
// MvvmCross stand-ins. Type, Click and ClickItem then act on the shown screen's views as a user
// would, WebType and WebSubmit on the shown web view's page; Widget, Push and OpenNotification do
// what the home screen, the cloud messaging service and the status bar do; Rows tells what the
// shown lists show.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Fragment = AndroidX.Fragment.App.Fragment;
using MvvmCross;
using MvvmCross.Platforms.Android;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace AndroidHost
{
    public static class Launcher
    {
        /// <summary>What the screen shows: the top activity, its visible fragment and their view model.</summary>
        public sealed class Shown
        {
            public Activity Activity;
            public Fragment Fragment;
            public IMvxViewModel ViewModel;

            public override string ToString()
            {
                return $"activity {Activity?.GetType().Name ?? "none"}, fragment {Fragment?.GetType().Name ?? "none"}, view model {ViewModel?.GetType().Name ?? "none"}";
            }
        }

        /// <summary>The activity the app's manifest names as its launcher.</summary>
        public static Type FindLauncherActivity()
        {
            return typeof(Obnevio.Mobile.Droid.Setup).Assembly.GetTypes()
                .Single(t => typeof(Activity).IsAssignableFrom(t)
                    && t.GetCustomAttributes(typeof(ActivityAttribute), false).Cast<ActivityAttribute>().Any(a => a.MainLauncher));
        }

        /// <summary>The package the app's manifest names; ANDROID_PACKAGE_NAME overrides it.</summary>
        public static string PackageName()
        {
            var overridden = Environment.GetEnvironmentVariable("ANDROID_PACKAGE_NAME");
            if (!string.IsNullOrEmpty(overridden))
            {
                return overridden;
            }
            using (var manifest = typeof(Obnevio.Mobile.Droid.Setup).Assembly.GetManifestResourceStream("Properties/AndroidManifest.xml"))
            {
                return manifest == null ? null : (string)XDocument.Load(manifest).Root.Attribute("package");
            }
        }

        /// <summary>
        /// Installs the app under the package its manifest names, starts the launcher activity and
        /// waits (at most the timeout) until a view model is shown and the screen has settled.
        /// </summary>
        public static Shown Launch(TimeSpan timeout)
        {
            // The Android stand-in takes the package from ANDROID_PACKAGE_NAME.
            Environment.SetEnvironmentVariable("ANDROID_PACKAGE_NAME", PackageName());
            var intent = new Intent(Application.Context, FindLauncherActivity());
            intent.SetAction(Intent.ActionMain);
            intent.AddCategory(Intent.CategoryLauncher);
            intent.AddFlags(ActivityFlags.NewTask);
            Application.Context.StartActivity(intent);

            var deadline = DateTime.UtcNow + timeout;
            Shown shown;
            while ((shown = Current()).ViewModel == null && DateTime.UtcNow < deadline)
            {
                Thread.Sleep(50);
            }
            // What the app does on its own at the start (a remembered sign-in) ends before the user acts.
            Settle(() => { }, null);
            return Current();
        }

        /// <summary>Types the text into the shown screen's text field of that layout id, as a user would.</summary>
        public static string Type(string idName, string text)
        {
            var field = FindView(idName) as TextView ?? throw new ArgumentException("No text field " + idName + " on the screen");
            return Act(() => field.Text = text, "Typed \"" + text + "\" into " + idName);
        }

        /// <summary>
        /// Taps the shown screen's view of that layout id, as a user would: the tap lands on the view
        /// if it takes clicks, else on the first of its shown views that does, which is pressed
        /// while it is clicked.
        /// </summary>
        public static string Click(string idName)
        {
            var view = FindView(idName) ?? throw new ArgumentException("No view " + idName + " on the screen");
            var target = Tappable(view) ?? view;
            return Act(() =>
            {
                target.Pressed = true;
                target.PerformClick();
                target.Pressed = false;
            }, "Clicked " + idName);
        }

        /// <summary>
        /// Taps the row at that position of the shown list of that layout id, as a user would: a
        /// row that takes clicks itself gets the click, else the list's item click runs with the
        /// row (a recycler view's row, or the first of its views that takes clicks, is clicked).
        /// </summary>
        public static string ClickItem(string idName, int position)
        {
            var list = FindView(idName) as ViewGroup;
            if (!(list is AdapterView || list is RecyclerView))
            {
                throw new ArgumentException("No list " + idName + " on the screen");
            }
            var row = list.GetChildAt(position) ?? throw new ArgumentException("No row " + position + " in " + idName + " (it shows " + list.ChildCount + ")");
            var target = list is AdapterView && !row.Clickable && !row.HasOnClickListeners ? null : Tappable(row) ?? row;
            return Act(() =>
            {
                row.Pressed = true;
                if (target != null)
                {
                    target.PerformClick();
                }
                else
                {
                    var adapterView = (AdapterView)list;
                    adapterView.PerformItemClick(row, position, adapterView.GetItemIdAtPosition(position));
                }
                row.Pressed = false;
            }, "Clicked row " + position + " of " + idName);
        }

        /// <summary>
        /// Taps the app's launcher shortcut of that data, as the home screen does: the shortcut's
        /// intent (VIEW with the data, to WidgetActionReceiver, which reads add_camera, add_image,
        /// add_document, offline and start_process) starts in a new task; then waits until the
        /// screen has settled.
        /// </summary>
        public static string Widget(string data)
        {
            var intent = new Intent(Application.Context, typeof(Obnevio.Mobile.Droid.View.Widget.WidgetActionReceiver));
            intent.SetAction(Intent.ActionView);
            intent.SetData(Android.Net.Uri.Parse(data));
            intent.AddFlags(ActivityFlags.NewTask);
            return Settle(() => Application.Context.StartActivity(intent), "Tapped the shortcut " + data);
        }

        /// <summary>
        /// Opens a link or a file in the app as another app on the device does: a VIEW intent with
        /// the link (a file's path goes as its content URI with its MIME type) to the activity whose
        /// intent filter takes it; then waits until the screen has settled.
        /// </summary>
        public static string View(string target)
        {
            var intent = new Intent(Intent.ActionView);
            if (System.IO.File.Exists(target))
            {
                intent.SetDataAndType(Android.Provider.DeviceDocuments.UriOf(target), Android.Provider.DeviceDocuments.MimeTypeOf(target));
                intent.AddFlags(ActivityFlags.GrantReadUriPermission);
            }
            else
            {
                intent.SetData(Android.Net.Uri.Parse(target));
            }
            return StartFromOtherApp(intent, "Viewed " + intent.Data);
        }

        /// <summary>
        /// Shares a file with the app as another app on the device does: a SEND intent of the file's
        /// MIME type with its content URI as the stream, to the activity whose intent filter takes
        /// it; then waits until the screen has settled.
        /// </summary>
        public static string Send(string file)
        {
            if (!System.IO.File.Exists(file))
            {
                throw new ArgumentException("No file " + file);
            }
            var intent = new Intent(Intent.ActionSend);
            intent.SetType(Android.Provider.DeviceDocuments.MimeTypeOf(file));
            intent.PutExtra(Intent.ExtraStream, Android.Provider.DeviceDocuments.UriOf(file));
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);
            return StartFromOtherApp(intent, "Shared " + file + " as " + intent.Type);
        }

        private static string StartFromOtherApp(Intent intent, string done)
        {
            intent.AddFlags(ActivityFlags.NewTask);
            if (Application.Context.PackageManager.QueryIntentActivities(intent, 0).Count == 0)
            {
                throw new ArgumentException("No activity of the app takes " + intent);
            }
            return Settle(() => Application.Context.StartActivity(intent), done);
        }

        /// <summary>Delivers a push with that data to the app's messaging service, as the cloud messaging service does.</summary>
        public static string Push(IDictionary<string, string> data)
        {
            return Settle(() =>
            {
                if (!Firebase.Messaging.FirebaseMessaging.Deliver(new Firebase.Messaging.RemoteMessage("host", data)))
                {
                    throw new ArgumentException("The app has no messaging service");
                }
            }, "Delivered a push with " + string.Join(", ", data.Keys));
        }

        /// <summary>Opens the newest notification of the status bar, as a tap on it does: its content intent is sent.</summary>
        public static string OpenNotification()
        {
            var manager = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
            var newest = manager.GetActiveNotifications().LastOrDefault() ?? throw new ArgumentException("No notification is shown");
            var content = newest.Notification.ContentIntent ?? throw new ArgumentException("The notification " + newest.Id + " has no content intent");
            return Settle(content.Send, "Opened the notification " + newest.Id);
        }

        /// <summary>Sets the input (by name or id) of the page the shown web view holds, as a user typing into it does; a file input takes a path.</summary>
        public static string WebType(string input, string text)
        {
            var webView = ShownWebView();
            return Act(() => webView.TypeIntoPage(input, text), "Typed \"" + text + "\" into the page's " + input);
        }

        /// <summary>Submits the form of the page the shown web view holds, as its submit button does; then waits until the screen has settled.</summary>
        public static string WebSubmit()
        {
            var webView = ShownWebView();
            string action = null;
            return Settle(() => action = webView.SubmitPage(), "Submitted the page's form") + " to " + action;
        }

        private static Android.Webkit.WebView ShownWebView()
        {
            var shown = Current();
            var root = shown.Fragment?.View ?? shown.Activity?.Window?.DecorView;
            return Find<Android.Webkit.WebView>(root) ?? throw new ArgumentException("No web view on the screen");
        }

        private static T Find<T>(View view) where T : View
        {
            if (view == null || view.Visibility != ViewStates.Visible)
            {
                return null;
            }
            if (view is T found)
            {
                return found;
            }
            for (var i = 0; view is ViewGroup group && i < group.ChildCount; i++)
            {
                if (Find<T>(group.GetChildAt(i)) is T inner)
                {
                    return inner;
                }
            }
            return null;
        }

        /// <summary>Does the action and waits until what is shown has stayed the same for a second (at most 15).</summary>
        private static string Settle(Action action, string done)
        {
            action();
            var deadline = DateTime.UtcNow.AddSeconds(15);
            string seen = null;
            for (var now = Current().ToString(); now != seen && DateTime.UtcNow < deadline; now = Current().ToString())
            {
                seen = now;
                Thread.Sleep(1000);
            }
            return done;
        }

        /// <summary>
        /// The rows of each list the shown fragment shows (and its side menu's, while that is
        /// open), a line a list: its layout id's name, then each row's texts (its shown text views').
        /// </summary>
        public static string Rows()
        {
            var fragmentView = Current().Fragment?.View;
            var roots = new List<View> { fragmentView };
            for (var parent = fragmentView?.Parent; parent != null; parent = parent.Parent)
            {
                if (parent is SlidingMenuSharp.SlidingMenu menu && menu.IsMenuShowing)
                {
                    roots.Insert(0, menu.GetMenu());
                }
            }
            var report = new StringBuilder();
            foreach (var list in roots.SelectMany(Lists))
            {
                var name = typeof(Obnevio.Mobile.Droid.Resource.Id).GetFields().FirstOrDefault(f => f.GetValue(null) is int id && id == list.Id)?.Name ?? list.GetType().Name;
                var rows = Enumerable.Range(0, list.ChildCount).Select(i => "\"" + string.Join(" ", Texts(list.GetChildAt(i))) + "\"");
                report.AppendLine().Append("  rows of ").Append(name).Append(": ").Append(string.Join(" | ", rows));
            }
            return report.ToString();
        }

        private static IEnumerable<ViewGroup> Lists(View view)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
            {
                yield break;
            }
            if (view is AdapterView || view is RecyclerView)
            {
                yield return (ViewGroup)view;
                yield break;
            }
            for (var i = 0; view is ViewGroup group && i < group.ChildCount; i++)
            {
                foreach (var list in Lists(group.GetChildAt(i)))
                {
                    yield return list;
                }
            }
        }

        private static IEnumerable<string> Texts(View view)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
            {
                yield break;
            }
            if (view is TextView text && !string.IsNullOrWhiteSpace(text.Text))
            {
                yield return text.Text.Trim();
            }
            for (var i = 0; view is ViewGroup group && i < group.ChildCount; i++)
            {
                foreach (var inner in Texts(group.GetChildAt(i)))
                {
                    yield return inner;
                }
            }
        }

        private static View Tappable(View view)
        {
            if (view.Clickable || view.HasOnClickListeners)
            {
                return view;
            }
            if (view is ViewGroup group)
            {
                for (var i = 0; i < group.ChildCount; i++)
                {
                    var child = group.GetChildAt(i);
                    if (child.Visibility == ViewStates.Visible && Tappable(child) is View tappable)
                    {
                        return tappable;
                    }
                }
            }
            return null;
        }

        /// <summary>A view of the shown fragment, else of the screen around it (the activity and its menus), by its layout id's name.</summary>
        private static View FindView(string idName)
        {
            var field = typeof(Obnevio.Mobile.Droid.Resource.Id).GetField(idName) ?? throw new ArgumentException("No layout id " + idName);
            var shown = Current();
            var id = (int)field.GetValue(null);
            var fragmentView = shown.Fragment?.View;
            return fragmentView != null ? FindInTree(fragmentView, id) ?? FindInTree(fragmentView.RootView, id) : shown.Activity?.FindViewById(id);
        }

        private static View FindInTree(View view, int id)
        {
            if (view.Id == id)
            {
                return view;
            }
            for (var i = 0; view is ViewGroup group && i < group.ChildCount; i++)
            {
                if (FindInTree(group.GetChildAt(i), id) is View found)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Does the action and waits until the shown view model has been quiet for a second (at most
        /// 15); then tells what was done and each of the view model's plain properties (text, flags,
        /// numbers, stages) that the action changed, with its value before and after.
        /// </summary>
        private static string Act(Action action, string done)
        {
            var viewModel = (INotifyPropertyChanged)Current().ViewModel;
            var before = PlainProperties(viewModel);
            var changes = 0;
            PropertyChangedEventHandler handler = (sender, e) => Interlocked.Increment(ref changes);
            viewModel.PropertyChanged += handler;
            try
            {
                action();
                var deadline = DateTime.UtcNow.AddSeconds(15);
                var seen = -1;
                while (seen != Volatile.Read(ref changes) && DateTime.UtcNow < deadline)
                {
                    seen = Volatile.Read(ref changes);
                    Thread.Sleep(1000);
                }
            }
            finally
            {
                viewModel.PropertyChanged -= handler;
            }
            var report = new StringBuilder(done);
            foreach (var after in PlainProperties(viewModel))
            {
                if (before.TryGetValue(after.Key, out var old) && old != after.Value)
                {
                    report.AppendLine().Append("  ").Append(viewModel.GetType().Name).Append('.').Append(after.Key).Append(": ").Append(old).Append(" -> ").Append(after.Value);
                }
            }
            return report.ToString();
        }

        /// <summary>The values of the view model's readable properties of plain types, by name.</summary>
        private static SortedDictionary<string, string> PlainProperties(object viewModel)
        {
            var values = new SortedDictionary<string, string>(StringComparer.Ordinal);
            foreach (var property in viewModel.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                var type = property.PropertyType;
                if (!property.CanRead || property.GetIndexParameters().Length > 0 || !(type == typeof(string) || type.IsPrimitive || type.IsEnum))
                {
                    continue;
                }
                try
                {
                    var value = property.GetValue(viewModel);
                    values[property.Name] = value is string text ? "\"" + text + "\"" : value?.ToString() ?? "null";
                }
                catch (TargetInvocationException)
                {
                }
            }
            return values;
        }

        /// <summary>The top activity and the last visible fragment it holds, with the view model on screen.</summary>
        public static Shown Current()
        {
            var shown = new Shown();
            if (!Mvx.IoCProvider.TryResolve<IMvxAndroidCurrentTopActivity>(out var top) || top.Activity == null)
            {
                return shown;
            }
            shown.Activity = top.Activity;
            if (shown.Activity is FragmentActivity fragmentActivity)
            {
                shown.Fragment = fragmentActivity.SupportFragmentManager.Fragments.LastOrDefault(f => f.IsVisible);
            }
            shown.ViewModel = (shown.Fragment as IMvxView)?.ViewModel ?? (shown.Activity as IMvxView)?.ViewModel;
            return shown;
        }
    }
}
