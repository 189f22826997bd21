/*
 * Checks that starting the app with a stored sign-in wipes the saved repository information and
 * server cookies, then shows the onboarding view model exactly once without animation. A presenter
 * double records every Show request so the test can assert on what the app start asked to display.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.ViewModel.Login;
using Xunit;

namespace ObnevioMobile.Tests.Core
{
  public class AppStartTests : CoreAppTest
  {
    [Fact]
    public async Task StartClearsTheSignInStateAndShowsOnboarding()
    {
      var shown = new List<MvxViewModelRequest>();
      // The double answers Show with a completed true task, so the start goes on as if navigation
      // succeeded.
      Mvx.IoCProvider.RegisterSingleton<IMvxViewPresenter>(PlatformDouble.Create<IMvxViewPresenter>(new Dictionary<string, Func<object[], object>>
      {
        { "Show", a => { shown.Add((MvxViewModelRequest)a[0]); return Task.FromResult(true); } },
      }));
      var settings = Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo;
      settings.LoggedInRepositoryInformation = "{}";
      settings.LoggedInMobileServerCookies = "ASP.NET_SessionId=1";

      await Mvx.IoCProvider.Resolve<IMvxAppStart>().StartAsync();

      Assert.Equal("", settings.LoggedInRepositoryInformation);
      Assert.Equal("", settings.LoggedInMobileServerCookies);
      var request = Assert.Single(shown);
      Assert.Equal(typeof(OnBoardingViewModel), request.ViewModelType);
      Assert.Equal("False", request.PresentationValues["Animation"]);
    }
  }
}
