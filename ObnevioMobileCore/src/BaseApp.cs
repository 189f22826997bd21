/*
 * Holds app-wide static state: platform and device kind, feature flags, offline mode, culture, the
 * string resource manager and the SQLite encryption callbacks. It is also the base MvvmCross
 * application, whose constructor registers the error reporter before the derived Initialize runs.
 * GetString looks up a localized string, trying a platform-specific key before the plain one and
 * falling back to a default. UpgradeSecurity runs a password and cache security migration at most
 * once, guarded by a stored flag.
 */
using Obnevio.Mobile.Core;
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Metadata;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Offline;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Setting;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Upload;
using Obnevio.Mobile.Core.Service;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using MvvmCross.ViewModels;
using System;
using System.Reflection;
using System.Resources;
using System.Text;

namespace Obnevio.Mobile.Core
{
  // The code names some platforms and device kinds in more than one way: Windows is UWP, Droid,
  // Phone, Device and IosOrAndroid are the Android app here, and Pad is a tablet.
  public enum PlatformType { Android, iOS, UWP, Mobile, WinPhone8, Windows = UWP, Droid = Android, Phone = Android, Device = Android, IosOrAndroid = Android };
  public enum DeviceType { Phone, Tablet, LargeTablet, Desktop, Pad = Tablet };

  /// <summary>
  /// Class for initialising the app
  /// </summary>
  public abstract class BaseApp : MvxApplication
  {
    /// <summary>
    /// These statics start as Phone and Android and keep those values until something assigns new
    /// ones.
    /// </summary>
    public static DeviceType Device = DeviceType.Phone;
    public static PlatformType Platform = PlatformType.Android;
    public static bool isPixelBook = false;

    /// <summary>
    /// Indicates that this is an Extension
    /// </summary>
    public static bool IsExtension = false;

    public static bool SupportCEROD = false;
    public static bool SupportBarcodeScan = false;
    public static bool SupportPickCertificate = true;
    #region Web links

    public static string ObnevioWebsite = "https://www.vendor.example/";
    public static string ObnevioForumWebsite = "https://answers.vendor.example/questions/topic/5/Mobile";
    public static string ObnevioSupportSiteWebsite = "https://support.vendor.example/index.aspx?product=M";
    public static string ObnevioTermsOfUse = "https://www.vendor.example/legal/terms-of-use/";
    public static string ObnevioPrivacyPolicy = "https://www.vendor.example/legal/privacy/";

    #endregion Web links

    /// <summary>
    /// Reads the "Strings" resources embedded in this assembly; GetString does its lookups through
    /// this manager.
    /// </summary>
    public static ResourceManager ResourceManager = new ResourceManager(
      "Obnevio.Mobile.Core.Resources.Strings",
      typeof(BaseApp).GetTypeInfo().Assembly);

    #region Offline Settings

    public static bool OfflineMode = false;

    #endregion Offline Settings

    #region Sqlite

    /// <summary>
    /// Key -> entry id
    /// Value one -> password
    /// Value two -> upload id
    /// </summary>
    public static Func<string, string, int, OfflineLookupTableHeader.Cerod, int> EncryptSqliteDatabase { get; set; }
    /// <summary>
    /// Key -> current password
    /// Value one -> new password
    /// Value two -> upload id
    /// </summary>
    public static Func<string, string, int, int> ReEncryptSqliteDatabase { get; set; }

    #endregion

    /// <summary>
    /// Null until set; EnsureCurrentCulture does nothing while it is null.
    /// </summary>
    public static System.Globalization.CultureInfo CurrentCulture;

    #region Logic

    /// <summary>
    /// Sets the default culture and UI culture for threads that have not set their own, so later
    /// threads format and localize with the chosen culture.
    /// </summary>
    public static void EnsureCurrentCulture()
    {
      if(CurrentCulture != null)
      {
        var culture = CurrentCulture;
        System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = culture;
        System.Globalization.CultureInfo.DefaultThreadCurrentCulture = culture;
      }
    }

    /// <summary>
    /// With Platform Android the suffix is "_ANDROID": "UI_OK" tries "UI_OK_ANDROID", then "UI_OK",
    /// then def, and "UI_OK_ANDROID" tries itself, then "UI_OK". Missing or whitespace-only values
    /// count as absent. Any exception, such as from a null res, returns def.
    /// </summary>
    public static string GetString(string res, string def = "")
    {
      try
      {
        string platformSuffix = "_" + Platform.ToString().ToUpper();
        var resWithSuffix = res.EndsWith(platformSuffix) ? res : res + platformSuffix;
        var resWithoutSuffix = res.EndsWith(platformSuffix) ? res.Remove(res.Length - platformSuffix.Length) : res;

        // Check to see if platform resource exists, before checking for generic resource
        var val = ResourceManager.GetString(resWithSuffix);
        if (string.IsNullOrWhiteSpace(val))
        {
          val = ResourceManager.GetString(resWithoutSuffix);
        }

        if (string.IsNullOrWhiteSpace(val))
        {
          val = def;
        }
        return val;

      } catch (Exception)
      {
        // Failed when trying to get resource, return default
        return def;
      }
    }

    #endregion Logic

    #region Construction

    /// <summary>
    /// Runs before the derived Initialize, so the IErrorReporter registration is in place before
    /// any manager or service is resolved.
    /// </summary>
    protected BaseApp()
    {
      InitialisePlugins();
      InitialiseText();
      InitaliseErrorSystem();
      InitialiseManagers();
    }

    #region Init

    private void InitialisePlugins()
    {
    }

    /// <summary>
    /// One ErrorApplicationObject instance is registered, so every resolve of IErrorReporter
    /// returns that same object.
    /// </summary>
    private void InitaliseErrorSystem()
    {
      var errorReporter = new ErrorApplicationObject();
      Mvx.IoCProvider.RegisterSingleton<IErrorReporter>(errorReporter);
    }

    private void InitialiseText()
    {
    }

    private void InitialiseManagers()
    {
    }

    /// <summary>
    /// Runs only if the stored flag is false and ISecurityUtil allows migration. The flag is set
    /// after all three upgrades finish, so if one throws, or CanMigrate is false, the flag stays
    /// false and a later call tries again.
    /// </summary>
    public void UpgradeSecurity()
    {
      if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.SecurityUpgraded)
      {
        if (Mvx.IoCProvider.Resolve<ISecurityUtil>().CanMigrate)
        {
          Mvx.IoCProvider.Resolve<IOfflineLookupManager>().UpgradePasswordSecurity();
          Mvx.IoCProvider.Resolve<ILoginProfileManager>().UpgradePasswordSecurity();
          Mvx.IoCProvider.Resolve<IFileCacheManager>().UpgradeSecurity();
          Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.SecurityUpgraded = true;
        }
      }
    }

    #endregion Init

    #endregion Construction
  }
}
