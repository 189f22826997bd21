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

      var (output, error) = Launch("--type", "etServer=" + server, "--click", "btn_login");
      Assert.Contains("Shown: activity MainActivity, fragment OnBoardingView, view model OnBoardingViewModel", output);
      var typed = output.IndexOf("Typed \"" + server + "\" into etServer", StringComparison.Ordinal);
      var clicked = output.IndexOf("Clicked btn_login", StringComparison.Ordinal);
      Assert.True(typed >= 0 && clicked > typed, output);
      Assert.Contains("OnBoardingViewModel.ServerUrl: \"\" -> \"" + server + "\"", output.Substring(typed, clicked - typed));
      Assert.Contains("OnBoardingViewModel.ServerUrl: \"" + server + "\" -> \"http://" + server + "/mobile/\"", output.Substring(clicked));
      Assert.DoesNotContain("Exception", output + error);
      Assert.True(Directory.Exists(_dataFolder));
    }

    /// <summary>
    /// Offline access shows the local file list; the home menu, opened from its toggle, lays out
    /// its groups and items as rows from their templates, and tapping the offline tasks row runs
    /// the item's command, which shows the offline task list.
    /// </summary>
    [Fact]
    public void HomeMenuRowsAreLaidOutAndTappingOneShowsItsList()
    {
      var (output, error) = Launch("--click", "accessbutton", "--click", "menu_toggle", "--click-item", "expandableListView=14");
      var tapped = output.IndexOf("Clicked row 14 of expandableListView", StringComparison.Ordinal);
      Assert.True(tapped > 0, output);
      Assert.Matches("rows of expandableListView: .*\\| \"UI_OFFLINE_COPIES\" \\| \"UI_TASKS\" \\|", output.Substring(0, tapped));
      Assert.Contains("Shown: activity MainActivity, fragment OfflineFormInstanceListingView", output.Substring(tapped));
      Assert.DoesNotContain("Exception", output + error);
    }

    /// <summary>
    /// The camera shortcut, tapped while signed out, opens offline access (the local files) and
    /// then the camera screen, as the widget's view model does; two pictures taken there and
    /// confirmed open the new document screen (job 24 through the camera view).
    /// </summary>
    [Fact]
    public void CameraShortcutOpensTheCameraScreenSignedOutWhosePicturesGoToANewDocument()
    {
      var (output, error) = Launch("--widget", "add_camera", "--click", "takePictureButton", "--click", "takePictureButton", "--click", "pictureCountLayout");
      var tapped = output.IndexOf("Tapped the shortcut add_camera", StringComparison.Ordinal);
      Assert.True(tapped > 0, output);
      Assert.Contains("LocalFileListingView", output.Substring(0, tapped));
      Assert.Contains("Shown: activity CameraView, fragment none, view model CameraViewModel", output.Substring(tapped));
      // The camera screen's button takes a picture from the camera stand-in each time; the count confirms them.
      Assert.Contains("CameraViewModel.Count: 1 -> 2", output);
      Assert.EndsWith("Shown: activity NewDocumentView, fragment none, view model NewDocumentViewModel", output.TrimEnd());
      Assert.DoesNotContain("Exception", output + error);
    }

    /// <summary>
    /// Signed in through the sign-in screen to the server stand-in (on a listener of this
    /// process), the folder listing's first row: its overflow button opens the entry's action menu
    /// (a dialog titled with the entry's name); back closes it, and the row's select button then
    /// selects the row (one selected), as the row layout hands both buttons to the group adapter.
    /// </summary>
    [Fact]
    public void FolderRowsOverflowOpensTheEntrysActionMenuAndItsSelectButtonSelectsTheRow()
    {
      var content = Path.Combine(_dataFolder, "content");
      Directory.CreateDirectory(Path.Combine(content, "Invoices"));
      var options = new RepositoryServer.ServerOptions { Port = 0, Content = content };
      options.Users["admin"] = "secret";
      options.Repositories.Add("Repo1");
      using (var server = new RepositoryServer.Server(options))
      {
        server.Start();
        var (output, error) = Launch("--type", "etServer=localhost:" + server.Port, "--click", "btn_login", "--type", "etUsername=admin", "--type", "etPassword=secret", "--click", "btn_login",
          "--click", "OverFlowButtonBackground", "--back", "--click", "btnCloseMenu");
        var overflow = output.IndexOf("Clicked OverFlowButtonBackground", StringComparison.Ordinal);
        var back = output.IndexOf("Pressed back", StringComparison.Ordinal);
        var select = output.IndexOf("Clicked btnCloseMenu", StringComparison.Ordinal);
        Assert.True(overflow > 0 && back > overflow && select > back, output);
        Assert.Contains("dialog MenuListPickerDialogView: \"Invoices\"", output.Substring(overflow, back - overflow));
        Assert.Contains("FolderListingViewModel.ClipboardEntriesCountText: \"0 Selected\" -> \"1 Selected\"", output.Substring(select));
        Assert.DoesNotContain("Exception", output + error);
      }
    }

    /// <summary>Runs the start command with the options on the fresh data folder; its output and error once it has ended well.</summary>
    private (string Output, string Error) Launch(params string[] options)
    {
      var start = new ProcessStartInfo("dotnet")
      {
        ArgumentList = { Path.Combine(AppContext.BaseDirectory, "AndroidHost.dll") },
        RedirectStandardOutput = true,
        RedirectStandardError = true,
        UseShellExecute = false,
      };
      foreach (var option in options)
      {
        start.ArgumentList.Add(option);
      }
      start.Environment["ANDROID_HOST_DIR"] = _dataFolder;
      using (var process = Process.Start(start))
      {
        var error = process.StandardError.ReadToEndAsync();
        string output = process.StandardOutput.ReadToEnd();
        Assert.True(process.WaitForExit(120000));
        Assert.Equal(0, process.ExitCode);
        return (output, error.Result);
      }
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
