using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using AndroidHost;
using Obnevio.Mobile.Droid.View;
using Xunit;

namespace ObnevioMobile.Tests.Start
{
  /// <summary>
  /// The start as the README's start command runs it, in a process of its own (the app's statics
  /// and background work stay out of the other tests) on a fresh data folder: the launcher starts
  /// SplashScreenView, whose setup builds the app, and the app start shows the sign-in screen,
  /// inflated from its layout; the server address typed into its server field reaches the view
  /// model through the layout's binding, and its next button runs the next step on it (which
  /// completes the address before it calls the server, here a closed port).
  /// </summary>
  public class StartTests : IDisposable
  {
    private readonly string _dataFolder = Path.Combine(Path.GetTempPath(), "obnevio-start-" + Guid.NewGuid().ToString("N"));

    [Fact]
    public void LauncherShowsOnBoardingViewWhoseServerFieldAndNextButtonReachOnBoardingViewModel()
    {
      Assert.Equal(typeof(SplashScreenView), Launcher.FindLauncherActivity());
      var listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      var server = "localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port;
      listener.Stop();

      var start = new ProcessStartInfo("dotnet")
      {
        ArgumentList = { Path.Combine(AppContext.BaseDirectory, "AndroidHost.dll"), "--type", "etServer=" + server, "--click", "btn_login" },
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
        var typed = output.IndexOf("Typed \"" + server + "\" into etServer", StringComparison.Ordinal);
        var clicked = output.IndexOf("Clicked btn_login", StringComparison.Ordinal);
        Assert.True(typed >= 0 && clicked > typed, output);
        Assert.Contains("OnBoardingViewModel.ServerUrl: \"\" -> \"" + server + "\"", output.Substring(typed, clicked - typed));
        Assert.Contains("OnBoardingViewModel.ServerUrl: \"" + server + "\" -> \"http://" + server + "/mobile/\"", output.Substring(clicked));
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
