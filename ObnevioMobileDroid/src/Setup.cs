/*
 * Configures the MvvmCross framework for the Android app at startup. It records display density
 * and screen size so static helpers can convert between dp, sp and pixels and decide whether the
 * device counts as a phone or a tablet. It fills the IoC container with platform services,
 * registers custom binding targets and view assemblies, and sets up the presenter, the lifetime
 * monitor and NLog logging. MvvmCross calls the overrides in its own order: CreateApp sets the
 * encrypted-SQLite flags and native hooks, and InitializeLastChance later reads them to run
 * start-up tasks. The static display values live for the whole process, and every caller reads the
 * same ones.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.Lormevik.Pdf;
using ImageProcessing;
using Java.Lang;
using Obnevio.Mobile.Core;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Gallery;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.DataLayer;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.Util.User_Interface;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Document;
using Obnevio.Mobile.Droid.Bindings;
using Obnevio.Mobile.Droid.Bindings.Views;
using Obnevio.Mobile.Droid.Util;
using Obnevio.Mobile.Droid.Util.User_Interface;
using Obnevio.Mobile.Droid.View;
using Obnevio.Mobile.Droid.View.Dialog;
using Obnevio.Mobile.Droid.View.Document;
using MvvmCross;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Core;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Binding.Target;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Plugin.Email;
using MvvmCross.Plugin.File;
using MvvmCross.Plugin.Location;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using NLog;
using SQLite.Net.Platform.XamarinAndroid;
using SQLitePCL;
using SlidingMenuSharp;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Droid
{
    /// <summary>
    /// When the first activity is initialized, Setup's constructor is called (Setup inherits MvxAndroidSetup). This has MvvmCross initialize 
    /// various things, including Android bindings. 
    /// </summary>
    public class Setup : MvxAndroidSetup
    {

        /// <summary>
        /// Native library import to use the SQL cipher library
        /// </summary>
        /// <param name="passPhrase">The key that we are going to use to encrypt the data with</param>
        [DllImport("libsqlite3", EntryPoint = "sqlite3_activate_cerod")]
        public static extern void sqlite3_activate_cerod(string passPhrase);
        /// <summary>
        /// Native entry point in libsqlite3; CreateApp assigns it to BaseApp.EncryptSqliteDatabase
        /// when the device uses the bundled SQLite, so core code reaches it only through that
        /// delegate.
        /// </summary>
        [DllImport("libsqlite3", EntryPoint = "sqlite3_encrypt_db")]
        public static extern int sqlite3_encrypt_db(string database, string key, int keySize, OfflineLookupTableHeader.Cerod cerod_mode);
        /// <summary>
        /// Native entry point in libsqlite3, exposed to core code as
        /// BaseApp.ReEncryptSqliteDatabase on the same condition as the encrypt call above.
        /// </summary>
        [DllImport("libsqlite3", EntryPoint = "sqlite3_merge_db")]
        public static extern int sqlite3_merge_db(string database, string key, int keySize);
        #region local device configuration
        /// <summary>
        /// The display metrics bucket in PPI
        /// </summary>
        public static DisplayMetricsDensity DpiDensityBucket { get; set; }
        /// <summary>
        /// The ratio of how many physical pixels in a logical pixel
        /// </summary>
        public static float LogicalDpiRatio { get; set; }
        /// <summary>
        /// The ratio of how many physical pixels in a logical pixel, accounting for the user's text size
        /// </summary>
        public static float LogicalScaledDpiRatio { get; set; }
        /// <summary>
        /// The number of pixels in the width or height dimension that is designated shorter, whichever that might be
        /// </summary>
        public static int ShortEdgePixels { get; set; }
        /// <summary>
        /// The number of pixels in the width or height dimension that is designated longer, whichever that might be
        /// </summary>
        public static int LongEdgePixels { get; set; }
        /// <summary>
        /// Raw width and height in pixels as UpdateDisplayMetrics last saw them; unlike the edge
        /// values, these swap when the orientation changes.
        /// </summary>
        public static int DisplayWidthPixels { get; set; }
        public static int DisplayHeightPixels { get; set; }
        /// <summary>
        /// The number of dp's in the width or height dimension that is designated shorter, whichever that might be
        /// </summary>
        public static int ShortEdgeDp { get; set; }
        /// <summary>
        /// The number of dp's in the width or height dimension that is designated longer, whichever that might be
        /// </summary>
        public static int LongEdgeDp { get; set; }
        /// <summary>
        /// Width and height in dp, derived from the pixel values with ConvertPixelsToDp, so they
        /// round up and depend on LogicalDpiRatio already being set.
        /// </summary>
        public static int DisplayWidthDp { get; set; }
        public static int DisplayHeightDp { get; set; }
        /// <summary>
        /// True only when the shorter edge is wider than 640 dp, so the answer does not change with
        /// rotation; it stays false while ShortEdgeDp still holds its default of 0.
        /// </summary>
        public static bool CanSupportDoublePanePortrait {
            get {
                return ShortEdgeDp > 640;
            }
        }
        /// <summary>
        /// The diagonal inches of the device. This number is used to determine if the device should use the tablet design
        /// or the mobile phone design. Measured in inches.
        /// For more information, see: https://developer.apple.com/library/ios/documentation/UserExperience/Conceptual/MobileHIG/Displays.html#//apple_ref/doc/uid/TP40006556-CH37-SW1
        /// http://developer.android.com/guide/practices/screens_support.html
        /// </summary>
        public static double DiagonalInches { get; set; }
        #endregion
        #region local device conversion helpers
        /// <summary>
        /// Multiplies by the density ratio and rounds up so that a non-zero size never shrinks to
        /// fewer pixels; for example, 10 dp at a ratio of 2.625 gives 26.25, which becomes 27 px.
        /// </summary>
        public static Int32 ConvertDpToPixel(Int32 dp) {
            return (Int32)System.Math.Ceiling((double)(dp * LogicalDpiRatio));
        }
        /// <summary>
        /// Float overload that returns the exact product without rounding, for callers that keep
        /// sub-pixel precision.
        /// </summary>
        public static Single ConvertDpToPixel(Single dp) {
            return dp * LogicalDpiRatio;
        }
        /// <summary>
        /// Same as the dp version but uses the scaled ratio, which includes the user's font-size
        /// setting; for example, 14 sp at a scaled ratio of 3.0 gives 42 px.
        /// </summary>
        public static Int32 ConvertSpToPixel(Int32 sp) {
            return (Int32)System.Math.Ceiling((double)(sp * LogicalScaledDpiRatio));
        }
        public static Single ConvertSpToPixel(Single sp) {
            return sp * LogicalScaledDpiRatio;
        }
        /// <summary>
        /// Divides by the density ratio and rounds up; for example, 1080 px at a ratio of 2.625
        /// gives 411.43, which becomes 412 dp. LogicalDpiRatio must be set by InitializeOthers
        /// before this is called.
        /// </summary>
        public static Int32 ConvertPixelsToDp(Int32 px) {
            return (Int32)System.Math.Ceiling((double)(px / LogicalDpiRatio));
        }
        public static Single ConvertPixelsToDp(Single px) {
            return px / LogicalDpiRatio;
        }
        /// <summary>
        /// Casts to Single before dividing so the division happens in floating point before it is
        /// rounded up.
        /// </summary>
        public static Int32 ConvertPixelsToSp(Int32 px) {
            return (Int32)System.Math.Ceiling((double)((Single)px / LogicalScaledDpiRatio));
        }
        public static Single ConvertPixelsToSp(Single px) {
            return px / LogicalScaledDpiRatio;
        }
        /// <summary>
        /// Call with fresh metrics whenever the screen size may have changed. It stores the raw
        /// width and height, then takes the max and min to get edges that do not depend on
        /// orientation, and does the same in dp. A 1080x2220 screen at a ratio of 2.625 gives a
        /// long edge of 846 dp and a short edge of 412 dp.
        /// </summary>
        public static void UpdateDisplayMetrics(DisplayMetrics displayMetrics) {
            DisplayWidthPixels = displayMetrics.WidthPixels;
            DisplayHeightPixels = displayMetrics.HeightPixels;
            LongEdgePixels = System.Math.Max(DisplayHeightPixels, DisplayWidthPixels);
            ShortEdgePixels = System.Math.Min(DisplayHeightPixels, DisplayWidthPixels);
            DisplayWidthDp = ConvertPixelsToDp(DisplayWidthPixels);
            DisplayHeightDp = ConvertPixelsToDp(DisplayHeightPixels);
            LongEdgeDp = System.Math.Max(DisplayHeightDp, DisplayWidthDp);
            ShortEdgeDp = System.Math.Min(DisplayHeightDp, DisplayWidthDp);
        }
        #endregion

        /// <summary>
        /// A single monitor instance, created with the Setup object, that the lifetime and
        /// top-activity overrides register under several interfaces, so they all share its state.
        /// </summary>
        AndroidLifetimeMonitor lifetimeMonitor = new AndroidLifetimeMonitor();
        /// <summary>
        /// Runs when the first activity starts MvvmCross. It dereferences
        /// MainActivity.InstanceMainActivity on older Android versions, so that static must already
        /// be set by this point.
        /// </summary>
        public Setup() : base()
        {
            //  This is a bypass to Xamarin.Android framework built against API level < 26 that won't load libraries using the JVM's LoadLibrary() method
            // as we're trying to do with the RuntimeCore APIs 
            if (Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.O) { // Less than Android version Oreo
                // Loads the native runtimecore library through the JVM before any code that needs
                // it, on Android versions below Oreo only.
                JavaSystem.LoadLibrary("runtimecore");
            } 
            if (Android.OS.Build.VERSION.SdkInt < BuildVersionCodes.S) {
                // Applied only below API level S; on S and later the call is skipped.
                MainActivity.InstanceMainActivity.Window.SetHideOverlayWindows(true); // prevent overlay windows from attaching to the screen
            }
        }

        /// <summary>
        /// Initialize various things at startup prior to LoginView loading. This method should not include any actual initialization 
        /// of core components that are not platform dependant. Instead, those should be added to the App constructor instead.
        /// </summary>
        private void InitializeOthers() 
        {
            // The application context, not an activity, so the values read here belong to the app
            // as a whole.
            Context context = ApplicationContext;

            // Initialize Microsoft AppCenter
            Microsoft.AppCenter.AppCenter.Start("YOUR_APPCENTER_APP_SECRET",
                    typeof(Microsoft.AppCenter.Analytics.Analytics), typeof(Microsoft.AppCenter.Crashes.Crashes));

            Android.Webkit.CookieSyncManager.CreateInstance(context); // to add external cookie, it sync the cookie between web view and cookie manager
            // Fills the static density fields that every conversion helper divides or multiplies
            // by; until this runs they hold 0.
            DpiDensityBucket = context.Resources.DisplayMetrics.DensityDpi;
            // Density is the dp-to-pixel ratio, for example 2.625 for a 420 dpi screen.
            LogicalDpiRatio = context.Resources.DisplayMetrics.Density;
            // ScaledDensity is Density multiplied by the user's font scale, and the sp helpers use
            // it.
            LogicalScaledDpiRatio = context.Resources.DisplayMetrics.ScaledDensity;

            // see http://developer.android.com/guide/practices/screens_support.html
            float width = (float)context.Resources.DisplayMetrics.WidthPixels;
            // Screen height in inches, that is, pixels divided by the vertical physical dpi.
            float height = (float)context.Resources.DisplayMetrics.HeightPixels / context.Resources.DisplayMetrics.Ydpi;
            // Despite its name, this variable holds the screen width in inches, using the
            // horizontal dpi; the next line combines it with the height by Pythagoras.
            float diagonal = width / context.Resources.DisplayMetrics.Xdpi;
            // For example, 1200 px at 200 xdpi is 6 in wide and 1920 px at 200 ydpi is 9.6 in
            // tall, which gives a diagonal of about 11.3 in and so the tablet layout.
            DiagonalInches = System.Math.Sqrt((diagonal * diagonal) + (height * height));
            // set device type
            BaseApp.Device = (DiagonalInches >= 6.5) ? DeviceType.Tablet : DeviceType.Phone;
            InitializeCultureCalendar();
        }

        private void InitializeCultureCalendar() 
        {
            if (CultureInfo.CurrentCulture.Name.StartsWith("th")) {
                new ThaiBuddhistCalendar();
            }
            else if (CultureInfo.CurrentCulture.Name.StartsWith("ar")) {
                new UmAlQuraCalendar();
            }
        }

        /// <summary>
        /// Returns false only for three listed Samsung models, so those devices skip the bundled
        /// encrypted SQLite and its setup in CreateApp. All other devices, Samsung or not, return
        /// true.
        /// </summary>
        private bool ShouldUseOwnSqlite() 
        {
            string deviceModel = Android.OS.Build.Model;
            // we need to turn off the feature here for some Samsung tablets
            if (Android.OS.Build.Manufacturer.ToLower() == "samsung") {
                /* Samsung Galaxy Tab 7.0 (Wi-Fi version P7500 and 3G version P7510) - build v1.4+ */
                if (deviceModel == "GT-P7500" || deviceModel == "GT-P7510")
                    return false;
                /* Samsung GT-P7100 */
                if (deviceModel == "GT-P7100")
                    return false;
                return true;
            }

            return true;
        }

        /// <summary>
        /// MvvmCross calls this after CreateApp, so SupportCEROD is already decided. The order
        /// matters: SQLite batteries, then device metrics, then IoC registrations, then the base
        /// call, and finally the start-up tasks that resolve the services registered here.
        /// </summary>
        protected override void InitializeLastChance()
        {
            // Initialises the SQLitePCL native provider; this has to happen before any database
            // connection is opened further down.
            Batteries.Init();

            InitializeOthers();

            IUserSettingsManager userSettings = Mvx.IoCProvider.Resolve<IUserSettingsManager>();
            // Each launch starts with the repository marked as logged out, before any view model
            // reads the setting.
            userSettings.RepositoryLoggedIn = false;
            // singleton to create image cache manager, these are needed by both core and view ios have their own similar method
            Mvx.IoCProvider.RegisterSingleton<IImageCacheManager<Bitmap>>(ImageCacheManager<Android.Graphics.Bitmap>.Instance);
            Mvx.IoCProvider.RegisterSingleton<IImageCacheManager>(ImageCacheManager<Bitmap>.Instance);

            // RegisterSingleton returns the same object on every resolve, while RegisterType, used
            // below, creates a new instance each time the type is resolved.
            Mvx.IoCProvider.RegisterSingleton(typeof(IDialogViewPresenter), new AndroidDialogViewPresenter());
            Mvx.IoCProvider.RegisterSingleton<IStringUtil>(new StringUtil());
            Mvx.IoCProvider.RegisterSingleton<IDateTimeUtil>(new DateTimeUtil());

            // ComposeEmailTask is registered as a type under three interfaces, so each resolve,
            // even under the same interface, gets a fresh task.
            Mvx.IoCProvider.RegisterType<IMvxComposeEmailTask, ComposeEmailTask>();
            Mvx.IoCProvider.RegisterType<IMvxComposeEmailTaskEx, ComposeEmailTask>();
            Mvx.IoCProvider.RegisterType<IComposeEmailTaskEx, ComposeEmailTask>();
            Mvx.IoCProvider.RegisterType<IOpenEdocTask, OpenEdocTask>();
            
            Mvx.IoCProvider.RegisterSingleton<ISecureFileStore>(new SecureFileStore());
            Mvx.IoCProvider.RegisterType<IExternalFileStore, ExternalFileStore>();
            Mvx.IoCProvider.RegisterType<IOfflineFileStore, OfflineFileStore>();

            Mvx.IoCProvider.RegisterSingleton(typeof(IGalleryProxy), new GalleryProxy());
            Mvx.IoCProvider.RegisterSingleton<IDeviceUtil>(new DeviceUtil());
            Mvx.IoCProvider.RegisterSingleton<IAbsoluteFileStore>(new AbsoluteFileStore());
            Mvx.IoCProvider.RegisterSingleton(typeof(IMvxLocationWatcher), new AndroidLocationWatcher());
            Mvx.IoCProvider.RegisterSingleton<INetworkUtil>(new NetworkUtil());
            Mvx.IoCProvider.RegisterSingleton<IOrientationUtil>(new OrientationUtil());
            Mvx.IoCProvider.RegisterSingleton<IViewModelUtil>(new ViewModelUtil());
            Mvx.IoCProvider.RegisterSingleton<IStreamUtil>(new StreamUtil());
            Mvx.IoCProvider.RegisterSingleton<IImageProcessingUtil>(new ImageProcessingUtil());
            Mvx.IoCProvider.RegisterSingleton<IBlurValueCalculator>(new BlurValueCalculator());
            Mvx.IoCProvider.RegisterSingleton<IPdfUtil>(new PdfUtil());
            Mvx.IoCProvider.RegisterSingleton<IFormsUtil>(new FormsUtil());
            Mvx.IoCProvider.RegisterSingleton<IHttpService>(new RestClient());
            Mvx.IoCProvider.RegisterSingleton<IBitmapUtil>(new BitmapUtil());
            Mvx.IoCProvider.RegisterSingleton<IOcrUtil>(new OcrUtil());
            Mvx.IoCProvider.RegisterSingleton<IFileSystemUtil>(new FileSystemUtil());
            Mvx.IoCProvider.RegisterSingleton<IFilePickerUtil>(new FilePickerUtil());
            Mvx.IoCProvider.RegisterSingleton<IExportBriefCaseAction>(new ExportBriefCaseAction());
            Mvx.IoCProvider.RegisterSingleton<IAnalyticsUtil>(new AnalyticsUtil());
            Mvx.IoCProvider.RegisterSingleton<ISegmentUtil>(new SegmentUtil());
            Mvx.IoCProvider.RegisterSingleton<IAppDataUtil>(new AppDataUtil());
            Mvx.IoCProvider.RegisterSingleton<IBarcodeScanner>(new BarcodeScanner());
            Mvx.IoCProvider.RegisterSingleton<IDeviceExternalFileStore>(new DeviceExternalFileStore());
            Mvx.IoCProvider.RegisterSingleton<ILocationApiProviderFactory>(new LocationApiProviderFactory());
            Mvx.IoCProvider.RegisterSingleton<IMapProviderUtil>(new MapProviderUtil());
            Mvx.IoCProvider.RegisterSingleton<IEsriUtil>(new EsriUtil());
            Mvx.IoCProvider.RegisterSingleton<IAppConfigUtil>(new AppConfigUtil());
            Mvx.IoCProvider.RegisterSingleton<INLogUtil>(new NLogUtil());
            Mvx.IoCProvider.RegisterSingleton<IImageCacheUtil<Android.Graphics.Bitmap>>(new ImageCacheUtil<Android.Graphics.Bitmap>());
            Mvx.IoCProvider.RegisterType<ISliderListPicker, SliderListPicker>();
            // The utility is built once with the argument 5 and is shared by everyone who resolves
            // it.
            Mvx.IoCProvider.RegisterSingleton<IDocumentQuadsUtility>(new DocumentQuadsUtility(5));
            Mvx.IoCProvider.RegisterSingleton<ICultureInfoUtil>(new CultureInfoUtil());

            UserSettingsManager.Instance.RepositoryLoggedIn = false;

            // Called only after all the registrations above, so anything the base setup resolves
            // can find them.
            base.InitializeLastChance();
            
            // Maps the short layout tag TableRow to Android.Widget.TableRow, so MvvmCross view
            // inflation can resolve that element name.
            Mvx.IoCProvider.Resolve<MvvmCross.IoC.IMvxTypeCache<Android.Views.View>>().NameCache["TableRow"] = typeof(TableRow);

            #region System broadcast listeners
            // Register for system-defined broadcast intents
            // http://developer.android.com/training/connect-devices-wirelessly/nsd-wifi-direct.html#broadcast-intents
            Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>().ApplicationContext.RegisterReceiver(new WifiConnectionReceiver(), new IntentFilter(Android.Net.Wifi.WifiManager.NetworkStateChangedAction));
            // Register for general purpose boradcast intents
            // https://developer.android.com/guide/topics/admin/device-admin#app-restrictions
            Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>().ApplicationContext.RegisterReceiver(new RestrictionsChangedBroadcastReceiver(), 
                new IntentFilter(Intent.ActionApplicationRestrictionsChanged));
            #endregion
            #region Start up tasks
            // SupportCEROD is set in CreateApp only on devices that use the bundled SQLite. This
            // check runs synchronously, so tables are encrypted before the background work below
            // touches them.
            if (BaseApp.SupportCEROD) {
                Mvx.IoCProvider.Resolve<IOfflineLookupManager>().EnsureAllTablesAreEncrypted();
            }
            // Started without being awaited, so startup continues while the lookup tables update
            // and the app index initialises.
            Task.Run(() => {
                Mvx.IoCProvider.Resolve<IOfflineLookupManager>().UpdateAllRC4LookupTables();
                AppIndexUtil.Instance.Init();
            });
            (Mvx.IoCProvider.Resolve<IMvxApplication>() as BaseApp)?.UpgradeSecurity();
            #endregion

            // Is this Pixel book?
            BaseApp.isPixelBook = Android.OS.Build.Model == "Google Pixelbook";
            // Runs last so that the top activity tracked by the lifetime monitor is available to
            // the PDF library; only the outcome is logged, and startup does not depend on it.
            var success = ActivateLormevikLicense();
            Mvx.IoCProvider.Resolve<INLogUtil>().Debug(("ActivateLormevikLicense result: " + success), "");

        }

        /// <summary>
        /// Copies the license key, email and company from string resources into the library's
        /// Global fields, then calls Global.Init with the current top activity and returns its
        /// result. The activity comes from the lifetime monitor registered in
        /// InitializeAndroidCurrentTopActivity.
        /// </summary>
        private bool ActivateLormevikLicense() {
            Global.MKey = ApplicationContext.GetString(Resource.String.lormevik_key);
            Global.MEmail = ApplicationContext.GetString(Resource.String.lormevik_email);
            Global.MCompany = ApplicationContext.GetString(Resource.String.lormevik_company);

            return Global.Init(Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity);
        }

        /// <summary>
        /// Called when an intent is received for changes to WiFi network state
        /// http://developer.android.com/reference/android/net/wifi/WifiManager.html
        /// </summary>
        class WifiConnectionReceiver : BroadcastReceiver
        {
            /// <summary>
            /// Called when the BroadcastReceiver is receiving an Intent broadcast.
            /// </summary>
            /// <param name="context">The Context in which the receiver is running.</param>
            /// <param name="intent">The Intent being received.</param>
            public override void OnReceive(Context context, Intent intent)
            {
                // Does not inspect the intent; every broadcast that matches the filter triggers a
                // status re-check on the shared view model instance.
                BaseViewModel.Instance.WifiConnectionStatusChanged();
            }
        }

        class RestrictionsChangedBroadcastReceiver : BroadcastReceiver
        {
            public override void OnReceive(Context context, Intent intent)
            {
                // Checks the action again because OnReceive could in principle be reached with
                // another intent; only the restrictions-changed action triggers the reload.
                if (intent.Action == Intent.ActionApplicationRestrictionsChanged)
                {
                    Mvx.IoCProvider.Resolve<IAppConfigUtil>().OnAppConfigChanged();
                }
            }
        }

        /// <summary>
        /// Sets the capability flags on BaseApp before the App object exists, so its constructor
        /// and the core services can read them.
        /// </summary>
        protected override IMvxApplication CreateApp()
        {
            BaseApp.SupportBarcodeScan = true;
            // Picking a certificate needs API 14 (Ice Cream Sandwich) or later.
            BaseApp.SupportPickCertificate = Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.IceCreamSandwich;

            // Only on devices that use the bundled SQLite: it activates the encryption extension,
            // sets the native encrypt and merge functions as BaseApp delegates, and registers the
            // encrypted database and connection factory. Other devices register none of these.
            if (ShouldUseOwnSqlite()) {
                sqlite3_activate_cerod("YOUR_CEROD_ACTIVATION_KEY");
                BaseApp.SupportCEROD = true;
                BaseApp.EncryptSqliteDatabase = sqlite3_encrypt_db;
                BaseApp.ReEncryptSqliteDatabase = sqlite3_merge_db;
                // Registered through a factory, so the EntityDatabase is built on first resolve
                // rather than here, after the encryption extension is active.
                Mvx.IoCProvider.RegisterSingleton<IEntityDatabase>(() => { return new EntityDatabase(""); } );
                Mvx.IoCProvider.RegisterSingleton<ISecureSqliteConnectionFactory>(new SecureDroidSqliteConnectionFactory());
                BaseApp.SupportCEROD = true;
            }
            // Registered on every device, whether or not the bundled SQLite is in use.
            Mvx.IoCProvider.RegisterSingleton<ISecurityUtil>(new SecurityUtil());

            return new App();
        }
        /// <summary>
        /// Calls the base first so the standard MvvmCross targets exist, then adds custom targets.
        /// Each is keyed by view type and property name, so, for example, Location on ImageView and
        /// Location on TextView bind to different classes.
        /// </summary>
        protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            base.FillTargetFactories(registry);

            registry.RegisterFactory(new MvxCustomBindingFactory<Android.Views.View>("IsHighlighted", itemView => new ListViewItemHighlightBinding(itemView)));
            registry.RegisterFactory(new MvxCustomBindingFactory<Android.Views.View>("IsNavHighlighted", itemView => new NavItemHighlightBinding(itemView)));
            registry.RegisterFactory(new MvxCustomBindingFactory<Android.Views.View>("IsThumbnailHighlighted", itemView => new ThumbnailHighlightBinding(itemView)));
            registry.RegisterFactory(new MvxCustomBindingFactory<Android.Views.View>("Enabled", itemView => new ViewEnableBinding(itemView)));
            registry.RegisterFactory(new MvxCustomBindingFactory<Android.Views.View>("EnabledTextButton", button => new TextEnableBinding(button)));
            registry.RegisterFactory(new MvxCustomBindingFactory<Android.Views.View>("IsLibrarySelected", itemView => new LibraryPickerEntryHighlightBinding(itemView)));
            registry.RegisterFactory(new MvxCustomBindingFactory<Android.Views.View>("IndentLevel", itemView => new ViewIndentLevelBinding(itemView)));
            registry.RegisterFactory(new MvxCustomBindingFactory<Android.Views.View>("TopToolbarVisibility", view => new TopToolbarVisibilityBinding(view)));
            registry.RegisterFactory(new MvxCustomBindingFactory<Android.Views.View>("BottomToolbarVisibility", view => new BottomToolbarVisibilityBinding(view)));

            registry.RegisterFactory(new MvxCustomBindingFactory<Android.Views.View>("Invalid", view => new ViewInvalidBinding(view)));
            registry.RegisterFactory(new MvxCustomBindingFactory<Android.Views.View>("Priority", view => new PriorityBackgroundBinding(view)));
            registry.RegisterFactory(new MvxCustomBindingFactory<Android.Views.View>("IsReadOnly", view => new ViewIsReadOnlyBinding(view)));
            registry.RegisterFactory(new MvxCustomBindingFactory<Android.Views.View>("FieldConstraint", view => new EditTextFieldConstraintBinding(view)));
            registry.RegisterFactory(new MvxCustomBindingFactory<Android.Views.View>("CanAddChange", view => new ViewSelectorButtonBindings(view)));

            // Looks up CurrentScale by reflection on the view's runtime type, so a subclass's own
            // CurrentScale property is the one that gets bound.
            registry.RegisterFactory(new MvxCustomBindingFactory<BindableTileView>("CurrentScale", (view) => {
                PropertyInfo propertyInfo = view.GetType().GetProperty("CurrentScale");
                return new GenericPropertyBinding<BindableTileView>(view, propertyInfo);
            }));

            registry.RegisterFactory(new MvxCustomBindingFactory<ImageView>("AssetImageLocation", imageView => new ImageViewAssetLocationBinding(imageView)));
            registry.RegisterFactory(new MvxCustomBindingFactory<ImageView>("AssetImagePath", imageView => new MvxImageViewImageTargetBinding(imageView)));
            registry.RegisterFactory(new MvxCustomBindingFactory<ImageView>("ImageId", imageView => new ImageViewIdBinding(imageView)));
            registry.RegisterFactory(new MvxCustomBindingFactory<ImageView>("ByteArray", imageView => new ImageViewByteArrayBinding(imageView)));
            // Thumbnail and MiniThumbnail share one binding class and differ only in the thumbnail
            // size they request, MicroKind or MiniKind.
            registry.RegisterFactory(new MvxCustomBindingFactory<ImageView>("Thumbnail", imageView => new ImageViewThumbnailBinding(imageView, Android.Provider.ThumbnailKind.MicroKind)));
            registry.RegisterFactory(new MvxCustomBindingFactory<ImageView>("MiniThumbnail", imageView => new ImageViewThumbnailBinding(imageView, Android.Provider.ThumbnailKind.MiniKind)));
            registry.RegisterFactory(new MvxCustomBindingFactory<ImageView>("IsEntryPaused", imageView => new IsEntryPausedImageViewBinding(imageView)));
            registry.RegisterFactory(new MvxCustomBindingFactory<ImageView>("Location", imageView => new ImageViewLocationBinding(imageView)));
            registry.RegisterFactory(new MvxCustomBindingFactory<ImageView>("Expanded", imageView => new ExpandedImageBinding(imageView)));
            registry.RegisterFactory(new MvxCustomBindingFactory<ImageView>("Expanded2", imageView => new ExpandedBackwardArrowBinding(imageView)));
            registry.RegisterFactory(new MvxCustomBindingFactory<ImageView>("HistoryStatus", view => new ImageViewHistoryStatusBinding(view)));
            registry.RegisterFactory(new MvxCustomBindingFactory<ImageView>("AnnotationInfo", view => new ImageViewAnnotationInfoBinding(view)));

            registry.RegisterFactory(new MvxCustomBindingFactory<ImageButton>("IsChecked", imageButton => new IsCheckedImageButtonBinding(imageButton)));
            registry.RegisterFactory(new MvxCustomBindingFactory<ImageButton>("IsPaused", imageButton => new IsPausedImageButtonBinding(imageButton)));
            registry.RegisterFactory(new MvxCustomBindingFactory<ImageButton>("IsFavorite", itemView => new FavoritesImageButtonBinding(itemView)));
            registry.RegisterFactory(new MvxCustomBindingFactory<ImageButton>("IsOptionSelected", button => new CameraPreviewOptionButtonBinding(button)));

            registry.RegisterFactory(new MvxCustomBindingFactory<TextView>("Location", textView => new TextViewLocationBinding(textView)));
            registry.RegisterFactory(new MvxCustomBindingFactory<TextView>("Typeface", textView => new TextViewTypefaceBinding(textView)));

            registry.RegisterFactory(new MvxCustomBindingFactory<Android.Webkit.WebView>("WebContent", view => new WebViewContentBinding(view)));

            registry.RegisterFactory(new MvxCustomBindingFactory<AndroidX.ViewPager.Widget.ViewPager>("CurrentPageNum", viewPager => new ViewPagerCurrentPageNumBinding(viewPager)));

            registry.RegisterFactory(new MvxCustomBindingFactory<Button>("FormActionStyle", button => new ButtonFormActionStyleBinding(button)));
            registry.RegisterFactory(new MvxCustomBindingFactory<Android.Views.View>("ContentDescription", view => new ViewContentDescriptionBinding(view)));
        }

        /// <summary>
        /// Adds the SlidingMenu assembly to the base list so that layouts can inflate and bind its
        /// views by name.
        /// </summary>
        protected override IEnumerable<Assembly> AndroidViewAssemblies
        {
            get
            {
                var toReturn = base.AndroidViewAssemblies.ToList();
                toReturn.Add(typeof(SlidingMenu).Assembly);
                return toReturn;
            }
        }

        protected override void InitializeLifetimeMonitor()
        {
            // The same monitor serves both as the activity lifetime listener and as the app-wide
            // lifetime source, so events it records are seen through both interfaces.
            Mvx.IoCProvider.RegisterSingleton<IMvxAndroidActivityLifetimeListener>(lifetimeMonitor);
            Mvx.IoCProvider.RegisterSingleton<IMvxLifetime>(lifetimeMonitor);
        }

        protected override void InitializeAndroidCurrentTopActivity() {
            // Registers the same monitor as the current top activity provider;
            // ActivateLormevikLicense reads the activity from here.
            Mvx.IoCProvider.RegisterSingleton<IMvxAndroidCurrentTopActivity>(lifetimeMonitor);
        }

        protected override IMvxAndroidViewPresenter CreateViewPresenter() {
            // The presenter gets the extended assembly list, including SlidingMenu, to find view
            // types.
            return new ViewPresenter(AndroidViewAssemblies);
        }

        /// <summary>
        /// Tells MvvmCross to route its own logging through NLog, the same logger used by the NLog
        /// utility registered above.
        /// </summary>
        public override MvxLogProviderType GetDefaultLogProviderType() => MvxLogProviderType.NLog;
    }
}
