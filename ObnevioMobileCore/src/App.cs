/*
 * Registers the app's services with the MvvmCross IoC container and sets up the first navigation
 * at launch. Initialize registers every creatable type whose name ends in "Manager", and "Service"
 * types from the service namespace except ArcGISProfileService, under their interfaces as lazy
 * singletons, then adds GuidUtil by hand. The BaseApp constructor runs before Initialize, so the
 * error reporter it registers is already there. At launch, AppStart flags the context as started,
 * resets the stored login data and clears the file store, passing any pending URL paths. It then
 * opens the onboarding screen without animation.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Metadata;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Offline;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Setting;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Upload;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Form;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Log;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Service;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using MvvmCross.IoC;
using System.Threading.Tasks;
using System.Linq;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Login;
using Obnevio.Mobile.Core.Operation;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Map;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.TaskManager;

namespace Obnevio.Mobile.Core
{
  public class App : BaseApp
  {
    public App() : base()
    {
    }

    public override void Initialize()
    {
      // Each type is registered under every interface it implements; with lazy registration it is
      // built on its first resolve, and later resolves get that same instance.
      CreatableTypes()
        .EndingWith("Manager")
        .AsInterfaces()
        .RegisterAsLazySingleton();

      // ArcGISProfileService is left out of this batch, so it gets no registration from this call
      // even though its name and namespace match.
      CreatableTypes()
        .EndingWith("Service")
        .InNamespace("Obnevio.Mobile.Core.Service")
        .Except(typeof(ArcGISProfileService))
        .AsInterfaces()
        .RegisterAsLazySingleton();

      // GuidUtil is registered by hand because neither name filter above matches it.
      Mvx.IoCProvider.RegisterSingleton<IGuidUtil>(() => 
      {
                return new GuidUtil();
      });

      // AppStart is used in place of the default start; its NavigateToFirstViewModel below decides
      // the first screen.
      RegisterCustomAppStart<AppStart<OnBoardingViewModel>>();
    }

    private void RegisterSingletons()
    {
      Mvx.IoCProvider.RegisterSingleton<IEntryManager>(() => { return new EntryManager(); });
      Mvx.IoCProvider.RegisterSingleton<IFormManager>(() => { return new FormManager(); });
      Mvx.IoCProvider.RegisterSingleton<IOfflineFormManager>(() => { return new OfflineFormManager(); });
      Mvx.IoCProvider.RegisterSingleton<IOnlineCachedFormManager>(() => { return new OnlineCachedFormManager(); });
      Mvx.IoCProvider.RegisterSingleton<IProcessingProfileManager>(() => { return new ProcessingProfileManager(); });
      Mvx.IoCProvider.RegisterSingleton<ILogManager>(() => { return new LogManager(); });
      Mvx.IoCProvider.RegisterSingleton<IImageProcessingService>(() => { return new ImageProcessingService(); });
      Mvx.IoCProvider.RegisterSingleton<IObjectStorageService>(() => { return new ObjectStorageService(); });
      Mvx.IoCProvider.RegisterSingleton<IFormBusinessProcessManager>(() => { return new FormBusinessProcessManager(); });
      Mvx.IoCProvider.RegisterSingleton<IEntryListingManager>(() => { return new EntryListingManager(); });
      Mvx.IoCProvider.RegisterSingleton<IOfflineManager>(() => { return new OfflineManager(); });
      Mvx.IoCProvider.RegisterSingleton<IFileCacheManager>(() => { return new FileCacheManager("_LFMobileCache", "_Caches", 500); });
      Mvx.IoCProvider.RegisterSingleton<IUploadQueueManager>(() => { return new UploadQueueManager(); });
      Mvx.IoCProvider.RegisterSingleton<IOfflineLookupManager>(() => { return new OfflineLookupManager(); });
      Mvx.IoCProvider.RegisterSingleton<IDocumentManager>(() => { return new DocumentManager(); });
      Mvx.IoCProvider.RegisterSingleton<ILibraryListManager>(() => { return new LibraryListManager(); });
      Mvx.IoCProvider.RegisterSingleton<IImageProcessingManager>(() => { return new ImageProcessingManager(); });
      Mvx.IoCProvider.RegisterSingleton<IMetadataManager>(() => { return new MetadataManager(); });
      Mvx.IoCProvider.RegisterSingleton<IFieldManager>(() => { return new FieldManager(); });
      Mvx.IoCProvider.RegisterSingleton<ITemplateManager>(() => { return new TemplateManager(); });
      Mvx.IoCProvider.RegisterSingleton<ILoginProfileManager>(() => { return new LoginProfileManager(); });
      Mvx.IoCProvider.RegisterSingleton<IExtensionService>(() => { return new ExtensionService(); });
      Mvx.IoCProvider.RegisterSingleton<ISegmentService>(() => { return new SegmentService(); });
      Mvx.IoCProvider.RegisterSingleton<IPrintManager>(() => { return new PrintManager(); });
      Mvx.IoCProvider.RegisterSingleton<INewDocumentManager>(() => { return new NewDocumentManager(); });
      Mvx.IoCProvider.RegisterSingleton<ILocationManager>(() => { return new LocationManager(); });
      Mvx.IoCProvider.RegisterSingleton<IContextManager>(() => { return new ContextManager(); });
      Mvx.IoCProvider.RegisterSingleton<INewBriefCaseManager>(() => { return new NewBriefCaseManager(); });
      Mvx.IoCProvider.RegisterSingleton<ISearchManager>(() => { return new SearchManager(); });
      Mvx.IoCProvider.RegisterSingleton<IFeatureSwitchService>(() => { return new FeatureSwitchService(); });
      Mvx.IoCProvider.RegisterSingleton<ITaskManager>(() => { return new TaskManager(); });
      Mvx.IoCProvider.RegisterSingleton<IUserSettingsManager>(() => { return new UserSettingsManager(); });
      Mvx.IoCProvider.RegisterSingleton<IOfflineFileManager>(() => { return new OfflineFileManager(); });
      Mvx.IoCProvider.RegisterSingleton<IWebViewCredentialManager>(() => { return new WebviewCredentialManager(); });
      Mvx.IoCProvider.RegisterSingleton<IRwsManager>(() => { return new RwsManager(); });
    }
  }

  /// <summary>
  /// Runs the launch steps before the first screen is shown; the type argument is used only as the
  /// generic constraint.
  /// </summary>
  public class AppStart<TViewModel> : MvxAppStart where TViewModel : IMvxViewModel
  {
    public AppStart(IMvxApplication app, IMvxNavigationService mvxNavigationService) : base(app, mvxNavigationService)
    {
    }

    /// <summary>
    /// The order matters: the started flag is set and login data is reset before the file store is
    /// cleared and the first view model is opened.
    /// </summary>
    protected override Task NavigateToFirstViewModel(object hint = null)
    {
      Model.BusinessLayer.Managers.ContextManager.IsAppStarted = true;

      //Reset login information once app is started or switch to another db
      Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.ResetLoginInformation();

      // UrlViewModel.UrlPath is shared static state; ToArray copies the paths before Clear empties
      // the list, so the paths reach the store clearing and are not handed over again on a later
      // start.
      if (UrlViewModel.UrlPath != null)
      {
        ClearFileStoreOperation.ClearFileStore(UrlViewModel.UrlPath.ToArray());
        UrlViewModel.UrlPath.Clear();
      }
      else
      {
        ClearFileStoreOperation.ClearFileStore(null);
      }

      // The target is OnBoardingViewModel, and the bundle carries "Animation" as false.ToString(),
      // which is "False", so the first screen opens without animation.
      return NavigationService.Navigate<OnBoardingViewModel>(new MvxBundle(new System.Collections.Generic.Dictionary<string, string> { { "Animation", false.ToString() } }));
    }
  }
}
