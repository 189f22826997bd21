using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Rest;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Login;
using ObnevioMobile.Tests.Core;
using RepositoryServer;
using Xunit;

namespace ObnevioMobile.Tests.Server
{
  /// <summary>
  /// Tests against the server stand-in: signing in on premises, signing in again with the
  /// remembered profile, signing out, an expired session, changing an expired password and
  /// switching repository, through the sign-in screen, the listing's menu commands and the app's
  /// dialogs.
  /// </summary>
  public class SignInTests : ServerAppTest
  {
    [Fact]
    public void SigningInOnPremisesShowsTheRootFolderWithTheContentFolderEntries()
    {
      Directory.CreateDirectory(Path.Combine(Content, "Invoices"));
      File.WriteAllText(Path.Combine(Content, "readme.txt"), "hello");

      var listing = Assert.IsType<FolderListingViewModel>(SignIn());

      WaitUntil(() => listing.Initialized && listing.TotalRows == 2);
      Assert.Equal(new[] { "Invoices", "readme" }, Enumerable.Range(0, 2).Select(i => listing[i].Entity.Name));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AWrongPasswordShowsTheServersRefusalAndStepsBackToTheServerAddress(bool forms)
    {
      // With the forms server listed, the app signs in to both at once and tells each refusal.
      StartServer(forms: forms);
      var onBoarding = StartApp();
      onBoarding.ServerUrl = ServerAddress;
      onBoarding.NextCommand.Execute(null);
      WaitUntil(() => onBoarding.CurrentStage == OnBoardingViewModel.LoginInterfaceStage.CredentialInput);
      onBoarding.Username = User;
      onBoarding.Password = "not the password";

      onBoarding.NextCommand.Execute(null);

      WaitUntil(() => Dialogs.Log.Any(l => l.Contains("[9010]")) && onBoarding.CurrentStage == OnBoardingViewModel.LoginInterfaceStage.ServerInput);
      Assert.Null(ShownLast<FolderListingViewModel>());
    }

    [Fact]
    public void SigningInWithTheFormsServerListedSignsInToBothAndKeepsTheFormsTicketForTheFormsCalls()
    {
      StartServer(forms: true);
      var syncMessages = 0;
      var token = Mvx.IoCProvider.Resolve<IMvxMessenger>().Subscribe<OfflineFormSyncNotificationMessage>(m => Interlocked.Increment(ref syncMessages), MvxReference.Strong);

      Assert.IsType<FolderListingViewModel>(SignIn());

      // The forms sign-in starts the offline forms sync; it has ended when it said so twice.
      WaitUntil(() => syncMessages >= 2 && !Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormSyncRunning);
      GC.KeepAlive(token);

      var forms = new Uri(Server.BaseAddress, "Forms/");
      Assert.Equal(forms, BaseWebService.FormsServerUri);
      Assert.True(Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn);
      // The mobile server's version comes with the sign-in to both (the menu and pushes depend on it).
      Assert.Equal(ConnectionArea.WSVersion, Mvx.IoCProvider.Resolve<IUserSettingsManager>().WSVersion);
      Assert.Same(Server.State.Users[User], Server.State.FormsTickets[HttpService.GetCookie(forms, ".LFFORMSAUTH")]);
    }

    [Fact]
    public void TheFormsProbeKeepsItsRedirectUnfollowedWhileAnotherCallFollowsOne()
    {
      // The forms address sends a user not signed in to its sign-in page. The sign-in's probe asks
      // for that redirect unfollowed (to read where it goes) while another call, sent at the same
      // time on the same client, follows it.
      StartServer(forms: true);
      var forms = new Uri(Server.BaseAddress, "Forms/");
      var probe = new RestRequest(forms, accept: "text/html") { AllowClientToRedirect = false, ShouldIgnoreRedirectError = true };
      var other = new RestRequest(forms, accept: "text/html");
      RestResponse probed = null, followed = null;
      Exception failure = null;

      HttpService.MakeRequest(probe, r => probed = r, e => failure = e, null);
      HttpService.MakeRequest(other, r => followed = r, e => failure = e, null);

      WaitUntil(() => (probed != null && followed != null) || failure != null);
      Assert.Null(failure);
      Assert.Equal("/Forms/account/login?ReturnUrl=%2fForms%2f", probed.ResponseHeaders.Location?.OriginalString);
      Assert.Null(probed.RedirectedUri);
      Assert.Equal("/Forms/account/login", followed.RedirectedUri?.AbsolutePath);
    }

    [Fact]
    public void ARememberedRepositoryProfileSignsInByItselfOnTheNextStart()
    {
      File.WriteAllText(Path.Combine(Content, "readme.txt"), "hello");
      SignIn();
      int before = Shown.Count;

      // The next start of the app: the sign-in screen appears and signs in with the saved profile.
      Mvx.IoCProvider.Resolve<IMvxAppStart>().ResetStart();
      StartApp().ViewAppearing();

      WaitUntil(() => Shown.Skip(before).OfType<FolderListingViewModel>().Any());
      var listing = ShownLast<FolderListingViewModel>();
      WaitUntil(() => listing.Initialized && listing.TotalRows == 1);
      Assert.Equal(2, Server.State.Sessions.Count);
    }

    [Fact]
    public void ARememberedPasswordShownAsThePlaceholderIsSentAsTheSavedOne()
    {
      SignIn();
      int before = Shown.Count;
      // The next start without the automatic sign-in (as when a link opens the app): the returning
      // screen shows the remembered password as the placeholder and the user taps Next.
      Mvx.IoCProvider.Resolve<IContextManager>().ShouldCancelAutoLogIn = true;
      Mvx.IoCProvider.Resolve<IMvxAppStart>().ResetStart();
      var onBoarding = StartApp();
      onBoarding.ViewAppearing();
      WaitUntil(() => onBoarding.CurrentStage == OnBoardingViewModel.LoginInterfaceStage.CredentialInputReturning);
      Assert.Equal(BaseLoginViewModel.PASSWORD_PLACEHOLDER, onBoarding.Password);

      onBoarding.NextCommand.Execute(null);

      WaitUntil(() => Shown.Skip(before).OfType<FolderListingViewModel>().Any());
    }

    [Fact]
    public void SigningOutTellsTheServerAndForgetsTheSessionAndTheSavedPassword()
    {
      Mvx.IoCProvider.RegisterSingleton<IEsriUtil>(PlatformDouble.Create<IEsriUtil>(null));
      var listing = Assert.IsType<FolderListingViewModel>(SignIn());
      var profiles = Mvx.IoCProvider.Resolve<ILoginProfileManager>();
      Assert.Equal(Password, profiles.LastLoginProfile.PasswordString);
      Dialogs.Answer<MessageDialogViewModel>(d => new MessageDialogResult());
      var rws = Mvx.IoCProvider.Resolve<IRwsManager>();
      rws.IsDoingCisUpload = true;

      try
      {
        SignOut(listing.LogoutCommand);
        // The RWS state is the last the sign-out clears.
        WaitUntil(() => !rws.IsDoingCisUpload);
      }
      finally
      {
        // The sign-out marks the process as just signed out; the next test starts afresh.
        ContextManager.JustLoggedOut = false;
        ContextManager.ShouldPreventWindowsAuthAutologin = false;
      }

      Assert.Empty(Server.State.Sessions);
      Assert.False(Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn);
      Assert.Null(profiles.LastLoginProfile.Password);
      Assert.False(profiles.LastLoginProfile.RememberMe);
    }

    [Fact]
    public void AnExpiredSessionAsksForThePasswordSignsInAgainAndResendsTheCall()
    {
      File.WriteAllText(Path.Combine(Content, "first.txt"), "1");
      var listing = Assert.IsType<FolderListingViewModel>(SignIn());
      WaitUntil(() => listing.Initialized && listing.TotalRows == 1);
      Admin("EndSessions?user=" + User);
      lock (Server.State)
        Server.State.Repositories[0].Add(new RepositoryServer.Entry { Name = "Second", Kind = EntryKind.Folder, ParentId = 1 });
      Dialogs.Answer<TextboxDialogViewModel>(d => new TextboxDialogResult { Text = Password });

      listing.RefreshCommand.Execute(null);

      WaitUntil(() => listing.TotalRows == 2);
      Assert.Contains(Dialogs.Shown, d => d is TextboxDialogViewModel);
    }

    [Fact]
    public void AnExpiredPasswordIsChangedInTheDialogAndTheSignInGoesOnWithTheNewOne()
    {
      Admin("ExpirePassword?user=" + User);
      var okWithTheOldPasswordOnly = true;
      Dialogs.Answer<ChangePasswordDialogViewModel>(d =>
      {
        // With only the old password typed, OK stays off.
        d.OldPassword = Password;
        okWithTheOldPasswordOnly = d.OKEnabled;
        return new ChangePasswordDialogResult { OldPassword = Password, NewPassword = "n3w secret" };
      });

      Assert.IsType<FolderListingViewModel>(SignIn());

      Assert.False(okWithTheOldPasswordOnly);
      Assert.Equal("n3w secret", Mvx.IoCProvider.Resolve<ILoginProfileManager>().LastLoginProfile.PasswordString);
    }

    [Fact]
    public void SwitchingRepositoryAsksForThePasswordAgainWhenRefusedAndShowsTheOtherRoot()
    {
      var listing = Assert.IsType<FolderListingViewModel>(SignIn());
      var other = new RepositoryServer.Repository("Repo2");
      other.Add(new RepositoryServer.Entry { Name = "Plans", Kind = EntryKind.Folder, ParentId = 1 });
      lock (Server.State)
        Server.State.Repositories.Add(other);
      Dialogs.Answer<TextListPickerDialogViewModel>(d => new ListPickerDialogResult<ListPickerDialogItem> { SelectedItem = d.Items.Single(i => i.ItemText == "Repo2") });
      Dialogs.Answer<UserNamePasswordDialogViewModel>(d => new UserNamePasswordDialogResult { Username = User, Password = "not the password" });
      Dialogs.Answer<TextboxDialogViewModel>(d => new TextboxDialogResult { Text = Password });
      int before = Shown.Count;

      listing.ShowRepoListInDialogCommand.Execute(null);

      WaitUntil(() => Shown.Skip(before).OfType<FolderListingViewModel>().Any());
      var root = ShownLast<FolderListingViewModel>();
      WaitUntil(() => root.Initialized && root.TotalRows == 1 && root[0] != null);
      Assert.Equal("Plans", root[0].Entity.Name);
      Assert.Equal("Repo2", Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName);
    }

    /// <summary>Calls the server's /admin/ route, as whoever runs the server does.</summary>
    private void Admin(string route)
    {
      using (var client = new HttpClient())
        client.PostAsync(new Uri(Server.BaseAddress, "admin/" + route), null).GetAwaiter().GetResult().EnsureSuccessStatusCode();
    }
  }
}
