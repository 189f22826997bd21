/*
 * Checks the container state that app initialization leaves behind and the once-only password
 * migration of the security upgrade, resolving everything through the MvvmCross IoC provider.
 */
using MvvmCross;
using MvvmCross.ViewModels;
using Obnevio.Mobile.Core;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.ViewModel.Login;
using Xunit;

namespace ObnevioMobile.Tests.Core
{
  public class AppTests : CoreAppTest
  {
    [Fact]
    public void InitializeRegistersManagersAsLazySingletonsAndTheOnboardingStart()
    {
      var entries = Mvx.IoCProvider.Resolve<IEntryManager>();
      Assert.IsType<EntryManager>(entries);
      // Resolving twice gives one instance, and GetEntry creates an entry for an unknown id on its
      // first call and returns that same object afterwards, which is why ContainsEntry turns from
      // false to true.
      Assert.Same(entries, Mvx.IoCProvider.Resolve<IEntryManager>());
      Assert.False(entries.ContainsEntry(42, "repo-1"));
      Assert.Same(entries.GetEntry(42, "repo-1"), entries.GetEntry(42, "repo-1"));
      Assert.True(entries.ContainsEntry(42, "repo-1"));

      var settings = Mvx.IoCProvider.Resolve<IUserSettingsManager>();
      settings.LocalRepo.UniqueID = "device-1";
      Assert.Equal("device-1", Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UniqueID);

      var profiles = Mvx.IoCProvider.Resolve<ILoginProfileManager>();
      profiles.SaveLoginProfile(new LoginProfile { Server = "https://Docs.Example.com/WebAccessMobile/", Repository = "Sales", LoginTime = 5 });
      // The server address is stored lower-cased, so a profile saved with mixed case is found by
      // repository name in lower case.
      Assert.Equal("https://docs.example.com/webaccessmobile/", profiles.GetLastServer("Sales"));

      Assert.IsType<AppStart<OnBoardingViewModel>>(Mvx.IoCProvider.Resolve<IMvxAppStart>());
    }

    [Fact]
    public void SecurityUpgradeMigratesSavedPasswordsOnceAndOnlyWhenMigrationIsPossible()
    {
      var profiles = Mvx.IoCProvider.Resolve<ILoginProfileManager>();
      profiles.SaveLoginProfile(new LoginProfile { Server = "https://docs.example.com/mobile/", Repository = "Sales", Password = new byte[] { 7 }, LoginTime = 1 });
      var app = (BaseApp)Mvx.IoCProvider.Resolve<IMvxApplication>();
      var settings = Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo;

      // While migration is not possible the upgrade changes nothing: the flag stays false and the
      // password keeps its single byte 7.
      app.UpgradeSecurity();
      Assert.False(settings.SecurityUpgraded);
      Assert.Equal(new byte[] { 7 }, profiles.LastLoginProfile.Password);

      CanMigrate = true;
      app.UpgradeSecurity();
      // The upgrade runs twice but migrates once: the password is 7, 0 after both calls and the
      // flag is set.
      app.UpgradeSecurity();
      Assert.True(settings.SecurityUpgraded);
      Assert.Equal(new byte[] { 7, 0 }, profiles.LastLoginProfile.Password);
    }
  }
}
