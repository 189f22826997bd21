using System;
using AndroidHost;
using MvvmCross;
using MvvmCross.Base;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.ViewModel.Login;
using Obnevio.Mobile.Droid.View;
using Obnevio.Mobile.Droid.View.Login;
using ObnevioMobile.Tests.Core;
using Xunit;

namespace ObnevioMobile.Tests.Start
{
  /// <summary>
  /// The start as the README's start command runs it: the launcher starts SplashScreenView, whose
  /// setup builds the app, and the app start shows the sign-in screen.
  /// </summary>
  [Collection(CoreAppCollection.Name)]
  public class StartTests : IDisposable
  {
    [Fact]
    public void LauncherShowsOnBoardingWithItsStartState()
    {
      Assert.Equal(typeof(SplashScreenView), Launcher.FindLauncherActivity());

      var shown = Launcher.Launch(TimeSpan.FromSeconds(60));

      Assert.IsType<OnBoardingView>(shown.Fragment);
      var viewModel = Assert.IsType<OnBoardingViewModel>(shown.ViewModel);
      Assert.Same(viewModel, ((OnBoardingView)shown.Fragment).ViewModel);
      Assert.Equal(OnBoardingViewModel.LoginInterfaceStage.ServerInput, viewModel.CurrentStage);
      Assert.True(ContextManager.IsAppStarted);
      Assert.False(Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn);
    }

    public void Dispose()
    {
      MvxSingleton.ClearAllSingletons();
    }
  }
}
