/*
 * Android side of the core device service. It answers capability, identity and connectivity
 * queries from Build, PackageManager and system services, and it manages push-notification
 * subscriptions. It also opens the clipboard, maps and permission requests against the current top
 * activity. Each notification start or stop method starts its own background thread that locks on
 * this instance, so subscribe and unsubscribe calls run one at a time, in whatever order their
 * threads reach the lock. The start methods return early while _timer is set, and both stop
 * methods dispose and clear it.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Hardware.Fingerprints;
using Android.Net;
using Android.OS;
using Android.Provider;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AndroidX.Core.Hardware.Fingerprint;
using Firebase.Iid;
using Java.Security;
using Obnevio.Mobile.Core;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Droid.View.Base;
using MvvmCross;
using MvvmCross.Platforms.Android;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AppPackageInfo = Android.Content.PM.PackageInfo;

namespace Obnevio.Mobile.Droid.Util
{
    public class DeviceUtil : IDeviceUtil
    {
        /// <summary>
        /// Shared by the form and repo notification methods: either start method is skipped while
        /// it is non-null, and either stop method clears it.
        /// </summary>
        private Timer _timer;

        public bool HasCamera => Application.Context.PackageManager.HasSystemFeature(PackageManager.FeatureCameraAny);

        public bool HasCameraFlash => Application.Context.PackageManager.HasSystemFeature(PackageManager.FeatureCameraFlash);
        /// <summary>
        /// Scanning and printing are reported as unavailable on this platform.
        /// </summary>
        public bool CanScan => false;

        public bool CanPrint => false;

        public string DeviceName
        {
            get
            {
                string manufacturer = Build.Manufacturer;
                string model = Build.Model;
                // The comparison is case-sensitive. For example, manufacturer "Google" with model
                // "Google Pixel 7" gives "Google Pixel 7" without doubling the name, while
                // "samsung" with "SM-G991B" gives "Samsung SM-G991B".
                if (model.StartsWith(manufacturer))
                {
                    return Capitalize(model);
                }
                else
                {
                    return Capitalize(manufacturer) + " " + model;
                }
            }
        }

        public string VersionString
        {
            get
            {
                var context = Application.Context;
                AppPackageInfo info = context.PackageManager.GetPackageInfo(context.PackageName, 0);
                // Joins the name and code with a dot: name "2.3" with code 41 reads "2.3.41".
                return $"{info.VersionName}.{info.VersionCode}";
            }
        }

        public string OsName
        {
            get
            {
                return "Android";
            }
        }

        public string OsVersion
        {
            get
            {
                return Build.VERSION.Release;
            }
        }

        public string OnlineHelpLink => "https://docs.example/documentation/11/mobile/en-us/android/Default.htm";

        public string DeviceID
        {
            get
            {
                // Each source falls back to an empty string if reading it throws, so an id is
                // still produced when one or both are unavailable.
                string serial = "";
                try
                {
                    serial = Build.Serial;
                }
                catch (Exception)
                {
                }
                string androidId = "";
                try
                {
                    androidId = Settings.Secure.GetString(Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>().ApplicationContext.ContentResolver, Settings.Secure.AndroidId);
                }
                catch (Exception)
                {
                }
                // The serial and the Android id are joined and hashed with ProduceHashCode. X8
                // prints the 32-bit result as eight uppercase hex digits, and a negative hash
                // prints its two's complement bits.
                return string.Format("{0:X8}", ProduceHashCode(serial + androidId));
            }
            // Assigned values are discarded, because the getter always recomputes the id.
            set
            {

            }
        }

        /// <summary>
        /// Upper-cases only the first character and keeps the rest as is: "samsung" becomes
        /// "Samsung". Null or empty input gives an empty string.
        /// </summary>
        private static string Capitalize(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return string.Empty;
            }
            var nameChars = s.ToCharArray();
            var first = nameChars[0];
            return char.IsUpper(first) ? s : char.ToUpper(first) + s.Substring(1);
        }

        public List<string> FoldersNeedToClear
        {
            get
            {
                Java.IO.File picturesfile = new Java.IO.File(
                    Android.OS.Environment.GetExternalStoragePublicDirectory(
                        Android.OS.Environment.DirectoryPictures),
                    "ObnevioForms");

                Java.IO.File moviesfile = new Java.IO.File(
                    Android.OS.Environment.GetExternalStoragePublicDirectory(
                        Android.OS.Environment.DirectoryMovies),
                    "ObnevioForms");

                Java.IO.File musicfile = new Java.IO.File(
                    Android.OS.Environment.GetExternalStoragePublicDirectory(
                        Android.OS.Environment.DirectoryMusic),
                    "ObnevioForms");

                // Paths to an ObnevioForms subfolder of the public Pictures, Movies and Music
                // directories. Building a Java.IO.File neither creates nor checks the folder, so
                // the paths are returned whether or not they exist.
                return new List<string>() { picturesfile.AbsolutePath, moviesfile.AbsolutePath, musicfile.AbsolutePath };
            }
        }

        public void SetCookie(string url, string name, string value)
        {
            var cookieManager = Android.Webkit.CookieManager.Instance;
            // Accepting cookies is switched on for the app-wide WebView cookie manager each time,
            // before the cookie is stored.
            cookieManager.SetAcceptCookie(true);
            // Name and value are trimmed and joined as name=value, so " sid " and " 42 " are
            // stored as "sid=42".
            cookieManager.SetCookie(url, name.Trim() + "=" + value.Trim());
        }

        public static float PxFromDp(float desiredDp)
        {
            // Uses the system display density and does not round: 16 dp at density 2.75 gives 44
            // px.
            return desiredDp * Android.Content.Res.Resources.System.DisplayMetrics.Density;
        }

        public bool IsWifiConnected
        {
            get
            {
                var wifiMgr = (ConnectivityManager)Application.Context.GetSystemService(Context.ConnectivityService);
                NetworkInfo activeConnection = wifiMgr.ActiveNetworkInfo;
                // With no active network the answer is false. Otherwise the active network must be
                // of Wi-Fi type and connected.
                return (activeConnection == null) ? false : (activeConnection.Type == ConnectivityType.Wifi && activeConnection.IsConnected);
            }
        }
        public bool IsNetworkConnected
        {
            get
            {
                var connectivityManager = (ConnectivityManager)Application.Context.GetSystemService(Context.ConnectivityService);
                // Any connected network type counts here, unlike IsWifiConnected. A missing
                // service or a missing active network gives false.
                return connectivityManager != null && connectivityManager.ActiveNetworkInfo != null && connectivityManager.ActiveNetworkInfo.IsConnected;
            }
        }
        public void StartFormNotificationService()
        {
            if (_timer != null)
            {
                return;
            }
            // The token lookup and subscription run on a new thread so the caller returns at once.
            // Any exception inside is logged and swallowed.
            new System.Threading.Thread(new ThreadStart(() =>
            {
                try
                {
                    lock (this)
                    {
                        string token = FirebaseInstanceId.Instance.Token;
                        Android.Util.Log.Info("Notification", "GCM Registration Token obtained");

                        var formManager = Mvx.IoCProvider.Resolve<IFormManager>();
                        // The token is sent with the DroidFl client type. An error reported by the
                        // subscription goes to StopFormNotificationService.
                        formManager.SubscribeNotification(token, (err) =>
                        {
                            StopFormNotificationService();
                        }, ClientType.DroidFl);
                    }
                }
                catch (Exception)
                {
                    Android.Util.Log.Debug("Notification", "Failed to get a registration token");
                }
            })).Start();
        }

        public void StopFormNotificationService()
        {
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
            // Unsubscribing runs on its own thread under the same lock as the start path, so it
            // cannot overlap a subscription in progress.
            new System.Threading.Thread(new ThreadStart(() =>
            {
                try
                {
                    lock (this)
                    {
                        var formManager = Mvx.IoCProvider.Resolve<IFormManager>();
                        formManager.UnsubscribeNotification();
                    }
                }
                catch (Exception)
                {
                    Android.Util.Log.Debug("Notification", "Failed to get a registration token");
                }
            })).Start();

            // Notifications are cancelled at once on the calling thread, without waiting for the
            // unsubscribe thread.
            NotificationManager notificationManager = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
            notificationManager.CancelAll();
        }


        /// <summary>
        /// Same flow as StartFormNotificationService, but it subscribes through
        /// IUserSettingsManager and passes no client type.
        /// </summary>
        public void StartRepoNotificationService()
        {
            if (_timer != null)
            {
                return;
            }
            new System.Threading.Thread(new ThreadStart(() =>
            {

                try
                {
                    lock (this)
                    {
                        string token = FirebaseInstanceId.Instance.Token;
                        Android.Util.Log.Info("Notification", "GCM Registration Token obtained");

                        var userSettingsManager = Mvx.IoCProvider.Resolve<IUserSettingsManager>();
                        // A subscription error triggers a full stop of the repo notifications,
                        // which unsubscribes and cancels every notification this app has posted.
                        userSettingsManager.SubscribeRepoNotification(token, (err) =>
                        {
                            StopRepoNotificationService();
                        }
                        );
                    }
                }
                catch (Exception)
                {
                    Android.Util.Log.Debug("Notification", "Failed to get a registration token");
                }
            })).Start();
        }

        /// <summary>
        /// Mirrors StopFormNotificationService. Because both call CancelAll, stopping either
        /// service also clears notifications posted for the other.
        /// </summary>
        public void StopRepoNotificationService()
        {
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
            new System.Threading.Thread(new ThreadStart(() =>
            {
                try
                {
                    lock (this)
                    {
                        var userSettingsManager = Mvx.IoCProvider.Resolve<IUserSettingsManager>();
                        userSettingsManager.UnsubscribeRepoNotification();
                    }
                }
                catch (Exception)
                {
                    Android.Util.Log.Debug("Notification", "Failed to get a registration token");
                }
            })).Start();

            NotificationManager notificationManager = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
            notificationManager.CancelAll();
        }

        public int ProduceHashCode(string str)
        {
            // FNV-1a over the characters: stored ids must be the same in every run of the app, which
            // string.GetHashCode does not promise on .NET.
            unchecked
            {
                // The offset basis 2166136261 does not fit an int, so the unchecked cast stores it
                // as -2128831035.
                int hash = (int)2166136261;
                foreach (char c in str)
                {
                    // Each char is a UTF-16 code unit, not a byte, so characters outside ASCII
                    // hash differently from a byte-wise FNV-1a. Overflow wraps because of
                    // unchecked.
                    hash = (hash ^ c) * 16777619;
                }
                return hash;
            }
        }

        public void CopyToClipboard(string text)
        {

#pragma warning disable CS0612 // Type or member is obsolete
            var clipboard = Application.Context.GetSystemService(Context.ClipboardService);
#pragma warning restore CS0612 // Type or member is obsolete

            // Android.Content.ClipboardManager derives from the older text-only
            // Android.Text.ClipboardManager, so it is tested first to take the ClipData path. A
            // service of any other type leaves the clipboard unchanged.
            if (clipboard is ClipboardManager)
            {
                (clipboard as ClipboardManager).PrimaryClip = ClipData.NewPlainText("text", text);
            }
#pragma warning disable CS0618 // Type or member is obsolete
            else if (clipboard is global::Android.Text.ClipboardManager)
            {
                (clipboard as global::Android.Text.ClipboardManager).Text = text;
            }
#pragma warning restore CS0618 // Type or member is obsolete
        }

        public void OpenMap(double latitude, double longitude)
        {
            // Coordinates are formatted invariantly, so the geo URI keeps its decimal points
            // whatever the culture.
            var location = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1}", latitude, longitude);
            // The same pair is used as both the location and the query: 47.6 and -122.3 give
            // geo:47.6,-122.3?q=47.6,-122.3.
            Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(string.Format("geo:{0}?q={0}", location)));
            // With no app able to handle a geo URI, StartActivity throws and the tap does nothing.
            try
            {
                Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity.StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {
            }
        }

        public void OpenMap(string searchString)
        {
            var location = Android.Net.Uri.Encode(searchString);
            // The free text is URI-encoded and sent as the query with 0,0 coordinates, so "Main
            // St" becomes geo:0,0?q=Main%20St. A missing map app is ignored below, as in the
            // coordinate overload.
            Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(string.Format("geo:0,0?q={0}", location)));
            try
            {
                Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity.StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {
            }
        }

        /// <summary>
        /// No-op on this platform; the uri is ignored.
        /// </summary>
        public void LaunchOffice(string uri)
        {
        }

        public bool HasFaceID
        {
            get
            {
                // Because this is always false, BiometricString never takes the FACEID_ branch
                // here.
                return false; // Not Available on Android
            }
        }

        public bool HasTouchID
        {
            get
            {
                FingerprintManagerCompat fingerprintManager = FingerprintManagerCompat.From(Application.Context);
                // Checks only that fingerprint hardware is present, not that a fingerprint is
                // enrolled.
                return fingerprintManager != null && fingerprintManager.IsHardwareDetected;
            }
        }

        public string BiometricString(string input)
        {
            // With fingerprint hardware, input "LOGIN" looks up UI_FINGERPRINT_LOGIN. Without it,
            // the key is UI_FACEID_TOUCHID_LOGIN.
            string iconPrefix = this.HasFaceID ? "FACEID" + "_" : this.HasTouchID ? "FINGERPRINT" + "_" : "FACEID_TOUCHID" + "_";
            return BaseApp.GetString("UI_" + iconPrefix + input, "");
        }

        public Task<bool> EnsurePermission(CorePermission perm)
        {
            string permissionString = "";

            switch (perm)
            {
                case CorePermission.WriteStorage:
                    permissionString = Android.Manifest.Permission.WriteExternalStorage;
                    break;
                case CorePermission.UseFingerprint:
                    permissionString = Android.Manifest.Permission.UseFingerprint;
                    break;
                case CorePermission.Camera:
                    permissionString = Android.Manifest.Permission.Camera;
                    break;
                case CorePermission.ReadMediaImages:
                    // From Android 13 (Tiramisu) image access needs READ_MEDIA_IMAGES. Older
                    // versions ask for READ_EXTERNAL_STORAGE instead.
                    permissionString = Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu ? Android.Manifest.Permission.ReadMediaImages : Android.Manifest.Permission.ReadExternalStorage;
                    break;
            }

            if (!string.IsNullOrWhiteSpace(permissionString))
            {
                // The request is delegated only when the top activity is a BaseView. Otherwise,
                // and for any permission not listed above, the code falls through to a result of
                // true without asking.
                var view = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity as BaseView;
                if (view != null)
                {
                    return view.EnsurePermission(permissionString);
                }
            }

            // Returns an already-completed true task, so callers cannot tell "granted" from "not
            // asked".
            var tcs = new TaskCompletionSource<bool>();
            tcs.SetResult(true);
            return tcs.Task;
        }

        public void EnsureFileChooserPermissions(int requestCode)
        {
            var permission1 = Android.Manifest.Permission.Camera;
            var permission2 = Android.Manifest.Permission.WriteExternalStorage;
            List<string> permissions = new List<string>();
            Android.App.Activity currentActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
            // Only permissions not yet granted are collected, so the user is asked for just the
            // missing ones in a single request.
            if (ContextCompat.CheckSelfPermission(currentActivity, permission1) != (int)Android.Content.PM.Permission.Granted)
            {
                permissions.Add(permission1);
            }
            if (ContextCompat.CheckSelfPermission(currentActivity, permission2) != (int)Android.Content.PM.Permission.Granted)
            {
                permissions.Add(permission2);
            }
            if (permissions.Count > 0)
            {
                // Nothing is requested when both are granted. The outcome arrives later in the
                // activity's permission callback under requestCode; this method does not wait for
                // it.
                ActivityCompat.RequestPermissions(currentActivity, permissions.ToArray(), requestCode);
            }
        }
    }
}
