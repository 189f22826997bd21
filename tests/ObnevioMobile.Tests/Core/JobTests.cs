/*
 * Fixture switches from the CoreAppTest base, such as WifiConnected, and the repository GUID and
 * user SID set in the user settings decide which stored rows a manager sees and whether the upload
 * queue pauses.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MvvmCross;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Offline;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Upload;
using Obnevio.Mobile.Core.Model.DataAccessLayer;
using Xunit;

namespace ObnevioMobile.Tests.Core
{
  /// <summary>
  /// One short case per job that runs without a server, through the managers the app resolves;
  /// a second manager built afterwards reads what the first stored, as after a restart.
  /// </summary>
  public class JobTests : CoreAppTest
  {
    [Fact]
    public void SignInProfilesAreKeptPerServerAndRepositoryNewestFirst()
    {
      var profiles = Mvx.IoCProvider.Resolve<ILoginProfileManager>();
      profiles.SaveLoginProfile(new LoginProfile { Server = "https://Docs.Example.com/mobile/", Repository = "Sales", Username = "jo", Password = new byte[] { 1 }, RememberMe = true, LoginTime = 1 });
      profiles.SaveLoginProfile(new LoginProfile { Server = "https://other.example.com/mobile/", Repository = "HR", LoginTime = 2 });
      profiles.SaveLoginProfile(new LoginProfile { Server = "https://demo.example.com/mobile/", Repository = "Demo", IsDemo = true, LoginTime = 3 });
      profiles.SaveLoginProfile(new LoginProfile { Server = "https://docs.example.com/mobile/", Repository = "Sales", Username = "jo", Password = new byte[] { 2 }, RememberMe = true, LoginTime = 4 });
      // The first and fourth profiles differ only in the case of the server, so they merge into
      // one profile whose newest values win; clearing the last credential then empties its
      // password and RememberMe.
      profiles.ClearLastLoginProfileCredential();

      var reloaded = new LoginProfileManager();
      // Four saves leave three profiles because of that merge.
      Assert.Equal(3, reloaded.Repository.GetEntities().Count());
      // Saved servers come newest first and lower-cased, and the demo profile's server is left
      // out, so only the profiles at times 4 and 2 give servers.
      Assert.Equal(new[] { "https://docs.example.com/mobile/", "https://other.example.com/mobile/" }, reloaded.SavedServers);
      // The lookup matches the host regardless of case, ignores the path and matches the
      // repository regardless of case, so it finds the profile saved at time 4, which is also the
      // last normal one.
      var last = reloaded.GetLastLoginProfile("https://DOCS.example.com/other/path", "sales");
      Assert.Equal(4, last.LoginTime);
      Assert.Same(last, reloaded.LastNormalLoginProfile);
      Assert.Null(last.Password);
      Assert.False(last.RememberMe);
    }

    [Fact]
    public void ALinkFindsTheServerOfTheNewestProfileHoldingItsRepositoryOrFormsServer()
    {
      var profiles = Mvx.IoCProvider.Resolve<ILoginProfileManager>();
      // The combined string holds two repositories and one forms server, and the profile saved at
      // time 2 stores it as its repository.
      var both = profiles.GetRepoStringFrom(new List<string> { "Sales", "HR" }, new List<string> { "https://forms.example.com/Forms" });
      profiles.SaveLoginProfile(new LoginProfile { Server = "https://old.example.com/mobile/", Repository = "HR", LoginTime = 1 });
      profiles.SaveLoginProfile(new LoginProfile { Server = "https://docs.example.com/mobile/", Repository = both, LoginTime = 2 });
      profiles.SaveLoginProfile(new LoginProfile { Server = "https://hr.example.com/mobile/", Repository = "HR", LoginTime = 3 });
      // A single repository with no forms servers gives just its name.
      Assert.Equal("Sales", profiles.GetRepoStringFrom(new List<string> { "Sales" }, new List<string>()));

      var reloaded = new LoginProfileManager();
      Assert.Equal(new[] { "Sales", "HR" }, reloaded.GetEntriesFromRepoString(both).Repositories);
      // Two profiles hold HR; the one at time 3 is newer than the one at time 1, so its server
      // wins.
      Assert.Equal("https://hr.example.com/mobile/", reloaded.GetLastServer("HR"));
      Assert.Equal("https://docs.example.com/mobile/", reloaded.GetLastServer("Sales"));
      // A forms server with other case and path still finds the profile holding the combined
      // string.
      Assert.Equal("https://docs.example.com/mobile/", reloaded.GetLastServer(profiles.GetRepoStringFrom(null, new List<string> { "https://FORMS.example.com/other" })));
      Assert.Null(reloaded.GetLastServer("Finance"));
    }

    [Fact]
    public void SavedProcessingProfilesFollowTheBuiltInOnesAndThePreviousOneIsKeptApart()
    {
      var manager = Mvx.IoCProvider.Resolve<IProcessingProfileManager>();
      var receipts = new ProcessingProfile { Name = "Receipts", ColorConversion = ColorConversion.BlackAndWhite };
      manager.SaveProfile(receipts);
      manager.SaveProfile(manager.ForkProfile(manager.GetProfile(2)), true);
      var scans = new ProcessingProfile { Name = "Scans", CreateTime = receipts.CreateTime.AddMinutes(1) };
      // The second profile gets an id of its own before saving, so DeleteProfile can remove it by
      // that id.
      scans.Id = scans.CreateTime.GetHashCode();
      manager.SaveProfile(scans);
      manager.DeleteProfile(scans.Id);

      var reloaded = new ProcessingProfileManager();
      // The built-in profiles 0 to 5 come first, then the saved one; the deleted one and the
      // profile saved as previous are not selectable.
      Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, receipts.Id }, reloaded.SelectableProfiles.Select(p => p.Id));
      Assert.Equal(ColorConversion.BlackAndWhite, reloaded.GetProfile(receipts.Id).ColorConversion);
      Assert.True(reloaded.GetProfile(receipts.Id).CanDelete);
      // The previous profile was forked from built-in profile 2 and comes back with AutoCrop
      // FlatPage after the reload.
      Assert.Equal(AutoCrop.FlatPage, reloaded.PreviousProcessingProfile.AutoCrop);
      // A name already in use gets a counter appended, so Receipts is suggested as Receipts (1).
      Assert.Equal("Receipts (1)", reloaded.GetSuggestedProfileName("Receipts"));

      // A language past the two default ones reads as the first one, NONE.
      ProcessingProfile.ResetAvailableLanguages();
      var french = new ProcessingProfile { Name = "French", GenerateText = 30 };
      Assert.True(french.IsNone);
      Assert.Equal(new ProcessingProfile().ToString(), french.ToString());
    }

    [Fact]
    public void SettingsAreStoredByKeyAndTheStartClearsOnlyTheSignInState()
    {
      var settings = Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo;
      // These two asserts check the defaults before anything is written.
      Assert.True(settings.AutoSyncOfflineDocuments);
      Assert.Equal(13, settings.DefaultTasksDraftsSort);
      settings.UploadUsingWifiOnly = true;
      settings.AutoSyncOfflineDocuments = false;
      settings.DefaultTasksDraftsSort = 2;
      settings.LoggedInRepositoryInformation = "{\"RepoGUID\":\"g\"}";
      settings.UploadUsingWifiOnly = false;
      // Writing the same key three times keeps only the last value, so the reload sees true.
      settings.UploadUsingWifiOnly = true;

      // Only the sign-in state is cleared; the reload shows the other changed settings kept and
      // the repository information empty.
      settings.ResetLoginInformation();

      var reloaded = new UserSettingsManager().LocalRepo;
      Assert.True(reloaded.UploadUsingWifiOnly);
      Assert.False(reloaded.AutoSyncOfflineDocuments);
      Assert.Equal(2, reloaded.DefaultTasksDraftsSort);
      Assert.Equal("", reloaded.LoggedInRepositoryInformation);
    }

    [Fact]
    public void UploadsOfTheSignedInUserAreLoadedAndWaitForWifiWhenAsked()
    {
      var repository = new UploadRepository();
      // Upload 101 has all three files uploaded but only one processed, 102 is complete, and 103
      // belongs to another user.
      repository.SaveEntity(new Upload("repo-1", "S-1", 101) { TotalCount = 3, UploadedCount = 3, ProcessedCount = 1 });
      repository.SaveEntity(new Upload("repo-1", "S-1", 102) { TotalCount = 2, UploadedCount = 2, ProcessedCount = 2, CompletedCount = 2, Completed = true });
      repository.SaveEntity(new Upload("repo-1", "S-2", 103) { TotalCount = 1, UploadedCount = 1 });
      var uploads = Mvx.IoCProvider.Resolve<IUploadQueueManager>();
      // Nothing is loaded before a repository is signed in.
      Assert.Empty(uploads.Uploads);

      var user = Mvx.IoCProvider.Resolve<IUserSettingsManager>();
      user.RepoGUID = "repo-1";
      user.UserSID = "S-1";
      user.RepositoryLoggedIn = true;
      // Signing in as S-1 on repo-1 loads only that user's uploads, 101 and 102.
      Assert.Equal(new[] { 101, 102 }, uploads.Uploads.Keys.OrderBy(k => k));
      Assert.False(uploads.IsDocumentUploading(101));
      // Upload 101 is no longer uploading but still in progress because processing lags behind;
      // the completed 102 is not in progress.
      Assert.True(uploads.IsDocumentInProgress(101));
      Assert.False(uploads.IsDocumentInProgress(102));
      Assert.True(uploads.RemoveDocument(102));
      // Removing 102 deletes it from storage, leaving 101 and the other user's 103.
      Assert.Equal(new[] { 101, 103 }, repository.GetEntities().Select(u => u.DocumentId).OrderBy(k => k));

      uploads.DefaultUpdateIsPaused();
      Assert.False(uploads.IsPaused);
      user.LocalRepo.UploadUsingWifiOnly = true;
      WifiConnected = false;
      // With uploads limited to Wi-Fi and no Wi-Fi connected, the default update pauses the queue.
      uploads.DefaultUpdateIsPaused();
      Assert.True(uploads.IsPaused);
    }

    [Fact]
    public void OfflinePasscodeIsKeptAsAHashAndChecked()
    {
      Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.SetPasscode("1234");

      var reloaded = new UserSettingsManager().LocalRepo;
      Assert.True(reloaded.ValidatePasscode("1234"));
      Assert.False(reloaded.ValidatePasscode("4321"));
      // No stored setting contains the passcode in plain text, only its hash.
      Assert.DoesNotContain(new LocalRepository().GetEntities(), e => e.Value != null && e.Value.Contains("1234"));
    }

    [Fact]
    public void AnOfflineDocumentKeepsItsChecksumAfterARestart()
    {
      var stored = new OfflineEntryRepository();
      stored.SaveEntity(new OfflineEntry { Id = 7, EntryId = 7, RepositoryId = "repo-1", EntryInfo = "{}", OfflineFilePath = "offline/7.pdf", OfflineFileCheckSum = "5d41402a" });

      // Building the offline manager, as at start-up, must leave the stored checksum in place.
      new OfflineManager();
      Assert.Equal("5d41402a", new OfflineEntryRepository().GetEntity("repo-1", 7).OfflineFileCheckSum);
    }

    [Fact]
    public void RecentSearchesAreTrimmedRefreshedAndKeptPerRepositoryAndUser()
    {
      var user = Mvx.IoCProvider.Resolve<IUserSettingsManager>();
      user.RepoGUID = "repo-1";
      user.UserSID = "S-1";
      var searches = Mvx.IoCProvider.Resolve<ISearchManager>();
      // The database keeps search times to the millisecond, so the searches are a few apart.
      for (var i = 1; i <= 11; i++)
      {
        searches.UpdateSearchTerm("term " + i);
        Thread.Sleep(3);
      }
      // Eleven searches keep only the ten newest, term 11 down to term 2; the padded " term 2 " is
      // trimmed and moved to the front instead of being added twice, which pushes out term 1 ...
      // no, term 1 was already gone, so the list becomes term 2 then term 11 down to term 3.
      searches.UpdateSearchTerm(" term 2 ");
      // A blank search is ignored.
      searches.UpdateSearchTerm("   ");

      var expected = new[] { "term 2", "term 11", "term 10", "term 9", "term 8", "term 7", "term 6", "term 5", "term 4", "term 3" };
      Assert.Equal(expected, searches.RecentSearches);
      Assert.Equal(expected, new SearchManager().RecentSearches);
      // Recent searches are kept per user, so another SID on the same repository sees none.
      user.UserSID = "S-2";
      Assert.Empty(searches.RecentSearches);
    }
  }
}
