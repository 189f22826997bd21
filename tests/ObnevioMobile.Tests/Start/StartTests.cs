using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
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
  /// completes the address before it calls the server, here a closed port). The jobs that need a
  /// server run against the server stand-in started in the test process.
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
      Assert.Contains("Shown: activity FragmentContainerView, fragment OnBoardingView, view model OnBoardingViewModel", output);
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
    /// confirmed open the new document screen.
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
    /// The signing screen takes one image: in the gallery it opens, a photo tapped after another
    /// replaces it, so one photo stays selected (the signing image from the gallery, through the gallery's
    /// album list).
    /// </summary>
    [Fact]
    public void AGalleryPhotoTappedAfterAnotherForTheSigningImageReplacesIt()
    {
      var content = Path.Combine(_dataFolder, "content");
      Directory.CreateDirectory(content);
      File.WriteAllText(Path.Combine(content, "readme.txt"), "Read me");
      var pictures = Path.Combine(_dataFolder, "pictures", "Camera");
      Directory.CreateDirectory(pictures);
      using (var bitmap = new SkiaSharp.SKBitmap(30, 20))
      using (var image = SkiaSharp.SKImage.FromBitmap(bitmap))
      using (var data = image.Encode(SkiaSharp.SKEncodedImageFormat.Jpeg, 90))
      {
        File.WriteAllBytes(Path.Combine(pictures, "a.jpg"), data.ToArray());
        File.WriteAllBytes(Path.Combine(pictures, "b.jpg"), data.ToArray());
      }
      StartServer(null, false, content);
      _environment["ANDROID_PICTURES_DIR"] = Path.GetDirectoryName(pictures);
      var (output, error) = Launch(SignInOptions("--click", "OverFlowButtonBackground@readme", "--click-item", "listView=UI_METADATA", "--click", "Sign",
        "--click", "UI_UPLOAD", "--click-item", "listView=UI_UPLOAD_IMAGE", "--click-item", "photoRecyclerView=1", "--click-item", "photoRecyclerView=2"));
      Assert.Contains("rows of photoRecyclerView: \"Camera (2)\" | \"\" | \"\"", output);
      Assert.Contains("AlbumListViewModel.NumSelected: 0 -> 1", output);
      Assert.Contains("Clicked row 2 of photoRecyclerView" + Environment.NewLine + "Shown: activity AlbumListView", output);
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
      StartServer(null, false, content);
      var (output, error) = Launch(SignInOptions("--click", "OverFlowButtonBackground", "--back", "--click", "btnCloseMenu"));
      var overflow = output.IndexOf("Clicked OverFlowButtonBackground", StringComparison.Ordinal);
      var back = output.IndexOf("Pressed back", StringComparison.Ordinal);
      var select = output.IndexOf("Clicked btnCloseMenu", StringComparison.Ordinal);
      Assert.True(overflow > 0 && back > overflow && select > back, output);
      Assert.Contains("dialog MenuListPickerDialogView: \"Invoices\"", output.Substring(overflow, back - overflow));
      Assert.Contains("FolderListingViewModel.ClipboardEntriesCountText: \"0 Selected\" -> \"1 Selected\"", output.Substring(select));
      Assert.DoesNotContain("Exception", output + error);
    }

    /// <summary>
    /// Signed in to the server stand-in, a document that holds only a text file, opened from the
    /// listing, shows the file's text in the document screen's text view.
    /// </summary>
    [Fact]
    public void ADocumentsTextFileShowsInTheTextView()
    {
      var content = Path.Combine(_dataFolder, "content");
      Directory.CreateDirectory(content);
      File.WriteAllText(Path.Combine(content, "memo.txt"), "Quarterly budget notes");
      StartServer(null, false, content);
      var (output, error) = Launch(SignInOptions("--click-item", "LayoutListing_MvxExpandableListView=memo"));
      Assert.Contains("fragment DocumentFragment, view model DocumentViewModel" + Environment.NewLine + "  screen: titleEditText=\"memo\" [UI_SWITCH_VIEW] \"UI_EDOC_PREVIEW\" \"Quarterly budget notes\"", output);
      Assert.DoesNotContain("MSG_NO_APP_CAN_OPEN_EDOC", output);
      Assert.DoesNotContain("Exception", output + error);
    }

    /// <summary>
    /// Signed in on the sign-in screen, an entry's Fields screen (a full-screen panel, opened from
    /// the overview its overflow shows) closes back to the overview, and back from that to the
    /// listing; the sign-in screen stays in its own activity, not under the panels.
    /// </summary>
    [Fact]
    public void AFullScreenPanelClosesBackToTheListingNotToTheSignInScreen()
    {
      var content = Path.Combine(_dataFolder, "content");
      Directory.CreateDirectory(content);
      File.WriteAllText(Path.Combine(content, "memo.txt"), "Memo");
      StartServer(null, false, content);
      var (output, error) = Launch(SignInOptions("--click", "OverFlowButtonBackground@memo", "--click-item", "listView=UI_METADATA", "--click", "UI_TEMPLATE", "--click", "fields_close_button", "--back"));
      var closed = output.IndexOf("Clicked fields_close_button", StringComparison.Ordinal);
      Assert.True(closed > 0, output);
      Assert.Contains("Shown: activity MainActivity, fragment FieldsView", output.Substring(0, closed));
      Assert.DoesNotContain("OnBoardingView", output.Substring(closed));
      Assert.Contains("Shown: activity MainActivity, fragment FolderListingView", output.Substring(output.IndexOf("Pressed back", closed, StringComparison.Ordinal)));
      Assert.DoesNotContain("Exception", output + error);
    }

    /// <summary>
    /// A start signed in once with remember-me (the sign-in screen keeps the password, encrypted
    /// with a key of the device's key store) signs in by itself on the next start with the same
    /// data folder.
    /// </summary>
    [Fact]
    public void NextStartSignsInWithTheRememberedPassword()
    {
      Launch(SignInOptions());
      var (output, error) = Launch();
      Assert.StartsWith("Shown: activity MainActivity, fragment FolderListingView", output.Substring(output.IndexOf("Shown:", StringComparison.Ordinal)));
      Assert.DoesNotContain("Exception", output + error);
    }

    /// <summary>
    /// A file another app shares (SEND with its content URI) opens the new document screen, whose
    /// save uploads it as the document's electronic file.
    /// </summary>
    [Fact]
    public void SharedFileOpensTheNewDocumentScreenWhoseSaveUploadsIt()
    {
      var file = Path.Combine(_dataFolder, "minutes.txt");
      Directory.CreateDirectory(_dataFolder);
      File.WriteAllText(file, "Minutes of the meeting");
      var (output, error) = Launch(SignInOptions("--send", file, "--click", "imageButton_save"));
      Assert.Contains("Shared " + file + " as text/plain" + Environment.NewLine + "Shown: activity NewDocumentView", output);
      var document = Server.State.Repositories[0].Children(1).Single(e => e.Name == "minutes.txt");
      Assert.Equal("Minutes of the meeting", System.Text.Encoding.UTF8.GetString(document.Edoc));
      Assert.DoesNotContain("Exception", output + error);
    }

    /// <summary>
    /// The add menu's file button opens the system's chooser over the listing, listing the
    /// documents UI and the cloud drive the app adds; the documents UI lists the device's files,
    /// and the tapped one reaches the app's result handling, whose new document screen uploads it.
    /// </summary>
    [Fact]
    public void FilePickedThroughTheChooserIsUploaded()
    {
      var files = Path.Combine(_dataFolder, "files");
      Directory.CreateDirectory(files);
      File.WriteAllText(Path.Combine(files, "budget.txt"), "Budget 2027");
      var definitions = Path.Combine(_dataFolder, "definitions.json");
      File.WriteAllText(definitions, "{ \"cloudDrives\": { \"OneDrive\": [ { \"name\": \"plan.txt\", \"text\": \"Plan\" } ] } }");
      StartServer(definitions, false);
      _environment["ANDROID_FILES_DIR"] = files;
      var (output, error) = Launch(SignInOptions("--click", "addImageButton", "--click", "imgAddToRepo", "--click-item", "ListView=Files", "--click-item", "ListView=budget.txt", "--click", "imageButton_save"));
      Assert.Contains("Clicked imgAddToRepo" + Environment.NewLine + "Shown: activity MainActivity, fragment FolderListingView, view model FolderListingViewModel, dialog AlertDialog", output);
      Assert.Contains("rows of ListView: \"Files\" | \"Open OneDrive\"", output);
      Assert.Contains("rows of ListView: \"budget.txt\"", output);
      var document = Server.State.Repositories[0].Children(1).Single(e => e.Name == "budget.txt");
      Assert.Equal("Budget 2027", System.Text.Encoding.UTF8.GetString(document.Edoc));
      Assert.DoesNotContain("Exception", output + error);
    }

    /// <summary>
    /// The chooser's cloud drive opens the drive's page in the device's browser; the file checked
    /// there and submitted comes back through the app's return link, whose new document screen
    /// uploads it.
    /// </summary>
    [Fact]
    public void AFileCheckedOnTheCloudDrivesPageInTheBrowserIsUploaded()
    {
      var definitions = Path.Combine(_dataFolder, "definitions.json");
      Directory.CreateDirectory(_dataFolder);
      File.WriteAllText(definitions, "{ \"cloudDrives\": { \"OneDrive\": [ { \"name\": \"plan.txt\", \"text\": \"Plan\" }, { \"name\": \"notes.txt\", \"text\": \"Notes\" } ] } }");
      StartServer(definitions, false);
      var (output, error) = Launch(SignInOptions("--click", "addImageButton", "--click", "imgAddToRepo", "--click-item", "ListView=Open OneDrive",
        "--web-type", "file=plan.txt", "--web-submit", "--click", "imageButton_save"));
      Assert.Contains("Clicked row 1 of ListView" + Environment.NewLine + "Shown: activity MainActivity, fragment FolderListingView, view model FolderListingViewModel, dialog Dialog", output);
      Assert.Contains("Submitted the page's form to " + ServerUrl + "CIS/Home/OneDrive/Browse", output);
      var document = Server.State.Repositories[0].Children(1).Single(e => e.Name == "plan.txt");
      Assert.Equal("Plan", System.Text.Encoding.UTF8.GetString(document.Edoc));
      Assert.DoesNotContain(Server.State.Repositories[0].Children(1), e => e.Name == "notes.txt");
      Assert.DoesNotContain("Exception", output + error);
    }

    /// <summary>
    /// A briefcase chosen in the documents UI opens the briefcase dialog; its browse button shows
    /// the folder picker over it (the listing answered before the picker was attached), the picked
    /// folder comes back to the dialog, and its OK imports the briefcase's files there.
    /// </summary>
    [Fact]
    public void ABriefcaseChosenInTheDocumentsUiIsImportedIntoThePickedFolder()
    {
      var files = Path.Combine(_dataFolder, "files");
      Directory.CreateDirectory(files);
      using (var zip = System.IO.Compression.ZipFile.Open(Path.Combine(files, "pack.lfb"), System.IO.Compression.ZipArchiveMode.Create))
      using (var writer = new StreamWriter(zip.CreateEntry("top.txt").Open()))
      {
        writer.Write("Top");
      }
      _environment["ANDROID_FILES_DIR"] = files;
      var (output, error) = Launch(SignInOptions("--click", "addImageButton", "--click", "imgAddToRepo", "--click-item", "ListView=pack.lfb",
        "--click", "UI_BROWSEBUTTON", "--click", "UI_OK", "--click", "UI_OK"));
      var browse = output.IndexOf("Clicked UI_BROWSEBUTTON", StringComparison.Ordinal);
      Assert.True(browse > 0, output);
      Assert.Contains("dialog BriefCasePropertyDialogView: \"pack.lfb\"", output.Substring(0, browse));
      Assert.Contains("dialog FolderPickerDialogView", output.Substring(browse));
      Assert.Contains("dialog BriefCasePropertyDialogView: \"pack.lfb\" \"Repo1\"", output.Substring(browse));
      Assert.Contains(Server.State.Repositories[0].Children(1), e => e.Name == "top");
      Assert.DoesNotContain("Exception", output + error);
    }

    /// <summary>
    /// A library made in the library list gets the row selected in the folder listing through the
    /// selection's add-to-library button, and a long press on the library's row renames it.
    /// </summary>
    [Fact]
    public void ASelectedRowIsAddedToANewLibraryWhichALongPressRenames()
    {
      var content = Path.Combine(_dataFolder, "content");
      Directory.CreateDirectory(Path.Combine(content, "Invoices"));
      StartServer(null, false, content);
      var (output, error) = Launch(SignInOptions("--click", "backImageButton", "--click", "library_menu_layout", "--click", "ImageButton", "--type", "dialog_edit_text=Projects", "--click", "UI_OK",
        "--click", "MenuButton", "--click-item", "expandableListView=UI_ALL_FILES", "--click", "btnCloseMenu", "--click", "UI_ADD_TO_LIBRARY", "--click-item", "MvxListView=Projects", "--click", "UI_ADD",
        "--click", "backImageButton", "--click", "library_menu_layout", "--long-click-item", "MvxListView=Projects", "--click-item", "listView=Rename library", "--type", "dialog_edit_text=Clients", "--click", "UI_OK"));
      var library = Server.State.Repositories[0].Libraries.Single();
      Assert.Equal("Clients", library.Name);
      Assert.Equal(new[] { Server.State.Repositories[0].Children(1).Single(e => e.Name == "Invoices").Id }, library.EntryIds);
      Assert.Contains("rows of listView: \"Rename library\" | \"Remove library\"", output);
      Assert.DoesNotContain("Exception", output + error);
    }

    /// <summary>
    /// With uploads on Wi-Fi only (the settings' switch) and a mobile connection, saving a shared
    /// file uploads nothing.
    /// </summary>
    [Fact]
    public void WifiOnlyHoldsTheUploadOnAMobileConnection()
    {
      var file = Path.Combine(_dataFolder, "held.txt");
      Directory.CreateDirectory(_dataFolder);
      File.WriteAllText(file, "Not yet");
      _environment["ANDROID_NETWORK"] = "mobile";
      var (output, error) = Launch(SignInOptions("--click", "backImageButton", "--click", "settings", "--click", "usewifi_switch", "--send", file, "--click", "imageButton_save"));
      Assert.Contains("SettingsViewModel.UploadUsingWifiOnly: False -> True", output);
      Assert.EndsWith("Shown: activity NewDocumentView, fragment none, view model NewDocumentViewModel, dialog MessageDialogView" + Environment.NewLine
        + "  dialog MessageDialogView: \"UI_UPLOAD\" \"MSG_NO_WIFI_TO_UPLOAD\" [UI_CANCEL] [Setting]", output.TrimEnd());
      Assert.DoesNotContain(Server.State.Repositories[0].Children(1), e => e.Name == "held.txt");
      Assert.DoesNotContain("Exception", output + error);
    }

    /// <summary>
    /// A process's form, opened from the forms list, is filled in and submitted in the web view as
    /// a browser does; the server's redirect to its confirmation closes the form and the server
    /// holds the new instance with the typed values.
    /// </summary>
    [Fact]
    public void FormSubmittedInTheWebViewClosesAndStartsTheProcess()
    {
      var definitions = Path.Combine(_dataFolder, "definitions.json");
      Directory.CreateDirectory(_dataFolder);
      File.WriteAllText(definitions, "{ \"processes\": [ { \"name\": \"Leave request\", \"fields\": [ { \"name\": \"Reason\" }, { \"name\": \"Days\", \"type\": \"number\", \"required\": true } ] } ] }");
      StartServer(definitions, true);
      var (output, error) = Launch(SignInOptions("--click", "backImageButton", "--click-item", "expandableListView=3", "--click-item", "LayoutListing_ListView=0", "--web-type", "Field1=Holiday", "--web-type", "Field2=3", "--web-submit"));
      var submitted = output.IndexOf("Submitted the page's form to " + ServerUrl + "Forms/form/submit", StringComparison.Ordinal);
      Assert.True(submitted > 0, output);
      Assert.Contains("Shown: activity MainActivity, fragment FormView", output.Substring(0, submitted));
      Assert.Contains("Shown: activity MainActivity, fragment FormListingView", output.Substring(submitted));
      var instance = Server.State.Forms.Instances.Single();
      Assert.Equal("Holiday", instance.Data["Field1"]);
      Assert.Equal("3", instance.Data["Field2"]);
      Assert.DoesNotContain("Exception", output + error);
    }

    /// <summary>
    /// Signed in to the server stand-in, the add menu's new-folder button shows the new-folder text
    /// dialog; the name typed into the dialog's field and its OK button, named by its text, create
    /// the folder on the server, and the listing shows it once the dialog has closed.
    /// </summary>
    [Fact]
    public void TheNewFolderDialogsFieldAndOkButtonCreateTheFolderItNames()
    {
      var (output, error) = Launch(SignInOptions("--click", "addImageButton", "--click", "newfolder_btn", "--type", "dialog_edit_text=Reports", "--click", "UI_OK"));
      var typed = output.IndexOf("Typed \"Reports\" into dialog_edit_text", StringComparison.Ordinal);
      var ok = output.IndexOf("Clicked UI_OK", StringComparison.Ordinal);
      Assert.True(typed > 0 && ok > typed, output);
      Assert.Contains("dialog TextboxDialogView: \"UI_NEW_FOLDER\" dialog_edit_text=\"Reports\" [UI_CANCEL] [UI_OK]", output.Substring(typed, ok - typed));
      Assert.Contains(Server.State.Repositories[0].Children(1), e => e.Name == "Reports");
      var shown = output.Substring(ok);
      Assert.DoesNotContain("dialog TextboxDialogView", shown);
      Assert.Matches("rows of LayoutListing_MvxExpandableListView: .*\"Reports ", shown);
      Assert.DoesNotContain("Exception", output + error);
    }

    /// <summary>
    /// Signed in to the server stand-in, a document row's overflow, Move or copy, the picker's
    /// folder row and OK move the document into that folder: the picker lists the
    /// folders it reads (its view model is its own list).
    /// </summary>
    [Fact]
    public void TheMovePickerListsTheFoldersAndMovesTheDocumentIntoTheOneTapped()
    {
      var content = Path.Combine(_dataFolder, "content");
      Directory.CreateDirectory(Path.Combine(content, "Archive"));
      File.WriteAllText(Path.Combine(content, "note.txt"), "moved");
      StartServer(null, false, content);
      var (output, error) = Launch(SignInOptions("--click", "OverFlowButtonBackground@note", "--click-item", "listView=UI_MOVE_OR_COPY", "--click-item", "listview=Archive", "--click", "UI_OK"));
      Assert.Contains("rows of listview: \"Archive\" | \"note\"", output);
      var archive = Server.State.Repositories[0].Children(1).Single(e => e.Name == "Archive");
      Assert.Contains(Server.State.Repositories[0].Children(archive.Id), e => e.Name == "note");
      Assert.DoesNotContain("Exception", output + error);
    }

    /// <summary>
    /// Signed in to both servers (forms 10.2, which lists the history), a form whose file input
    /// takes a file picked through the app's chooser is submitted with it, and the
    /// instance's summary in the history shows its values and the attachment.
    /// </summary>
    [Fact]
    public void AFormsAttachmentAndValuesShowInItsHistorysSummary()
    {
      var files = Path.Combine(_dataFolder, "files");
      Directory.CreateDirectory(files);
      File.WriteAllText(Path.Combine(files, "note.txt"), "Back on Monday");
      var definitions = Path.Combine(_dataFolder, "definitions.json");
      File.WriteAllText(definitions, "{ \"processes\": [ { \"name\": \"Leave request\", \"fields\": [ { \"name\": \"Reason\" }, { \"name\": \"Note\", \"type\": \"file\" } ] } ] }");
      StartServer(definitions, true, null, "10.2");
      _environment["ANDROID_FILES_DIR"] = files;
      var (output, error) = Launch(SignInOptions("--click", "backImageButton", "--click-item", "expandableListView=3", "--click-item", "LayoutListing_ListView=0",
        "--web-type", "Field1=Holiday", "--web-file", "Field2", "--click-item", "ListView=Files", "--click-item", "ListView=note.txt", "--web-submit",
        "--click-item", "expandableListView=UI_HISTORY", "--click-item", "group_list_view=1"));
      var file = Server.State.Forms.Instances.Single().Files.Single();
      Assert.Equal("Back on Monday", System.Text.Encoding.UTF8.GetString(file.Data));
      Assert.Contains("rows of MvxListView: \"Note note.txt note.txt\" | \"Reason Holiday\"", output);
      Assert.DoesNotContain("Exception", output + error);
    }

    /// <summary>
    /// A workflow started on a document from its row's processes panel shows its next step with
    /// the step's assignee, not the array's type name.
    /// </summary>
    [Fact]
    public void AWorkflowsNextStepShowsItsAssignee()
    {
      var content = Path.Combine(_dataFolder, "content");
      Directory.CreateDirectory(content);
      File.WriteAllText(Path.Combine(content, "budget.txt"), "Numbers");
      var definitions = Path.Combine(_dataFolder, "definitions.json");
      File.WriteAllText(definitions, "{ \"processes\": [ { \"name\": \"Leave request\", \"steps\": [ { \"name\": \"Approval\", \"user\": \"admin\" } ] } ] }");
      StartServer(definitions, false, content);
      var (output, error) = Launch(SignInOptions("--click", "OverFlowButtonBackground@budget", "--click-item", "listView=UI_PROCESSES", "--click", "bpStartButton",
        "--click", "UI_START_BP_TITLE@Leave request", "--click", "UI_OK"));
      Assert.Contains("rows of MvxListView: \"Approval admin\"", output);
      Assert.DoesNotContain("Exception", output + error);
    }

    /// <summary>
    /// A document made offline while signed in is listed under its repository's header (row 1) by
    /// the offline access of a start that cannot reach the server, and opens from there (the grouped list bound no listing and its header and row layouts
    /// were missing, so it showed no rows): the remembered sign-in's refusal dismissed, back on the
    /// server's screen offers offline access, whose repository tab lists the copies.
    /// </summary>
    [Fact]
    public void OfflineAccessListsTheOfflineCopiesByRepositoryAndOpensOne()
    {
      var content = Path.Combine(_dataFolder, "content");
      Directory.CreateDirectory(content);
      File.WriteAllText(Path.Combine(content, "budget.txt"), "Numbers");
      StartServer(null, false, content);
      var (output, error) = Launch(SignInOptions("--click", "OverFlowButtonBackground@budget", "--click-item", "listView=UI_MAKE_OFFLINE", "--click", "UI_DEVICE"));
      Assert.Contains("I/Toast: MSG_DOCUMENT_OFFLINE_DONE", output);
      _server.Dispose();
      (output, error) = Launch("--click", "UI_OK", "--back", "--click", "accessbutton", "--click", "Repo", "--click-item", "offline_group=budget");
      var tapped = output.IndexOf("Clicked row 1 of offline_group", StringComparison.Ordinal);
      Assert.True(tapped > 0, output);
      Assert.Matches("screen: titleEditText=\"budget\" .*\"Numbers\"", output.Substring(tapped));
      Assert.DoesNotContain("Exception", output + error);
    }

    /// <summary>
    /// A file picked in offline access through the documents UI and saved becomes a device file;
    /// its row's menu button shows its menu, whose Rename renames it, and a long press shows the
    /// menu again, whose Delete deletes it (the menu was never shown and the picked file
    /// was never stored).
    /// </summary>
    [Fact]
    public void ADeviceFileIsRenamedFromItsRowsMenuAndDeletedFromItsLongPress()
    {
      var files = Path.Combine(_dataFolder, "files");
      Directory.CreateDirectory(files);
      File.WriteAllText(Path.Combine(files, "budget.txt"), "Budget 2027");
      _environment["ANDROID_FILES_DIR"] = files;
      var (output, error) = Launch("--click", "accessbutton", "--click", "reposAddButton", "--click", "addEdocButton", "--click-item", "ListView=budget.txt", "--click", "imageButton_save",
        "--click", "btn_long_select@budget.txt", "--click-item", "listView=Rename", "--type", "dialog_edit_text=plan.txt", "--click", "UI_OK",
        "--long-click-item", "LayoutListing_ListView=plan.txt", "--click-item", "listView=UI_DELETE", "--click", "UI_OK");
      var deleted = output.IndexOf("Long-clicked row 0 of LayoutListing_ListView", StringComparison.Ordinal);
      Assert.True(deleted > 0, output);
      Assert.Contains("dialog MenuListPickerDialogView: \"budget.txt\"", output.Substring(0, deleted));
      Assert.Contains("rows of LayoutListing_ListView: \"plan.txt ", output.Substring(0, deleted));
      Assert.Contains("dialog MenuListPickerDialogView: \"plan.txt\"", output.Substring(deleted));
      Assert.EndsWith("rows of LayoutListing_ListView:", output.TrimEnd());
      Assert.DoesNotContain("Exception", output + error);
    }

    /// <summary>
    /// An image document made offline while signed in keeps its page as the PDF the server exports
    /// without a started print (it refused that, so the copy had no file), and the copy opens
    /// signed out from the offline access.
    /// </summary>
    [Fact]
    public void AnImageDocumentMadeOfflineKeepsItsPageAsAPdfAndOpensSignedOut()
    {
      var content = Path.Combine(_dataFolder, "content");
      Directory.CreateDirectory(content);
      using (var bitmap = new SkiaSharp.SKBitmap(40, 30))
      using (var image = SkiaSharp.SKImage.FromBitmap(bitmap))
      using (var data = image.Encode(SkiaSharp.SKEncodedImageFormat.Png, 90))
      {
        File.WriteAllBytes(Path.Combine(content, "scan.png"), data.ToArray());
      }
      StartServer(null, false, content);
      var (output, error) = Launch(SignInOptions("--click", "OverFlowButtonBackground@scan", "--click-item", "listView=UI_MAKE_OFFLINE", "--click", "UI_DEVICE"));
      Assert.Contains("I/Toast: MSG_DOCUMENT_OFFLINE_DONE", output);
      var copy = Directory.GetFiles(_dataFolder, "scan.pdf", SearchOption.AllDirectories);
      Assert.True(copy.Length == 1, output);
      Assert.Equal(1, new iTextSharp.text.pdf.PdfReader(copy[0]).NumberOfPages);
      _server.Dispose();
      (output, error) = Launch("--click", "UI_OK", "--back", "--click", "accessbutton", "--click", "Repo", "--click-item", "offline_group=scan");
      var tapped = output.IndexOf("Clicked row 1 of offline_group", StringComparison.Ordinal);
      Assert.True(tapped > 0, output);
      Assert.Contains("fragment DocumentFragment, view model DocumentViewModel" + Environment.NewLine + "  screen: titleEditText=\"scan\"", output.Substring(tapped));
      Assert.DoesNotContain("Exception", output + error);
    }

    /// <summary>
    /// A form kept offline, filled and submitted in a start with no connection, goes through the
    /// saved page's script to the app's lf bridge and is listed in the offline outbox.
    /// </summary>
    [Fact]
    public void AnOfflineFormSubmittedWithNoConnectionIsInTheOutbox()
    {
      var definitions = Path.Combine(_dataFolder, "definitions.json");
      Directory.CreateDirectory(_dataFolder);
      File.WriteAllText(definitions, "{ \"processes\": [ { \"name\": \"Leave request\", \"autoOffline\": true, \"fields\": [ { \"name\": \"Reason\" }, { \"name\": \"Days\", \"type\": \"number\", \"required\": true } ] } ] }");
      StartServer(definitions, true, null, "10.2");
      var (output, error) = Launch(SignInOptions("--click", "backImageButton", "--click-item", "expandableListView=UI_ALL_BP", "--back",
        "--long-click-item", "LayoutListing_ListView=Leave request", "--click-item", "listView=UI_MAKE_OFFLINE", "--click", "UI_DEVICE"));
      _environment["ANDROID_NETWORK"] = "none";
      (output, error) = Launch("--click", "UI_OK", "--back", "--click", "accessbutton", "--click", "menu_toggle", "--click-item", "expandableListView=15",
        "--click-item", "entryListView=Leave request", "--web-type", "Field1=Conference", "--web-type", "Field2=2", "--web-submit",
        "--click", "menu_toggle", "--click-item", "expandableListView=14", "--click", "UI_OK", "--click", "UI_OUTBOX");
      Assert.Contains("Submitted the page's form, which the page's script took", output);
      Assert.Contains("rows of entryListView: \"UI_TODAY UI_PROPERTY_LASTMODIFIED\" | \"Leave request", output);
      Assert.Empty(Server.State.Forms.Instances);
      Assert.DoesNotContain("Exception", output + error);
    }

    /// <summary>
    /// A team's task, reassigned from its row's overflow to another team picked in the reassign
    /// screen's team picker, goes to that team: the picker lists the teams, the task's
    /// own first, and takes the one tapped.
    /// </summary>
    [Fact]
    public void ATaskReassignedToTheTeamPickedGoesToThatTeam()
    {
      var definitions = Path.Combine(_dataFolder, "definitions.json");
      Directory.CreateDirectory(_dataFolder);
      File.WriteAllText(definitions, "{ \"teams\": [ { \"name\": \"Approvers\", \"members\": [ \"admin\" ], \"admins\": [ \"admin\" ] }, { \"name\": \"Reviewers\", \"members\": [ \"admin\" ] } ], " +
        "\"processes\": [ { \"name\": \"Leave request\", \"fields\": [ { \"name\": \"Reason\" } ], \"steps\": [ { \"name\": \"Approval\", \"user\": \"admin\", \"team\": \"Approvers\" } ] } ] }");
      StartServer(definitions, true);
      var (output, error) = Launch(SignInOptions("--click", "backImageButton", "--click-item", "expandableListView=3", "--click-item", "LayoutListing_ListView=0", "--web-type", "Field1=Holiday", "--web-submit",
        "--click-item", "expandableListView=UI_PENDING_TASKS", "--click", "UI_AVAILABLE", "--click", "ib_taskitem_overflow@Approval",
        "--click-item", "listView=UI_REASSIGN_TASK", "--click", "UI_TEAM", "--click", "formsReassignTeamButton", "--click-item", "listView=Reviewers", "--click", "confirm_button"));
      Assert.Contains("rows of listView: \"Approvers (UI_CURRENT_TEAM)\" | \"Reviewers\"", output);
      Assert.Equal("Reviewers", Server.State.Forms.Resumes.Single().ApproverTeams.Single().Name);
      Assert.DoesNotContain("Exception", output + error);
    }

    /// <summary>
    /// The search screen's template check box, tapped, turns the template search on (it toggled
    /// twice, through its binding and a toggle command); the chosen template's fields then show in
    /// the fields screen, and a value typed there finds only that template's entries holding it.
    /// </summary>
    [Fact]
    public void ATemplateSearchWithAFieldValueFindsOnlyThatTemplatesEntriesHoldingIt()
    {
      StartServerWithInvoices("Vendor", "FIELD_TYPE_STRING", new[] { "east1", "east2", "east3" }, ("east1", "Acme"), ("east2", "Bolt"));
      var (output, error) = Launch(SignInOptions("--click", "searchImageButton", "--type", "search_main_edittext=east", "--click", "Search Template",
        "--click", "UI_NO_TEMPLATE_ASSIGNED", "--click-item", "listview=Invoice", "--click", "UI_OK", "--click", "UI_FIELDS", "--type", "EditText@Vendor=Acme", "--back", "--click", "Search"));
      Assert.Contains("CreateSearchViewModel.TemplateSearchChecked: False -> True", output);
      Assert.Contains("rows of MvxListView: \"Vendor Acme\"", output);
      Assert.Contains("rows of lv_generic_listing: \"east1\"" + Environment.NewLine, output);
      Assert.DoesNotContain("Exception", output + error);
    }

    /// <summary>
    /// A task tapped in the pending task list (available to its user) opens its page (the list
    /// bound no item click).
    /// </summary>
    [Fact]
    public void ATaskTappedInThePendingTaskListOpensItsPage()
    {
      var definitions = Path.Combine(_dataFolder, "definitions.json");
      Directory.CreateDirectory(_dataFolder);
      File.WriteAllText(definitions, "{ \"processes\": [ { \"name\": \"Leave request\", \"fields\": [ { \"name\": \"Reason\" } ], \"steps\": [ { \"name\": \"Approval\", \"user\": \"admin\" } ] } ] }");
      StartServer(definitions, true);
      var (output, error) = Launch(SignInOptions("--click", "backImageButton", "--click-item", "expandableListView=3", "--click-item", "LayoutListing_ListView=0", "--web-type", "Field1=Holiday", "--web-submit",
        "--click-item", "expandableListView=UI_PENDING_TASKS", "--click", "UI_AVAILABLE", "--click-item", "tl_listView=1"));
      var tapped = output.IndexOf("Clicked row 1 of tl_listView", StringComparison.Ordinal);
      Assert.True(tapped > 0, output);
      Assert.Contains("Shown: activity MainActivity, fragment FormView, view model FormViewModel" + Environment.NewLine + "  screen: \"Approval\"", output.Substring(tapped));
      Assert.DoesNotContain("Exception", output + error);
    }

    /// <summary>
    /// The cloud sign-in, the cloud's host name mapped to the server stand-in by the
    /// device's network, goes through the app's cloud path (the callback page's script, region,
    /// user key, resources) to a session-key sign-in and the listing, whose document is shared
    /// securely.
    /// </summary>
    [Fact]
    public void TheCloudSignInShowsTheListingWhoseDocumentIsSharedSecurely()
    {
      var content = Path.Combine(_dataFolder, "content");
      Directory.CreateDirectory(content);
      File.WriteAllText(Path.Combine(content, "report.txt"), "first draft");
      StartServer(null, false, content);
      _environment["ANDROID_HOSTS"] = "app.cloud.example=" + ServerUrl.TrimEnd('/');
      var (output, error) = Launch("--click", "Sign in to cloud", "--web-type", "username=admin", "--web-type", "password=secret", "--web-submit",
        "--click", "OverFlowButtonBackground@report", "--click-item", "listView=Share", "--click-item", "listView=Secure share",
        "--type", "dialog_secure_share_email=ann@example.com", "--type", "dialog_secure_share_subject=The report", "--click", "Send");
      var submitted = output.IndexOf("Submitted the page's form", StringComparison.Ordinal);
      Assert.True(submitted > 0, output);
      Assert.Contains("Shown: activity MainActivity, fragment FolderListingView, view model FolderListingViewModel", output.Substring(submitted));
      Assert.Single(Server.State.AcsUserKeys);
      Assert.Contains("I/Toast: Secure Share link successfully shared", output);
      Assert.Equal("ann@example.com", Server.State.Shares.Single().Recipient);
      Assert.DoesNotContain("Exception", output + error);
    }

    /// <summary>
    /// With the cloud's file sharing off, the share menu after a cloud sign-in offers no secure
    /// share.
    /// </summary>
    [Fact]
    public void WithFileSharingOffTheShareMenuOffersNoSecureShare()
    {
      var content = Path.Combine(_dataFolder, "content");
      Directory.CreateDirectory(content);
      File.WriteAllText(Path.Combine(content, "report.txt"), "first draft");
      StartServer(null, false, content).Options.FileSharing = false;
      _environment["ANDROID_HOSTS"] = "app.cloud.example=" + ServerUrl.TrimEnd('/');
      var (output, error) = Launch("--click", "Sign in to cloud", "--web-type", "username=admin", "--web-type", "password=secret", "--web-submit",
        "--click", "OverFlowButtonBackground@report", "--click-item", "listView=Share");
      Assert.Contains("rows of listView: \"Send as email\" | \"Share Document\"", output);
      Assert.DoesNotContain("Exception", output + error);
    }

    /// <summary>
    /// On a device with an enrolled finger (ANDROID_FINGERPRINT=enrolled) the sign-in offers
    /// fingerprint sign-in; taken, with the terms accepted, the app asks for the finger: an unknown
    /// finger turns nothing on, the enrolled one turns it on.
    /// </summary>
    [Fact]
    public void SignInWithTheEnrolledFingerTurnsFingerprintSignInOn()
    {
      _environment["ANDROID_FINGERPRINT"] = "enrolled";
      var (output, error) = Launch(SignInOptions("--click", "UI_YES", "--click", "UI_ACCEPT", "--touch-sensor", "unknown", "--touch-sensor", "enrolled"));
      Assert.Contains("dialog MessageDialogView: \"UI_FINGERPRINT_TITLE\" \"UI_FINGERPRINT_OPTIN\" [UI_NO] [UI_YES]", output);
      var unknown = output.IndexOf("Touched the fingerprint reader with an unknown finger", StringComparison.Ordinal);
      var enrolled = output.IndexOf("Touched the fingerprint reader with the enrolled finger", StringComparison.Ordinal);
      var enabled = output.IndexOf("I/Toast: UI_FINGERPRINT_OPTION_ENABLE", StringComparison.Ordinal);
      Assert.True(unknown > 0 && enabled > unknown && enrolled > enabled, output);
      Assert.DoesNotContain("Exception", output + error);
    }

    /// <summary>
    /// A stroke drawn on the page in freehand mode is saved as a freehand annotation of its points
    /// in the page's coordinates (the screen has three pixels a point) with the stroke's end.
    /// </summary>
    [Fact]
    public void AStrokeDrawnInFreehandModeIsSavedAsAFreehandAnnotationOfItsPoints()
    {
      var content = Path.Combine(_dataFolder, "content");
      Directory.CreateDirectory(content);
      using (var bitmap = new SkiaSharp.SKBitmap(800, 1000))
      {
        bitmap.Erase(SkiaSharp.SKColors.White);
        using (var data = bitmap.Encode(SkiaSharp.SKEncodedImageFormat.Png, 100))
          File.WriteAllBytes(Path.Combine(content, "scan.png"), data.ToArray());
      }
      var definitions = Path.Combine(_dataFolder, "definitions.json");
      File.WriteAllText(definitions, "{ \"documentToolbar\": [ \"Freehand\" ] }");
      StartServer(definitions, false, content);
      var (output, error) = Launch(SignInOptions("--click-item", "LayoutListing_MvxExpandableListView=scan", "--click", "Freehand Button", "--draw", "TileView=120,90 180,130 240,200", "--click", "Save"));
      var annotation = Server.State.Repository("Repo1").Entries.Values.Single(e => e.Name == "scan").Annotations.Single();
      Assert.Equal("FreeHand", annotation.Type.ToString());
      Assert.Equal("[{\"X\":40,\"Y\":30},{\"X\":60,\"Y\":43},{\"X\":80,\"Y\":66},null]", annotation.MoreInfo["Points"].ToString(Newtonsoft.Json.Formatting.None));
      Assert.DoesNotContain("Exception", output + error);
    }

    /// <summary>
    /// The settings' third-party page (file:///android_asset/ThirdParty/copyrights.html) loads from
    /// the app's assets and shows its text.
    /// </summary>
    [Fact]
    public void TheThirdPartyPageShowsTheNoticesFromTheAppsAssets()
    {
      var (output, error) = Launch(SignInOptions("--click", "backImageButton", "--click", "settings", "--click", "UI_THIRD_PARTY"));
      Assert.Contains("fragment ThirdPartyView, view model ThirdPartyViewModel" + Environment.NewLine + "  screen: \"UI_THIRD_PARTY\" page \"Third-party software This app uses", output);
      Assert.DoesNotContain("Exception", output + error);
    }

    /// <summary>
    /// With the maps key in the sign-in reply and the Google web services' host on the server
    /// stand-in, an address typed on a document's geotag screen and searched finds the place of
    /// the definitions holding it; saved, the entry keeps its point and address.
    /// </summary>
    [Fact]
    public void AnAddressFoundByTheGeotagScreensSearchIsSavedAsTheEntrysPoint()
    {
      StartServerWithPlaces();
      _environment["ANDROID_LOCATION"] = "45.52,-122.68";
      var (output, error) = Launch(SignInOptions("--click", "report", "--click", "more_button", "--click", "UI_LOCATION", "--type", "search_text=Millikan", "--action", "search_text", "--click", "savebutton"));
      Assert.Contains("AddressViewModel.Address: null -> \"12725 SW Millikan Way, Beaverton, OR 97005\"", output);
      Assert.Contains("I/Toast: UI_LOCATION_SAVE_SUCCESS", output);
      var entry = Server.State.Repositories[0].Children(1).Single(e => e.Name == "report");
      Assert.Equal((45.4871, -122.8037), (entry.GeoPoint.Latitude, entry.GeoPoint.Longitude));
      Assert.Equal("12725 SW Millikan Way, Beaverton, OR 97005", entry.GeometryText);
      Assert.DoesNotContain("Exception", output + error);
    }

    /// <summary>
    /// The thumbnail of page 2 of a two-page document moves the pager there, which makes it the
    /// document's current page ("2 / 2"), so Rotate turns page 2 on the server.
    /// </summary>
    [Fact]
    public void TheThumbnailTappedMakesItsPageTheCurrentOneWhichRotateTurns()
    {
      var content = Path.Combine(_dataFolder, "content");
      Directory.CreateDirectory(content);
      using (var bitmap = new SkiaSharp.SKBitmap(400, 500))
      {
        bitmap.Erase(SkiaSharp.SKColors.White);
        using (var data = bitmap.Encode(SkiaSharp.SKEncodedImageFormat.Png, 100))
          File.WriteAllBytes(Path.Combine(content, "scan.png"), data.ToArray());
      }
      StartServer(null, false, content);
      var pages = Server.State.Repository("Repo1").Entries.Values.Single(e => e.Name == "scan").Pages;
      pages.Add(new RepositoryServer.Page { Image = pages[0].Image, ImageType = pages[0].ImageType, Width = 400, Height = 500 });
      var (output, error) = Launch(SignInOptions("--click-item", "LayoutListing_MvxExpandableListView=scan", "--click", "1 / 2", "--click-item", "thumbnailGridView=1", "--click", "more_button", "--click-item", "listView=UI_EDIT_LF_IMAGE", "--click", "Rotate"));
      Assert.Contains("DocumentViewModel.CurrentPageString: \"1 / 2\" -> \"2 / 2\"", output);
      Assert.Equal(new[] { 0, 90 }, pages.Select(p => p.Rotation));
      Assert.DoesNotContain("Exception", output + error);
    }

    /// <summary>
    /// A process already kept offline at sign-in (autoOffline), made offline again from its row's
    /// long press: the forced refresh drops the kept copy before it downloads the page again, so
    /// the download finishes and the progress dialog closes.
    /// </summary>
    [Fact]
    public void AFormKeptOfflineAtSignInIsMadeOfflineAgainFromItsLongPress()
    {
      var definitions = Path.Combine(_dataFolder, "definitions.json");
      Directory.CreateDirectory(_dataFolder);
      File.WriteAllText(definitions, "{ \"processes\": [ { \"name\": \"Leave request\", \"autoOffline\": true, \"fields\": [ { \"name\": \"Days\", \"type\": \"number\" } ] } ] }");
      StartServer(definitions, true, null, "10.2");
      var (output, error) = Launch(SignInOptions("--click", "backImageButton", "--click-item", "expandableListView=UI_ALL_BP", "--back",
        "--long-click-item", "LayoutListing_ListView=Leave request", "--click-item", "listView=UI_MAKE_OFFLINE", "--click", "UI_DEVICE"));
      var made = output.IndexOf("Clicked row 0 of listView", StringComparison.Ordinal);
      Assert.True(made > 0 && output.IndexOf("Form Leave request 1 async download success", StringComparison.Ordinal) < made, output);
      Assert.Contains("I/Toast: MSG_FORM_OFFLINE_DONE", output.Substring(made));
      Assert.EndsWith("Shown: activity MainActivity, fragment FormListingView, view model FormListingViewModel" + Environment.NewLine + "  screen: \"UI_ALL_BP\"" + Environment.NewLine + "  rows of LayoutListing_ListView: \"Leave request\"", output.TrimEnd());
      Assert.DoesNotContain("Exception", output + error);
    }

    /// <summary>
    /// An electronic text document's screen keeps one text preview however often it is laid out
    /// or its electronic file is picked: after the view switch is opened and closed, then
    /// UI_ELECTRONIC_FILE picked in it twice, the UI_EDOC_PREVIEW text shows once (the edoc view
    /// added another preview on each layout pass and each pick).
    /// </summary>
    [Fact]
    public void ATextDocumentsPreviewShowsOnceAfterFurtherSteps()
    {
      var content = Path.Combine(_dataFolder, "content");
      Directory.CreateDirectory(content);
      File.WriteAllText(Path.Combine(content, "memo.txt"), "Quarterly budget notes");
      StartServer(null, false, content);
      var (output, error) = Launch(SignInOptions("--click-item", "LayoutListing_MvxExpandableListView=memo", "--click", "UI_SWITCH_VIEW", "--back", "--click", "UI_SWITCH_VIEW", "--click-item", "listView=UI_ELECTRONIC_FILE", "--click", "UI_SWITCH_VIEW", "--click-item", "listView=UI_ELECTRONIC_FILE"));
      var last = output.Substring(output.LastIndexOf("Clicked row 0 of listView", StringComparison.Ordinal));
      Assert.Contains("screen: titleEditText=\"memo\" [UI_SWITCH_VIEW] \"UI_EDOC_PREVIEW\" \"Quarterly budget notes\" \"UI_DOC_NO_PAGES\"", last);
      Assert.DoesNotContain("Exception", output + error);
    }

    /// <summary>
    /// Signed out from the menu, the welcome-back screen offers the repository of the last sign-in;
    /// the password typed there signs back in to it and shows the listing.
    /// </summary>
    [Fact]
    public void SignedOutTheWelcomeBackScreenSignsBackInToTheLastRepository()
    {
      var content = Path.Combine(_dataFolder, "content");
      Directory.CreateDirectory(content);
      File.WriteAllText(Path.Combine(content, "memo.txt"), "Memo");
      StartServer(null, false, content);
      var (output, error) = Launch(SignInOptions("--click", "backImageButton", "--click", "logout", "--click", "UI_OK", "--type", "etPassword=secret", "--click", "btn_login"));
      var signedOut = output.IndexOf("Clicked UI_OK", StringComparison.Ordinal);
      Assert.True(signedOut > 0, output);
      Assert.Contains("\"UI_WELCOME_BACK,\" \"Repository: Repo1\" etUsername=\"admin\" etPassword=\"\"", output.Substring(signedOut));
      var signedIn = output.Substring(output.IndexOf("Clicked btn_login", signedOut, StringComparison.Ordinal));
      Assert.Contains("Shown: activity MainActivity, fragment FolderListingView", signedIn);
      Assert.Contains("\"memo UI_DATE_", signedIn);
      Assert.DoesNotContain("Exception", output + error);
    }

    /// <summary>
    /// A template and its field values saved in the Fields screen reach the server, the start
    /// ends well after the save (the closed screen's list builds no rows), and a new start reads
    /// them back in the Fields screen.
    /// </summary>
    [Fact]
    public void TemplateValuesSavedInTheFieldsScreenAreReadBackInANewStart()
    {
      var content = Path.Combine(_dataFolder, "content");
      Directory.CreateDirectory(content);
      File.WriteAllText(Path.Combine(content, "memo.txt"), "Memo");
      var definitions = Path.Combine(_dataFolder, "definitions.json");
      File.WriteAllText(definitions, "{ \"templates\": [ { \"name\": \"Invoice\", \"fields\": [ { \"name\": \"Vendor\", \"type\": \"FIELD_TYPE_STRING\" } ] } ] }");
      StartServer(definitions, false, content);
      var fields = new[] { "--click", "OverFlowButtonBackground@memo", "--click-item", "listView=UI_METADATA", "--click", "UI_TEMPLATE" };
      var (output, error) = Launch(SignInOptions(fields.Concat(new[] { "--click-item", "Fields_mobile_android_exclude_rv=0", "--click-item", "listview=Invoice", "--click", "UI_OK",
        "--type", "EditText@Vendor=Acme", "--click", "fields_save_button" }).ToArray()));
      Assert.Contains("I/Toast: MSG_SAVE_METADATA", output);
      Assert.DoesNotContain("Exception", output + error);
      (output, error) = Launch(fields);
      Assert.Contains("rows of Fields_mobile_android_exclude_rv: \"UI_TEMPLATE Invoice\" | \"UI_TEMPLATE\" | \"Vendor Acme\"", output);
      Assert.DoesNotContain("Exception", output + error);
    }

    /// <summary>
    /// Signed out of the one repository, the welcome-back screen's Change then Confirm shows
    /// that repository with an empty password, which signs back in to the listing.
    /// </summary>
    [Fact]
    public void SignedOutChangeConfirmsTheShownRepositoryAndSignsBackIn()
    {
      var (output, error) = Launch(SignInOptions("--click", "backImageButton", "--click", "logout", "--click", "UI_OK", "--click", "UI_CHANGE_REPO_FORMS", "--click", "UI_CONFIRM", "--type", "etPassword=secret", "--click", "btn_login"));
      var confirmed = output.IndexOf("Clicked UI_CONFIRM", StringComparison.Ordinal);
      Assert.True(confirmed > 0, output);
      Assert.Contains("\"Repository: Repo1\" etUsername=\"admin\" etPassword=\"\"", output.Substring(confirmed));
      Assert.Contains("Shown: activity MainActivity, fragment FolderListingView", output.Substring(output.IndexOf("Clicked btn_login", confirmed, StringComparison.Ordinal)));
      Assert.DoesNotContain("Exception", output + error);
    }

    /// <summary>
    /// Signed out of Repo2, the second of two repositories, Back from Change's picker returns to
    /// the welcome-back screen still showing Repo2, and the password signs back in to Repo2, as
    /// the side menu's first row shows.
    /// </summary>
    [Fact]
    public void SignedOutBackFromChangeSignsBackIn()
    {
      Server.State.Repositories.Add(new RepositoryServer.Repository("Repo2"));
      var (output, error) = Launch("--type", "etServer=localhost:" + Server.Port, "--click", "btn_login", "--click", "UI_CHANGE_REPO_FORMS", "--click", "repoPicker", "--click-item", "listView=Repo2", "--click", "UI_CONFIRM",
        "--type", "etUsername=admin", "--type", "etPassword=secret", "--click", "btn_login", "--click", "backImageButton", "--click", "logout", "--click", "UI_OK",
        "--click", "UI_CHANGE_REPO_FORMS", "--back", "--type", "etPassword=secret", "--click", "btn_login", "--click", "backImageButton");
      var back = output.IndexOf("Pressed back", StringComparison.Ordinal);
      Assert.True(back > 0, output);
      Assert.Contains("CurrentStage: RepoFormsSelect -> CredentialInputReturning", output.Substring(back));
      Assert.Contains("\"Repository: Repo2\" etUsername=\"admin\" etPassword=\"\"", output.Substring(back));
      var signedIn = output.Substring(output.IndexOf("Clicked btn_login", back, StringComparison.Ordinal));
      Assert.Contains("Shown: activity MainActivity, fragment FolderListingView", signedIn);
      Assert.Contains("rows of expandableListView: \"Repo2 UI_CHANGE\"", signedIn);
      Assert.DoesNotContain("Exception", output + error);
    }

    /// <summary>
    /// On the geotag screen opened from a document's overview, a long press on the map at a point
    /// near the device looks up that point's address (the geocoding stand-in's reverse look-up);
    /// saved, the entry keeps the point and address, which the overview then shows. The
    /// device's locale writes decimal commas, which the look-up's point must not take.
    /// </summary>
    [Fact]
    public void ALongPressOnTheGeotagScreensMapSavesThatPointWithItsAddress()
    {
      StartServerWithPlaces();
      _environment["ANDROID_LOCATION"] = "45.488,-122.805";
      _environment["LC_ALL"] = "de_DE.UTF-8";
      var (output, error) = Launch(SignInOptions("--click", "OverFlowButtonBackground@report", "--click-item", "listView=UI_METADATA", "--click", "UI_GEO_NA",
        "--long-click", "map@45.4875,-122.8031", "--click", "savebutton"));
      var pressed = output.IndexOf("Long-pressed map at 45.4875,-122.8031", StringComparison.Ordinal);
      Assert.True(pressed > 0, output);
      Assert.Contains("AddressViewModel.Address: null -> \"12725 SW Millikan Way, Beaverton, OR 97005\"", output.Substring(pressed));
      Assert.Contains("I/Toast: UI_LOCATION_SAVE_SUCCESS", output.Substring(pressed));
      var entry = Server.State.Repositories[0].Children(1).Single(e => e.Name == "report");
      Assert.Equal((45.4875, -122.8031), (entry.GeoPoint.Latitude, entry.GeoPoint.Longitude));
      Assert.Equal("12725 SW Millikan Way, Beaverton, OR 97005", entry.GeometryText);
      Assert.Contains("\"UI_LOCATION\" \"12725 SW Millikan Way, Beaverton, OR 97005\" \"UI_OPEN_IN_MAP\"", output.Substring(output.IndexOf("Clicked savebutton", pressed, StringComparison.Ordinal)));
      Assert.DoesNotContain("Exception", output + error);
    }

    /// <summary>
    /// The map screen shows the entry geotagged near the device and the search circle around the
    /// device, of the screen's radius (5 miles), which its binding sets before the map is handed to
    /// the app.
    /// </summary>
    [Fact]
    public void TheMapScreenShowsTheSearchCircleAroundTheDevice()
    {
      var content = Path.Combine(_dataFolder, "content");
      Directory.CreateDirectory(content);
      File.WriteAllText(Path.Combine(content, "report.txt"), "report");
      StartServer(null, false, content);
      Server.State.Repositories[0].Children(1).Single(e => e.Name == "report").GeoPoint = new RepositoryServer.GeoPoint { Latitude = 45.4875, Longitude = -122.8031 };
      _environment["ANDROID_LOCATION"] = "45.488,-122.805";
      var (output, error) = Launch(SignInOptions("--click", "backImageButton", "--click-item", "expandableListView=UI_MAP"));
      Assert.Contains("map map: pins 45.4875,-122.8031; circle 45.488,-122.805 radius 8046.7 m", output);
      Assert.DoesNotContain("Exception", output + error);
    }

    /// <summary>
    /// A briefcase exported under a name the device's Downloads already holds asks to rename it;
    /// cancelled, the renamed briefcase is neither written nor shared.
    /// </summary>
    [Fact]
    public void ABriefcaseExportWhoseRenameIsCancelledIsNeitherWrittenNorShared()
    {
      var content = Path.Combine(_dataFolder, "content");
      Directory.CreateDirectory(content);
      File.WriteAllText(Path.Combine(content, "report.txt"), "report");
      StartServer(null, false, content);
      var downloads = Path.Combine(_dataFolder, "sdcard", "Download");
      Directory.CreateDirectory(downloads);
      File.WriteAllText(Path.Combine(downloads, "report.lfb"), "an earlier export");
      var (output, error) = Launch(SignInOptions("--click", "OverFlowButtonBackground@report", "--click-item", "listView=UI_EXPORTBRIEFCASE", "--click", "UI_OK", "--click", "UI_CANCEL"));
      var cancelled = output.IndexOf("Clicked UI_CANCEL", StringComparison.Ordinal);
      Assert.True(cancelled > 0 && output.LastIndexOf("report.lfb already exists", cancelled, StringComparison.Ordinal) > 0, output);
      Assert.DoesNotContain("rows of ListView: \"Email\"", output.Substring(cancelled));
      Assert.Equal(new[] { "report.lfb" }, Directory.GetFiles(downloads).Select(Path.GetFileName));
      Assert.DoesNotContain("Exception", output + error);
    }

    /// <summary>
    /// A document another user than admin uploads shows that user as its creator on its properties
    /// screen (the server stand-in created documents with the default creator, admin).
    /// </summary>
    [Fact]
    public void AnUploadedDocumentsPropertiesShowTheUserWhoUploadedItAsItsCreator()
    {
      var files = Path.Combine(_dataFolder, "files");
      Directory.CreateDirectory(files);
      File.WriteAllText(Path.Combine(files, "budget.txt"), "Budget 2027");
      Server.State.Users["anna"] = new RepositoryServer.User { Name = "anna", Password = "pw2", Sid = "S-1-5-21-1001" };
      _environment["ANDROID_FILES_DIR"] = files;
      var (output, error) = Launch("--type", "etServer=localhost:" + Server.Port, "--click", "btn_login", "--type", "etUsername=anna", "--type", "etPassword=pw2", "--click", "btn_login",
        "--click", "addImageButton", "--click", "imgAddToRepo", "--click-item", "ListView=budget.txt", "--click", "imageButton_save", "--click-item", "LayoutListing_MvxExpandableListView=budget.txt", "--click", "infobutton");
      Assert.Contains("\"UI_PROPERTY_CREATED_BY anna\"", output.Substring(output.LastIndexOf("Clicked infobutton", StringComparison.Ordinal)));
      Assert.DoesNotContain("Exception", output + error);
    }

    /// <summary>
    /// A number field's row in the search screen's fields list takes its option and number (the
    /// row showed only a text box bound to the value, which number fields leave unused): Amount
    /// more than 110 finds only the documents whose Amount is above it.
    /// </summary>
    [Fact]
    public void ANumberFieldsMoreThanCriterionFindsOnlyTheDocumentsAboveIt()
    {
      StartServerWithInvoices("Amount", "FIELD_TYPE_NUMBER", new[] { "alpha", "beta", "gamma" }, ("alpha", "100"), ("beta", "120"), ("gamma", "150"));
      var (output, error) = Launch(SignInOptions("--click", "searchImageButton", "--click", "Search Template", "--click", "UI_NO_TEMPLATE_ASSIGNED", "--click-item", "listview=Invoice",
        "--click", "UI_OK", "--click", "UI_FIELDS", "--click", "Number exactly@Amount", "--click-item", "listView=Number more than", "--type", "searchNumber1@Amount=110", "--back", "--click", "Search"));
      Assert.Contains("rows of MvxListView: \"Amount Number more than 110\"", output);
      Assert.Contains("rows of lv_generic_listing: \"beta\" | \"gamma\"" + Environment.NewLine, output);
      Assert.DoesNotContain("Exception", output + error);
    }

    private RepositoryServer.Server _server;
    private readonly System.Collections.Generic.Dictionary<string, string> _environment = new System.Collections.Generic.Dictionary<string, string>();

    /// <summary>The server stand-in in the test process (user admin, password secret, repository Repo1), started on first use.</summary>
    private RepositoryServer.Server Server => _server ?? StartServer(null, false);

    private RepositoryServer.Server StartServer(string definitions, bool forms, string content = null, string formsVersion = "11.0")
    {
      var options = new RepositoryServer.ServerOptions { Port = 0, Definitions = definitions, Forms = forms, Content = content, FormsVersion = formsVersion };
      options.Users["admin"] = "secret";
      options.Repositories.Add("Repo1");
      _server = new RepositoryServer.Server(options);
      _server.Start();
      return _server;
    }

    private string ServerUrl => "http://localhost:" + Server.Port + "/";

    /// <summary>
    /// The server stand-in with a text document of each name and the template Invoice of one field;
    /// the documents given a value hold Invoice with that value.
    /// </summary>
    private void StartServerWithInvoices(string field, string type, string[] names, params (string Name, string Value)[] values)
    {
      var content = Path.Combine(_dataFolder, "content");
      Directory.CreateDirectory(content);
      foreach (var name in names)
      {
        File.WriteAllText(Path.Combine(content, name + ".txt"), name);
      }
      var definitions = Path.Combine(_dataFolder, "definitions.json");
      File.WriteAllText(definitions, "{ \"templates\": [ { \"name\": \"Invoice\", \"fields\": [ { \"name\": \"" + field + "\", \"type\": \"" + type + "\" } ] } ] }");
      StartServer(definitions, false, content);
      foreach (var (name, value) in values)
      {
        var entry = Server.State.Repositories[0].Children(1).Single(e => e.Name == name);
        entry.TemplateId = 1;
        entry.FieldValues[1] = new System.Collections.Generic.List<string> { value };
      }
    }

    /// <summary>
    /// The server stand-in with the text document report, the places Portland and Beaverton City
    /// Hall, the maps key in the sign-in reply and the Google web services' host on it.
    /// </summary>
    private void StartServerWithPlaces()
    {
      var content = Path.Combine(_dataFolder, "content");
      Directory.CreateDirectory(content);
      File.WriteAllText(Path.Combine(content, "report.txt"), "report");
      var definitions = Path.Combine(_dataFolder, "definitions.json");
      File.WriteAllText(definitions, "{ \"places\": [ { \"name\": \"Portland City Hall\", \"address\": [ \"1221 SW 4th Ave\", \"Portland, OR 97204\" ], \"latitude\": 45.5152, \"longitude\": -122.6784 },"
        + " { \"name\": \"Beaverton City Hall\", \"address\": [ \"12725 SW Millikan Way\", \"Beaverton, OR 97005\" ], \"latitude\": 45.4871, \"longitude\": -122.8037 } ] }");
      StartServer(definitions, false, content).Options.MapsKey = "key1";
      _environment["ANDROID_HOSTS"] = "maps.googleapis.com=" + ServerUrl;
    }

    /// <summary>Signing in on the sign-in screen as the README does, then the further options.</summary>
    private string[] SignInOptions(params string[] then)
    {
      return new[] { "--type", "etServer=localhost:" + Server.Port, "--click", "btn_login", "--type", "etUsername=admin", "--type", "etPassword=secret", "--click", "btn_login" }.Concat(then).ToArray();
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
      foreach (var variable in _environment)
      {
        start.Environment[variable.Key] = variable.Value;
      }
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
      _server?.Dispose();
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
