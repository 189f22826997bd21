// Stands in for the Android system's launcher: it installs the app under the package its manifest
// names, reads the app's launcher activity from its [Activity(MainLauncher = true)] attribute (what
// the manifest says on a device), starts it with the MAIN/LAUNCHER intent and waits until the app
// has shown its first screen. Everything after that is the app's own code on the Android and
// MvvmCross stand-ins. Type, Click and ClickItem then act on the shown views as a user would (the
// top dialog's first, then the screen's), WebType, WebFile and WebSubmit on the shown web view's page;
// Widget, Push and OpenNotification do what the home screen, the cloud messaging service and the
// status bar do; Rows tells what the shown dialog and lists show.
// TouchSensor lays a finger on the fingerprint reader, Draw draws a stroke on a view; Click and
// LongClick tap and long-press a shown map at a point (map@latitude,longitude).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.Metrics;
using System.Globalization;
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
            public Dialog Dialog;

            public override string ToString()
            {
                return $"activity {Activity?.GetType().Name ?? "none"}, fragment {Fragment?.GetType().Name ?? "none"}, view model {ViewModel?.GetType().Name ?? "none"}"
                    + (Dialog == null ? "" : ", dialog " + DialogName(Dialog));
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
            CountCalls();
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

        /// <summary>
        /// Types the text into the shown text field of that name, as a user would (tapping it
        /// gives it the focus, which the field of its window that had it loses); a date picker
        /// takes a date (yyyy-MM-dd) and a time picker a time (HH:mm), as a user turns them to it.
        /// </summary>
        public static string Type(string name, string text)
        {
            var view = Awaited(() => FindView(name) ?? throw new ArgumentException("No text field, date (yyyy-MM-dd) or time (HH:mm) picker " + name + " on the screen"));
            Action type;
            if (view is DatePicker datePicker && DateTime.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
            {
                type = () => datePicker.UpdateDate(date.Year, date.Month - 1, date.Day);
            }
            else if (view is TimePicker timePicker && TimeSpan.TryParseExact(text, "h\\:mm", CultureInfo.InvariantCulture, out var time))
            {
                type = () =>
                {
                    timePicker.Hour = time.Hours;
                    timePicker.Minute = time.Minutes;
                };
            }
            else
            {
                var field = view as TextView ?? throw new ArgumentException("No text field, date (yyyy-MM-dd) or time (HH:mm) picker " + name + " on the screen");
                type = () =>
                {
                    if (!field.IsFocused && field.Focusable)
                    {
                        ClearFocus(field.RootView);
                        field.RequestFocus();
                    }
                    field.Text = text;
                };
            }
            return Act(type, "Typed \"" + text + "\" into " + name);
        }

        /// <summary>
        /// Taps the shown view of that name, as a user would: the tap lands on the view if it takes
        /// clicks, else on the first of its shown views that does, else on the nearest view around
        /// it that does (a list's row, whose item click then runs); that view is pressed while it
        /// is clicked.
        /// </summary>
        public static string Click(string name)
        {
            if (MapPoint(name, out var mapName, out var point))
            {
                var map = ShownMap(mapName, point);
                var done = "Tapped " + mapName + " at " + Degrees(point);
                Android.Gms.Maps.Model.Marker pin = null;
                var tapped = Act(() => pin = map.Tap(point), done);
                return pin == null ? tapped : tapped.Insert(done.Length, ", its pin there");
            }
            var view = Awaited(() => FindView(name) ?? throw new ArgumentException("No view " + name + " on the screen"));
            var target = Tappable(view);
            for (var inner = view; target == null && inner.Parent is View outer; inner = outer)
            {
                if (outer is AdapterView || outer is RecyclerView)
                {
                    return TapRow((ViewGroup)outer, ((ViewGroup)outer).IndexOfChild(inner), "Clicked " + name);
                }
                if (outer.Clickable || outer.HasOnClickListeners)
                {
                    target = outer;
                }
            }
            target = target ?? view;
            return Act(() =>
            {
                target.Pressed = true;
                target.PerformClick();
                target.Pressed = false;
            }, "Clicked " + name);
        }

        /// <summary>Long-presses the shown map of that name at the point (<c>map@latitude,longitude</c>), as a finger does.</summary>
        public static string LongClick(string name)
        {
            if (!MapPoint(name, out var mapName, out var point))
            {
                throw new ArgumentException("--long-click needs <map>@<latitude>,<longitude>");
            }
            var map = ShownMap(mapName, point);
            return Act(() => map.LongPress(point), "Long-pressed " + mapName + " at " + Degrees(point));
        }

        /// <summary>Whether the name is a map's at a point, <c>map@latitude,longitude</c> (degrees).</summary>
        private static bool MapPoint(string name, out string mapName, out Android.Gms.Maps.Model.LatLng point)
        {
            var at = name.LastIndexOf('@');
            var degrees = at < 0 ? new string[0] : name.Substring(at + 1).Split(',');
            mapName = at < 0 ? null : name.Substring(0, at);
            point = degrees.Length == 2 && double.TryParse(degrees[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude)
                && double.TryParse(degrees[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude)
                ? new Android.Gms.Maps.Model.LatLng(latitude, longitude) : null;
            return point != null;
        }

        /// <summary>
        /// The map of the shown view of that name (a map view or the view holding one), once it has
        /// loaded and shows the point (a finger reaches only what the view shows).
        /// </summary>
        private static Android.Gms.Maps.GoogleMap ShownMap(string name, Android.Gms.Maps.Model.LatLng point)
        {
            return Awaited(() =>
            {
                var mapView = Find<Android.Gms.Maps.MapView>(FindView(name) ?? throw new ArgumentException("No view " + name + " on the screen"));
                var map = mapView?.Map ?? throw new ArgumentException("No map shown in " + name);
                var at = map.Projection.ToScreenLocation(point);
                return at.X >= 0 && at.X <= mapView.Width && at.Y >= 0 && at.Y <= mapView.Height ? map
                    : throw new ArgumentException(name + " does not show " + Degrees(point) + " (it shows " + Degrees(map.CameraPosition.Target) + " at zoom " + map.CameraPosition.Zoom.ToString(CultureInfo.InvariantCulture) + ")");
            });
        }

        private static string Degrees(Android.Gms.Maps.Model.LatLng point)
        {
            return point.Latitude.ToString("0.######", CultureInfo.InvariantCulture) + "," + point.Longitude.ToString("0.######", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Taps a row of the shown list of that name (its layout id's, else the name its rows are
        /// printed under), as a user would: the row at that position (counted from 0 as shown), or
        /// the first that shows that text.
        /// </summary>
        public static string ClickItem(string listName, string row)
        {
            if (FindView(listName) is AutoCompleteTextView field && field.Adapter != null)
            {
                var suggestion = int.TryParse(row, out var index) ? index : Suggestions(field).IndexOf(row);
                return suggestion < 0 || suggestion >= field.Adapter.Count ? throw new ArgumentException("No suggestion " + row + " of " + listName)
                    : Act(() => field.OnItemPicked(suggestion), "Picked suggestion " + suggestion + " of " + listName);
            }
            var (list, position) = FindRow(listName, row);
            return TapRow(list, position, "Clicked row " + position + " of " + listName);
        }

        /// <summary>The shown list of that name and the position of its row (by position or text).</summary>
        private static (ViewGroup List, int Position) FindRow(string listName, string row)
        {
            return Awaited(() => FindShownRow(listName, row));
        }

        private static (ViewGroup List, int Position) FindShownRow(string listName, string row)
        {
            var list = FindView(listName) as ViewGroup;
            if (!(list is AdapterView || list is RecyclerView))
            {
                list = ShownLists().FirstOrDefault(l => ListName(l) == listName) ?? throw new ArgumentException("No list " + listName + " on the screen");
            }
            var position = int.TryParse(row, out var at) ? at
                : Enumerable.Range(0, list.ChildCount).FirstOrDefault(i => Texts(list.GetChildAt(i)).Contains(row), -1);
            if (list.GetChildAt(position) == null)
            {
                throw new ArgumentException("No row " + row + " in " + listName + " (it shows " + list.ChildCount + ")");
            }
            return (list, position);
        }

        /// <summary>Scrolls the shown list of that name to its end, as a finger does.</summary>
        public static string Scroll(string listName)
        {
            var list = Awaited(() => FindView(listName) as AbsListView ?? ShownLists().OfType<AbsListView>().FirstOrDefault(l => ListName(l) == listName) ?? throw new ArgumentException("No list " + listName + " on the screen"));
            return Act(list.ScrollToEnd, "Scrolled " + listName + " to its end");
        }

        /// <summary>
        /// Long-presses a row of the shown list of that name, as a user would: a row that takes
        /// long clicks itself gets the long click (a recycler view's rows), else the list's item
        /// long click runs with the row.
        /// </summary>
        public static string LongClickItem(string listName, string row)
        {
            var (list, position) = FindRow(listName, row);
            var view = list.GetChildAt(position);
            return Act(() =>
            {
                view.Pressed = true;
                if (list is AdapterView adapterView && !view.LongClickable)
                {
                    adapterView.PerformItemLongClick(view, position, adapterView.GetItemIdAtPosition(position));
                }
                else
                {
                    view.PerformLongClick();
                }
                view.Pressed = false;
            }, "Long-clicked row " + position + " of " + listName);
        }

        /// <summary>
        /// Presses the device's back key, as a user would: its press and release go to the top
        /// dialog, else to the shown activity (whose own handling, else its OnBackPressed, runs).
        /// </summary>
        public static string Back()
        {
            var shown = Current();
            var down = new KeyEvent(KeyEventActions.Down, Keycode.Back);
            var up = new KeyEvent(KeyEventActions.Up, Keycode.Back);
            if (shown.Dialog != null)
            {
                return Act(() =>
                {
                    shown.Dialog.DispatchKeyEvent(down);
                    shown.Dialog.DispatchKeyEvent(up);
                }, "Pressed back on the dialog " + DialogName(shown.Dialog));
            }
            var activity = shown.Activity ?? throw new ArgumentException("No activity is shown");
            return Act(() =>
            {
                activity.DispatchKeyEvent(down);
                activity.DispatchKeyEvent(up);
            }, "Pressed back");
        }

        /// <summary>
        /// Presses the keyboard's action key while the text field of that name has the focus, as a
        /// user would: the field's editor action (its ImeOptions' search, go, done …, else done)
        /// goes to its listener.
        /// </summary>
        public static string EditorAction(string name)
        {
            var field = Awaited(() => FindView(name) as TextView ?? throw new ArgumentException("No text field " + name + " on the screen"));
            var action = field.ImeOptions & Android.Views.InputMethods.ImeAction.ImeMaskAction;
            if (action == Android.Views.InputMethods.ImeAction.Unspecified || action == Android.Views.InputMethods.ImeAction.None)
            {
                action = Android.Views.InputMethods.ImeAction.Done;
            }
            return Act(() => field.OnEditorAction(action), "Pressed the keyboard's " + action + " in " + name);
        }

        /// <summary>
        /// Taps the list's row at that position: a row that takes clicks itself gets the click,
        /// else the list's item click runs with the row (a recycler view's row, or the first of its
        /// views that takes clicks, is clicked).
        /// </summary>
        private static string TapRow(ViewGroup list, int position, string done)
        {
            var row = list.GetChildAt(position);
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
            }, done);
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

        /// <summary>
        /// Lays a finger on the device's fingerprint reader (ANDROID_FINGERPRINT), as a user does
        /// when the app asks for one: the enrolled finger or an unknown one. It waits (as a step
        /// waits for its view) until the app listens for a finger, then until the screen has settled.
        /// The reader reports outside an input the host hands the main thread: the app's callback
        /// waits on a task whose work runs on the main thread (the offline unlock's navigation).
        /// </summary>
        public static string TouchSensor(string finger)
        {
            if (finger != "enrolled" && finger != "unknown")
            {
                throw new ArgumentException("--touch-sensor needs enrolled or unknown");
            }
            Awaited(() => Android.Hardware.Fingerprints.FingerprintManager.IsListening ? true : throw new ArgumentException("The app asks for no fingerprint"));
            return Settle(() => Android.Hardware.Fingerprints.FingerprintManager.Touch(finger == "enrolled"), "Touched the fingerprint reader with " + (finger == "enrolled" ? "the enrolled" : "an unknown") + " finger");
        }

        /// <summary>
        /// Draws one stroke on the shown view of that name, as a finger does: it touches down at the
        /// first point, moves through the others and lifts at the last, each a touch event at that
        /// point of the view (pixels from its top left) handed to the view.
        /// </summary>
        public static string Draw(string name, string points)
        {
            var stroke = points.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(point => point.Split(',')).Select(xy =>
                xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var x) && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var y)
                    ? (X: x, Y: y) : throw new ArgumentException("--draw needs <view>=x1,y1 x2,y2 … (pixels of the view)")).ToList();
            if (stroke.Count == 0)
            {
                throw new ArgumentException("--draw needs <view>=x1,y1 x2,y2 … (pixels of the view)");
            }
            var view = Awaited(() => FindView(name) ?? throw new ArgumentException("No view " + name + " on the screen"));
            return Act(() =>
            {
                var down = Android.OS.SystemClock.UptimeMillis();
                for (var i = 0; i <= stroke.Count; i++)
                {
                    var action = i == 0 ? MotionEventActions.Down : i == stroke.Count ? MotionEventActions.Up : MotionEventActions.Move;
                    var touch = MotionEvent.Obtain(down, down + i * 16, action, stroke[Math.Min(i, stroke.Count - 1)].X, stroke[Math.Min(i, stroke.Count - 1)].Y, 0);
                    view.DispatchTouchEvent(touch);
                    touch.Recycle();
                }
            }, "Drew a stroke of " + stroke.Count + " points on " + name);
        }

        /// <summary>Sets the input (by name or id) of the page the shown web view holds, as a user typing into it does; a file input takes a path.</summary>
        public static string WebType(string input, string text)
        {
            var webView = ShownWebView();
            return Act(() => webView.TypeIntoPage(input, text), "Typed \"" + text + "\" into the page's " + input);
        }

        /// <summary>Submits the form of the page the shown web view holds, as its submit button does; then waits until the screen has settled.</summary>
        /// <summary>
        /// Taps a file input of the shown web view's page: the app's chooser (its file chooser for
        /// the web view) shows, and the file picked there is the input's.
        /// </summary>
        public static string WebFile(string input)
        {
            var webView = ShownWebView();
            return Act(() => webView.TapFileInput(input), "Tapped the page's file input " + input);
        }

        public static string WebSubmit()
        {
            var webView = ShownWebView();
            string action = null;
            return Settle(() => action = webView.SubmitPage(), "Submitted the page's form") + (action == null ? ", which the page's script took" : " to " + action);
        }

        /// <summary>The web view of the top dialog (the browser's), else of the screen.</summary>
        private static Android.Webkit.WebView ShownWebView()
        {
            return Awaited(ShownWebViewNow);
        }

        private static Android.Webkit.WebView ShownWebViewNow()
        {
            var shown = Current();
            var root = shown.Fragment?.View ?? shown.Activity?.Window?.DecorView;
            return Find<Android.Webkit.WebView>(shown.Dialog?.Window.DecorView) ?? Find<Android.Webkit.WebView>(root)
                ?? throw new ArgumentException("No web view on the screen");
        }

        private static void ClearFocus(View view)
        {
            if (view.IsFocused)
            {
                view.ClearFocus();
            }
            for (var i = 0; view is ViewGroup group && i < group.ChildCount; i++)
            {
                ClearFocus(group.GetChildAt(i));
            }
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

        /// <summary>
        /// Measures and lays out the shown windows at the screen's size, as the device's screen does
        /// for each frame on the main thread (after the work other threads posted to it: a list's
        /// rows): the activity's (its decor view) and each shown dialog's (as wide as the screen, as
        /// tall as it needs within it), so that OnMeasure, OnLayout and OnSizeChanged run.
        /// </summary>
        private static void LayOut()
        {
            Android.OS.Looper.MainLooper.Dispatch(LayOutWindows);
        }

        private static void LayOutWindows()
        {
            var metrics = Application.Context.Resources.DisplayMetrics;
            var windows = new List<KeyValuePair<View, bool>>();
            if (Current().Activity?.Window.DecorView is View screen)
            {
                windows.Add(new KeyValuePair<View, bool>(screen, false));
            }
            windows.AddRange(Dialog.Showing.Select(d => new KeyValuePair<View, bool>(d.Window.DecorView, true)));
            foreach (var window in windows)
            {
                try
                {
                    window.Key.Measure(Android.Views.View.MeasureSpec.MakeMeasureSpec(metrics.WidthPixels, MeasureSpecMode.Exactly), Android.Views.View.MeasureSpec.MakeMeasureSpec(metrics.HeightPixels, window.Value ? MeasureSpecMode.AtMost : MeasureSpecMode.Exactly));
                    window.Key.Layout(0, 0, window.Key.MeasuredWidth, window.Key.MeasuredHeight);
                }
                catch (InvalidOperationException)
                {
                    // The app changed the views while they were laid out (from a worker thread); the next frame lays them out again.
                }
            }
        }

        /// <summary>
        /// What a step names, looked for as a user waits for the screen to show it: again after each
        /// frame while no shown view answers, for 10 seconds at most; then the lookup's refusal
        /// stands (a view the app keeps hidden is not tapped, as a user can't tap it).
        /// </summary>
        private static T Awaited<T>(Func<T> find)
        {
            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (true)
            {
                try
                {
                    return find();
                }
                catch (ArgumentException) when (DateTime.UtcNow < deadline)
                {
                    Thread.Sleep(200);
                    LayOut();
                }
            }
        }

        /// <summary>Does the action and waits until the app has settled (see AwaitSettled).</summary>
        private static string Settle(Action action, string done)
        {
            action();
            AwaitSettled(() => Current().ToString());
            return done;
        }

        /// <summary>
        /// Waits until the app has settled, 15 seconds at most: until for a whole second what is
        /// shown (the state) has stayed the same and no call to a server has started or ended, and
        /// then none is in flight, no background work runs or waits and no work waits for the main
        /// thread, posted or due (a remembered sign-in's calls and the replies' work end before its
        /// screen counts as shown, a web view's page has loaded); meanwhile the shown windows are
        /// laid out each second, as the device draws frames.
        /// </summary>
        private static void AwaitSettled(Func<string> state)
        {
            var deadline = DateTime.UtcNow.AddSeconds(15);
            string seen = null;
            for (var now = Calls() + state(); (now != seen || Volatile.Read(ref _callsInFlight) > 0 || BackgroundWork() > 0 || !Android.OS.Looper.MainLooper.IsIdle) && DateTime.UtcNow < deadline; now = Calls() + state())
            {
                LayOut();
                seen = now;
                Thread.Sleep(1000);
            }
        }

        /// <summary>The thread pool's work running or queued (the app's background work: replies, operations, page loads).</summary>
        private static long BackgroundWork()
        {
            ThreadPool.GetMaxThreads(out var max, out _);
            ThreadPool.GetAvailableThreads(out var available, out _);
            return max - available + ThreadPool.PendingWorkItemCount;
        }

        /// <summary>The app's calls to servers started since the launch and those in flight, as .NET's HTTP stack counts them (http.client.active_requests).</summary>
        private static int _callsStarted, _callsInFlight;

        private static MeterListener _calls;

        private static string Calls()
        {
            return Volatile.Read(ref _callsStarted) + " calls, " + Volatile.Read(ref _callsInFlight) + " in flight, ";
        }

        /// <summary>Counts the calls the app's HTTP clients make from now on (see _callsStarted).</summary>
        private static void CountCalls()
        {
            _calls = new MeterListener
            {
                InstrumentPublished = (instrument, listener) =>
                {
                    if (instrument.Meter.Name == "System.Net.Http" && instrument.Name == "http.client.active_requests")
                    {
                        listener.EnableMeasurementEvents(instrument);
                    }
                },
            };
            _calls.SetMeasurementEventCallback<long>((instrument, change, tags, state) =>
            {
                if (change > 0)
                {
                    Interlocked.Increment(ref _callsStarted);
                }
                Interlocked.Add(ref _callsInFlight, (int)change);
            });
            _calls.Start();
        }

        /// <summary>
        /// What the top dialog shows (its texts, text fields and buttons, a line), then what the
        /// shown fragment shows when it is not that dialog (the same, a line), then the rows of
        /// each list it shows and of each list the screen shows (the fragment's, and its side
        /// menu's while that is open; the activity's when it shows no fragment), a line a list:
        /// its name, then each row's texts (its shown text views').
        /// </summary>
        public static string Rows()
        {
            var report = new StringBuilder();
            var dialog = Current().Dialog;
            if (dialog != null)
            {
                report.AppendLine().Append("  dialog ").Append(DialogName(dialog)).Append(": ").Append(string.Join(" ", Describe(dialog.Window.DecorView)));
            }
            if (Current().Fragment?.View is View screen && screen.RootView != dialog?.Window.DecorView)
            {
                report.AppendLine().Append("  screen: ").Append(string.Join(" ", Describe(screen)));
            }
            foreach (var mapView in new[] { dialog?.Window.DecorView, Current().Fragment?.View }.SelectMany(Maps).Distinct())
            {
                var map = mapView.Map;
                var pins = map.ShownMarkers.Select(m => Degrees(m.Position)).ToList();
                report.AppendLine().Append("  map ").Append(MapName(mapView)).Append(": ").Append(pins.Count == 0 ? "no pins" : "pins " + string.Join(" | ", pins));
                foreach (var circle in map.ShownCircles)
                {
                    report.Append("; circle ").Append(Degrees(circle.Center)).Append(" radius ").Append(circle.Radius.ToString("0.##", CultureInfo.InvariantCulture)).Append(" m");
                }
            }
            foreach (var list in ShownLists())
            {
                var rows = Enumerable.Range(0, list.ChildCount).Select(i => "\"" + string.Join(" ", Texts(list.GetChildAt(i))) + "\"");
                report.AppendLine().Append("  rows of ").Append(ListName(list)).Append(": ").Append(string.Join(" | ", rows));
            }
            var fields = new List<AutoCompleteTextView>();
            FindInTree(dialog?.Window.DecorView ?? Current().Fragment?.View ?? new View(Application.Context), v => { if (v is AutoCompleteTextView field && field.Adapter?.Count > 0 && (string.IsNullOrEmpty(field.Text) || field.IsPopupShowing)) fields.Add(field); return false; }, true);
            foreach (var field in fields)
            {
                report.AppendLine().Append("  suggestions of ").Append(IdName(field.Id) ?? "AutoCompleteTextView").Append(": ").Append(string.Join(" | ", Suggestions(field).Select(text => "\"" + text + "\"")));
            }
            return report.ToString();
        }

        /// <summary>
        /// The drop-down an empty completing field offers when tapped, or shows while typed text
        /// filters it: the texts of its adapter's rows (the search field's recent searches, the
        /// tags screen's tag names).
        /// </summary>
        private static List<string> Suggestions(AutoCompleteTextView field)
        {
            return Enumerable.Range(0, field.Adapter.Count).Select(i => string.Join(" ", Texts(field.Adapter.GetView(i, null, null)))).ToList();
        }

        /// <summary>The lists of the top dialog, then of the screen (see Rows).</summary>
        private static IEnumerable<ViewGroup> ShownLists()
        {
            var shown = Current();
            var fragmentView = shown.Fragment?.View;
            var roots = new List<View> { shown.Dialog?.Window.DecorView, fragmentView ?? shown.Activity?.Window.DecorView };
            for (var parent = fragmentView?.Parent; parent != null; parent = parent.Parent)
            {
                if (parent is SlidingMenuSharp.SlidingMenu menu && menu.IsMenuShowing)
                {
                    roots.Insert(1, menu.GetMenu());
                }
            }
            return roots.SelectMany(Lists).Distinct();
        }

        /// <summary>A list's name: its layout id's, else its kind.</summary>
        private static string ListName(View list)
        {
            return IdName(list.Id) ?? list.GetType().Name;
        }

        private static string IdName(int id)
        {
            return typeof(Obnevio.Mobile.Droid.Resource.Id).GetFields().FirstOrDefault(f => f.GetValue(null) is int value && value == id)?.Name;
        }

        /// <summary>A dialog's name: the dialog fragment's kind that shows it, else its own.</summary>
        private static string DialogName(Dialog dialog)
        {
            var fragments = (Current().Activity as FragmentActivity)?.SupportFragmentManager.Fragments ?? new List<Fragment>();
            return (fragments.OfType<DialogFragment>().FirstOrDefault(f => f.Dialog == dialog)?.GetType() ?? dialog.GetType()).Name;
        }

        /// <summary>A view's shown texts as a user sees them: "text", a text field as name="text", a button as [text], a web view its page's text; lists aside.</summary>
        private static IEnumerable<string> Describe(View view)
        {
            if (view == null || view.Visibility != ViewStates.Visible || view is AdapterView || view is RecyclerView)
            {
                yield break;
            }
            if (view is EditText field)
            {
                yield return (IdName(field.Id) ?? (string.IsNullOrEmpty(field.Hint) ? "field" : field.Hint)) + "=\"" + field.Text + "\"";
            }
            else if (view is DatePicker date)
            {
                yield return (IdName(date.Id) ?? "DatePicker") + "=" + new DateTime(date.Year, date.Month + 1, date.DayOfMonth).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                yield break;
            }
            else if (view is TimePicker time)
            {
                yield return (IdName(time.Id) ?? "TimePicker") + "=" + time.Hour.ToString("00", CultureInfo.InvariantCulture) + ":" + time.Minute.ToString("00", CultureInfo.InvariantCulture);
                yield break;
            }
            else if (view is Android.Webkit.WebView web && !string.IsNullOrEmpty(web.PageText))
            {
                yield return "page \"" + web.PageText + "\"";
            }
            else if (view is TextView text && !string.IsNullOrWhiteSpace(text.Text))
            {
                yield return view is Button ? "[" + text.Text.Trim() + "]" : "\"" + text.Text.Trim() + "\"";
            }
            for (var i = 0; view is ViewGroup group && i < group.ChildCount; i++)
            {
                foreach (var inner in Describe(group.GetChildAt(i)))
                {
                    yield return inner;
                }
            }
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

        /// <summary>The shown map views under the view whose maps have loaded.</summary>
        private static IEnumerable<Android.Gms.Maps.MapView> Maps(View view)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
            {
                return Enumerable.Empty<Android.Gms.Maps.MapView>();
            }
            if (view is Android.Gms.Maps.MapView mapView)
            {
                return mapView.Map == null ? Enumerable.Empty<Android.Gms.Maps.MapView>() : new[] { mapView };
            }
            return Enumerable.Range(0, (view as ViewGroup)?.ChildCount ?? 0).SelectMany(i => Maps(((ViewGroup)view).GetChildAt(i)));
        }

        /// <summary>A map view's name: the layout id of it or of the nearest view around it that has one.</summary>
        private static string MapName(View view)
        {
            for (var named = view; named != null; named = named.Parent as View)
            {
                if (IdName(named.Id) is string name)
                {
                    return name;
                }
            }
            return view.GetType().Name;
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

        /// <summary>
        /// A shown view by the name a user gives it: its layout id's name, else the text it shows
        /// (one that takes clicks first: a dialog's button before its title of the same text),
        /// else the hint an empty text field shows, else its content description; looked for in the
        /// top dialog, then in the shown fragment, then in the screen around it (the activity and
        /// its menus). <c>name@row</c> names the view in a shown list's row (by its position or a
        /// text it shows), e.g. a row's overflow button.
        /// </summary>
        private static View FindView(string name)
        {
            var shown = Current();
            var at = name.LastIndexOf('@');
            if (at > 0 && at < name.Length - 1)
            {
                var rowName = name.Substring(at + 1);
                foreach (var list in ShownLists())
                {
                    var row = int.TryParse(rowName, out var position) ? list.GetChildAt(position)
                        : Enumerable.Range(0, list.ChildCount).Select(list.GetChildAt).FirstOrDefault(r => Texts(r).Contains(rowName));
                    if (row != null && FindIn(row, name.Substring(0, at)) is View inRow)
                    {
                        return inRow;
                    }
                }
            }
            var fragmentView = shown.Fragment?.View;
            foreach (var root in new[] { shown.Dialog?.Window.DecorView, fragmentView, fragmentView?.RootView ?? shown.Activity?.Window.DecorView })
            {
                if (root != null && FindIn(root, name) is View found)
                {
                    return found;
                }
            }
            return null;
        }

        private static int IdOf(string name)
        {
            var idField = typeof(Obnevio.Mobile.Droid.Resource.Id).GetField(name);
            return idField == null ? 0 : (int)idField.GetValue(null);
        }

        /// <summary>The view of that name under root (see FindView).</summary>
        private static View FindIn(View root, string name)
        {
            var id = IdOf(name);
            return (id != 0 ? FindInTree(root, v => v.Id == id, true) : null)
                ?? FindInTree(root, v => v is TextView text && text.Text?.Trim() == name && (v.Clickable || v.HasOnClickListeners), true)
                ?? FindInTree(root, v => v is TextView text && text.Text?.Trim() == name, true)
                ?? FindInTree(root, v => v is EditText field && string.IsNullOrEmpty(field.Text) && field.Hint == name, true)
                ?? FindInTree(root, v => v.ContentDescription == name, true)
                ?? FindInTree(root, v => v.Id <= 0 && IsKind(v, name), true);
        }

        /// <summary>Whether the view is of the kind of that name (its class or a class it derives from: an MvxDatePicker is a DatePicker).</summary>
        private static bool IsKind(View view, string name)
        {
            for (var type = view.GetType(); type != null && type != typeof(View); type = type.BaseType)
            {
                if (type.Name == name)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>The first view of the tree that matches (of its shown views only, if asked).</summary>
        private static View FindInTree(View view, Func<View, bool> match, bool shownOnly)
        {
            if (shownOnly && view.Visibility != ViewStates.Visible)
            {
                return null;
            }
            if (match(view))
            {
                return view;
            }
            for (var i = 0; view is ViewGroup group && i < group.ChildCount; i++)
            {
                if (FindInTree(group.GetChildAt(i), match, shownOnly) is View found)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Does the action and waits until the app has settled (see AwaitSettled) and the shown
        /// view models (the screen's and the top dialog's) have been quiet for that second; then
        /// tells what was done and each of their plain properties (text, flags, numbers, stages)
        /// that the action changed, with its value before and after.
        /// </summary>
        private static string Act(Action action, string done)
        {
            var shown = Current();
            var dialogFragment = (Current().Activity as FragmentActivity)?.SupportFragmentManager.Fragments.OfType<DialogFragment>().FirstOrDefault(f => f.Dialog != null && f.Dialog == shown.Dialog);
            var viewModels = new[] { shown.ViewModel, (dialogFragment as IMvxView)?.ViewModel }.OfType<INotifyPropertyChanged>().Distinct().ToList();
            var before = viewModels.Select(PlainProperties).ToList();
            var changes = 0;
            PropertyChangedEventHandler handler = (sender, e) => Interlocked.Increment(ref changes);
            viewModels.ForEach(viewModel => viewModel.PropertyChanged += handler);
            try
            {
                Android.OS.Looper.MainLooper.Dispatch(action);
                AwaitSettled(() => Volatile.Read(ref changes) + " " + Current());
            }
            finally
            {
                viewModels.ForEach(viewModel => viewModel.PropertyChanged -= handler);
            }
            var report = new StringBuilder(done);
            for (var i = 0; i < viewModels.Count; i++)
            {
                foreach (var after in PlainProperties(viewModels[i]))
                {
                    if (before[i].TryGetValue(after.Key, out var old) && old != after.Value)
                    {
                        report.AppendLine().Append("  ").Append(viewModels[i].GetType().Name).Append('.').Append(after.Key).Append(": ").Append(old).Append(" -> ").Append(after.Value);
                    }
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

        /// <summary>The top activity and the last visible fragment it holds, with the view model on screen, and the top dialog.</summary>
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
            shown.Dialog = Dialog.Showing.LastOrDefault();
            return shown;
        }
    }
}
