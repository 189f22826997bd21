using System;
using System.Diagnostics;
using System.IO;
using AndroidHost;
using Obnevio.Mobile.Droid.View;
using Xunit;

namespace ObnevioMobile.Tests.Start
{
  /// <summary>
  /// The start as the README's start command runs it, in a process of its own (the app's statics
  /// and background work stay out of the other tests) on a fresh data folder: the launcher starts
  /// SplashScreenView, whose setup builds the app, and the app start shows the sign-in screen.
  /// </summary>
  public class StartTests : IDisposable
  {
    private readonly string _dataFolder = Path.Combine(Path.GetTempPath(), "obnevio-start-" + Guid.NewGuid().ToString("N"));

    [Fact]
    public void LauncherShowsOnBoardingViewWithOnBoardingViewModel()
    {
      Assert.Equal(typeof(SplashScreenView), Launcher.FindLauncherActivity());

      var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "AndroidHost.dll"))
      {
        RedirectStandardOutput = true,
        RedirectStandardError = true,
        UseShellExecute = false,
      };
      start.Environment["ANDROID_HOST_DIR"] = _dataFolder;
      using (var process = Process.Start(start))
      {
        var error = process.StandardError.ReadToEndAsync();
        string output = process.StandardOutput.ReadToEnd();
        Assert.True(process.WaitForExit(120000));

        Assert.Equal(0, process.ExitCode);
        Assert.Contains("Shown: activity MainActivity, fragment OnBoardingView, view model OnBoardingViewModel", output);
        Assert.DoesNotContain("Exception", output + error.Result);
      }
      Assert.True(Directory.Exists(_dataFolder));
    }

    public void Dispose()
    {
      try
      {
        Directory.Delete(_dataFolder, true);
      }
      catch (IOException)
      {
      }
    }
  }
}
