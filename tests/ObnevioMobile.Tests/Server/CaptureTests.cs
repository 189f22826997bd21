/*
 * Runs capture flows end to end against the repository server that ServerAppTest starts. Camera
 * pictures and gallery photos become paged documents; shared files, notes, recordings and
 * cloud-drive picks become electronic documents. The file also covers briefcase imports, pausing
 * the uploads list, and offline copies. Most flows end in SaveNewDocument, which polls
 * Server.State under its lock until the entry has the expected pages and file and is unlocked,
 * then waits for the screen to close and the uploads to finish. Screens are found in Shown by
 * skipping the entries counted before a command.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using MvvmCross;
using MvvmCross.Plugin.File;
using MvvmCross.Plugin.Location;
using MvvmCross.Plugin.WebBrowser;
using Obnevio.Mobile.Core.Model.BusinessLayer.Gallery;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Operation;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Document;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Core.ViewModel.Login;
using Obnevio.Mobile.Core.ViewModel.Upload;
using Obnevio.Mobile.Droid.Util;
using ObnevioMobile.Tests.Core;
using SkiaSharp;
using Xunit;
using LocalFileType = Obnevio.Mobile.Core.Model.BusinessLayer.Offline.LocalFileType;
using OfflineEntry = Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.OfflineEntry;

namespace ObnevioMobile.Tests.Server
{
  /// <summary>New documents, imports, uploads and offline copies against the server stand-in.</summary>
  public class CaptureTests : ServerAppTest
  {
    /// <summary>The device services the Android setup registers on these jobs' path: 002's own gallery proxy on the Android stand-in, a location watcher without a fix.</summary>
    public CaptureTests()
    {
      Mvx.IoCProvider.RegisterSingleton<IGalleryProxy>(new GalleryProxy());
      // A location watcher double with no answers, so captures carry no location fix.
      Mvx.IoCProvider.RegisterSingleton<IMvxLocationWatcher>(PlatformDouble.Create<IMvxLocationWatcher>(null));
      // A real image processing util, which the profile's compression check below depends on.
      Mvx.IoCProvider.RegisterSingleton<IImageProcessingUtil>(new ImageProcessingUtil());
      Mvx.IoCProvider.RegisterSingleton<MvvmCross.Platforms.Android.IMvxAndroidGlobals>(PlatformDouble.Create<MvvmCross.Platforms.Android.IMvxAndroidGlobals>(new Dictionary<string, Func<object[], object>> { { "get_ApplicationContext", a => Android.App.Application.Context } }));
      Mvx.IoCProvider.RegisterSingleton<IAbsoluteFileStore>(new AbsoluteFileStore());
      Mvx.IoCProvider.RegisterSingleton<IFileSystemUtil>(new FileSystemUtil());
      // The Android project's screen lookup, with no activity on top.
      Mvx.IoCProvider.RegisterSingleton<IViewModelUtil>(PlatformDouble.Create<IViewModelUtil>(new Dictionary<string, Func<object[], object>> { { "ShouldShowEntry", a => true } }, quiet: true));
    }

    /// <summary>A plain JPEG frame as the camera delivers it.</summary>
    private static byte[] Jpeg(int width, int height)
    {
      using (var bitmap = new SKBitmap(width, height))
      {
        // The bitmap is painted white before it is encoded at quality 80, so each call returns a
        // real frame of the requested size.
        bitmap.Erase(SKColors.White);
        using (var image = SKImage.FromBitmap(bitmap))
        using (var data = image.Encode(SKEncodedImageFormat.Jpeg, 80))
          return data.ToArray();
      }
    }

    private RepositoryServer.Entry ServerEntry(string name)
    {
      // The server thread also changes this state, so reads take its lock; Children(1) returns the
      // root's children.
      lock (Server.State)
        return Server.State.Repositories[0].Children(1).FirstOrDefault(e => e.Name == name);
    }

    [Fact]
    public void TwoPicturesTakenAndConfirmedBecomeATwoPageDocument()
    {
      var listing = Assert.IsType<FolderListingViewModel>(SignIn());
      WaitUntil(() => listing.Initialized);
      // The list ignores a command within half a second of the last one (or of its making).
      Thread.Sleep(600);

      listing.NewCameraCommand.Execute(null);
      WaitUntil(() => ShownLast<CameraViewModel>() != null, 5);
      var camera = ShownLast<CameraViewModel>();
      var frame = Jpeg(640, 480);
      // Two frames: a landscape frame and then a portrait frame passed with 90.
      camera.SavePicture(frame, 0, 0).GetAwaiter().GetResult();
      camera.SavePicture(Jpeg(480, 640), 90, 0).GetAwaiter().GetResult();
      camera.ConfirmCommand.Execute(null);

      // A stored profile picked in the profile screen and saved there is the document's: its high
      // compression re-encodes the upright page, which is otherwise sent as taken.
      WaitUntil(() => ShownLast<NewDocumentViewModel>() != null);
      var newDocument = ShownLast<NewDocumentViewModel>();
      newDocument.ProfileCommand.Execute(null);
      WaitUntil(() => ShownLast<ProcessingProfileViewModel>() != null);
      var profiles = ShownLast<ProcessingProfileViewModel>();
      // The profile fetched by this id supplies the name that the picker answer below selects.
      var overCell = Mvx.IoCProvider.Resolve<IProcessingProfileManager>().GetProfile(5);
      // Answers the profile list picker with the index of the item whose text matches that
      // profile's name.
      Dialogs.Answer<TextDetailListPickerDialogViewModel>(d => new ListPickerDialogResult<TextDetailListPickerDialogItem> { SelectedIndex = d.Items.FindIndex(i => i.ItemText == overCell.Name) });
      profiles.ShowProfileListCommand.Execute(null);
      profiles.SaveCommand.Execute(null);
      Assert.Equal(overCell.Name, newDocument.ProfileName);

      var document = SaveNewDocument(newDocument, "Receipt", 2);
      // The page widths match the frames' own widths, 640 and then 480.
      Assert.Equal(new[] { 640, 480 }, document.Pages.Select(p => p.Width));
      // The stored first page differs from the frame that was sent, because the profile's
      // compression re-encoded it.
      Assert.NotEqual(frame, document.Pages[0].Image);
    }

    /// <summary>Names the new document, saves it and waits until the server holds it with the pages and unlocked.</summary>
    private RepositoryServer.Entry SaveNewDocument(string name, int pages, bool edoc = false)
    {
      // Only screens shown from the one just before this count onward are searched; when the count
      // is 0, Skip(-1) skips nothing.
      int shown = Shown.Count;
      WaitUntil(() => Shown.Skip(shown - 1).OfType<NewDocumentViewModel>().Any());
      var newDocument = Shown.Skip(shown - 1).OfType<NewDocumentViewModel>().Last();
      return SaveNewDocument(newDocument, name, pages, edoc);
    }

    private RepositoryServer.Entry SaveNewDocument(NewDocumentViewModel newDocument, string name, int pages, bool edoc = false)
    {
      newDocument.DocumentName = name;
      newDocument.SaveCommand.Execute(null);
      // With edoc true the entry needs an electronic file and zero pages; with edoc false it needs
      // the pages and no file. In both cases it must also be unlocked.
      WaitUntil(() => ServerEntry(name)?.Pages.Count == pages && (ServerEntry(name).Edoc != null) == edoc && ServerEntry(name).LockedBy == null, 60);
      // The app ends its own part too: the screen closes, the uploads list marks the upload done
      // and, a second later, the next shared file is taken.
      WaitUntil(() => newDocument.IsClosing && Mvx.IoCProvider.Resolve<IUploadQueueManager>().Uploads.Values.All(u => u.Completed));
      // Covers the one-second delay before the next shared file is taken, so that step ends inside
      // this call rather than in the caller's next step.
      Thread.Sleep(1500);
      return ServerEntry(name);
    }

    [Fact]
    public void TwoPhotosPickedFromTheGalleryBecomeATwoPageDocument()
    {
      var pictures = Path.Combine(Folder, "pictures", "Camera");
      Directory.CreateDirectory(pictures);
      File.WriteAllBytes(Path.Combine(pictures, "a.jpg"), Jpeg(300, 200));
      File.WriteAllBytes(Path.Combine(pictures, "b.jpg"), Jpeg(200, 300));
      File.WriteAllBytes(Path.Combine(pictures, "c.jpg"), Jpeg(100, 100));
      // The album list below finds one album, named after the Camera folder under this directory;
      // the variable is cleared in finally.
      Environment.SetEnvironmentVariable("ANDROID_PICTURES_DIR", Path.GetDirectoryName(pictures));
      try
      {
        var listing = Assert.IsType<FolderListingViewModel>(SignIn());
        WaitUntil(() => listing.Initialized);
        Thread.Sleep(600);

        listing.NewPhotoCommand.Execute(null);
        WaitUntil(() => ShownLast<AlbumListViewModel>()?.Albums?.Count == 1);
        var album = ShownLast<AlbumListViewModel>().Albums[0];
        Assert.Equal("Camera", album.Name);
        ShownLast<AlbumListViewModel>().AlbumClickedCommand.Execute(album);
        WaitUntil(() => ShownLast<PhotoListViewModel>()?.Photos?.Count == 3);
        var photos = ShownLast<PhotoListViewModel>().Photos;
        photos.First(p => p.Photo.Name == "a.jpg").IsSelected = true;
        // c.jpg stays unselected, so the document gets two pages.
        photos.First(p => p.Photo.Name == "b.jpg").IsSelected = true;
        ShownLast<PhotoListViewModel>().ConfirmCommand.Execute(null);

        var document = SaveNewDocument("Holiday", 2);
        // Ordered by page id, the widths are 300 from a.jpg and 200 from b.jpg; c.jpg's width of
        // 100 is absent.
        Assert.Equal(new[] { 300, 200 }, document.Pages.OrderBy(p => p.Id).Select(p => p.Width));
      }
      finally
      {
        Environment.SetEnvironmentVariable("ANDROID_PICTURES_DIR", null);
      }
    }
  
    [Fact]
    public void ASharedTextFileANoteAndARecordingBecomeElectronicDocuments()
    {
      var listing = Assert.IsType<FolderListingViewModel>(SignIn());
      WaitUntil(() => listing.Initialized);
      var shared = Path.Combine(Folder, "minutes.txt");
      File.WriteAllText(Path.Combine(Folder, "minutes.txt"), "Minutes of the meeting");

      // What UrlView queues for a SEND intent with a file: URI.
      int before = Shown.Count;
      // Queuing hands the import to UrlViewModel, which opens the new-document screen that
      // SaveNewDocument waits for.
      UrlViewModel.Queue(new ImportEdocContext
      {
        Type = ImportContextType.Edoc,
        Path = "file://" + shared,
        FileBytes = File.ReadAllBytes(shared),
        MimeType = "text/plain",
        SuggestedFileName = "minutes.txt",
      });
      // An electronic document with no pages, holding the file's bytes.
      var document = SaveNewDocument("Minutes", 0, true);
      Assert.Equal("Minutes of the meeting", System.Text.Encoding.UTF8.GetString(document.Edoc));
      // The extension comes from the suggested file name.
      Assert.Equal("txt", document.Extension);

      // Waits past the half second in which the listing ignores a new command.
      Thread.Sleep(600);
      before = Shown.Count;
      listing.NewNoteCommand.Execute(null);
      WaitUntil(() => Shown.Skip(before).OfType<NewDocumentViewModel>().Any());
      var note = Shown.Skip(before).OfType<NewDocumentViewModel>().Last();
      // The user has seen the once-per-install warning that a saved note is read-only.
      Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.HasShownReadOnlyTextDocWarning = true;
      // The note editor hands on its text as RTF, as NewDocumentView does.
      note.GetRtfStringAction = () => System.Threading.Tasks.Task.FromResult(@"{\rtf1\ansi Call back}");
      // The RTF text handed over by the note is stored as the document's file.
      document = SaveNewDocument(note, "Call", 0, true);
      Assert.Equal("rtf", document.Extension);
      Assert.Contains("Call back", System.Text.Encoding.UTF8.GetString(document.Edoc));

      // A recording: what the recorder dialog view hands back when its recording stops.
      Thread.Sleep(600);
      // The recorder's output file, holding only the six-byte AMR header.
      var recording = Path.Combine(Folder, "Recording_20261214_090000.amr");
      File.WriteAllBytes(recording, System.Text.Encoding.ASCII.GetBytes("#!AMR\n"));
      Dialogs.Answer<AudioRecorderDialogViewModel>(d => new AudioRecorderDialogResult { Path = recording, Filename = Path.GetFileName(recording), Extension = "amr", MimeType = "audio/amr" });
      before = Shown.Count;
      listing.NewAudioCommand.Execute(null);
      WaitUntil(() => Shown.Skip(before).OfType<NewDocumentViewModel>().Any());
      document = SaveNewDocument(Shown.Skip(before).OfType<NewDocumentViewModel>().Last(), "Voice memo", 0, true);
      Assert.Equal("amr", document.Extension);
      // The stored file holds exactly the recorded bytes.
      Assert.Equal(File.ReadAllBytes(recording), document.Edoc);
    }
  
    [Fact]
    public void FilesChosenInACloudDriveBecomeElectronicDocuments()
    {
      var definitions = Path.Combine(Folder, "definitions.json");
      // The server's cloud drive lists two text files, and the test picks report.txt.
      File.WriteAllText(definitions, "{\"cloudDrives\": {\"OneDrive\": [{\"name\": \"report.txt\", \"text\": \"Quarterly report\"}, {\"name\": \"plan.txt\", \"text\": \"Plan\"}]}}");
      // Restarts the server with these definitions, so its browse page knows the drive's files.
      StartServer(definitions);
      string browsePage = null;
      // The browser double records the page URL instead of opening it.
      Mvx.IoCProvider.RegisterSingleton<IMvxWebBrowserTask>(PlatformDouble.Create<IMvxWebBrowserTask>(new Dictionary<string, Func<object[], object>> { { "ShowWebPage", a => browsePage = (string)a[0] } }));
      var listing = Assert.IsType<FolderListingViewModel>(SignIn());
      WaitUntil(() => listing.Initialized);
      Thread.Sleep(600);

      listing.NewOneDriveCommand.Execute(null);
      WaitUntil(() => browsePage != null);
      // The browser and the drive: the page lists the drive's files; the user picks one, the
      // drive hands it to the upload link and the browser opens the return link.
      using (var browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
      {
        var page = browser.GetStringAsync(browsePage).GetAwaiter().GetResult();
        Assert.Contains("plan.txt", page);
        var query = System.Web.HttpUtility.ParseQueryString(new Uri(browsePage).Query);
        // Posts the pick the way the drive page's form would, echoing back the UploadLink and
        // ReturnLink taken from the page's query.
        var reply = browser.PostAsync(browsePage, new FormUrlEncodedContent(new Dictionary<string, string> { ["UploadLink"] = query["UploadLink"], ["ReturnLink"] = query["ReturnLink"], ["file"] = "report.txt" })).GetAwaiter().GetResult();
        Assert.StartsWith("lfmobile://CISUpload/", reply.Headers.Location.OriginalString);
        // Hands the return link to the app, as its custom URL handler would.
        new UrlViewModel().ProcessCustomUrl(reply.Headers.Location.OriginalString);
      }

      var document = SaveNewDocument("Report", 0, true);
      Assert.Equal("Quarterly report", System.Text.Encoding.UTF8.GetString(document.Edoc));
      // Once the file is in, no external import is left pending on the server.
      lock (Server.State)
        Assert.Empty(Server.State.ExternalImports);
    }
  
    [Fact]
    public void ABriefcaseImportedIntoAFolderAddsItsFiles()
    {
      // The target folder chosen in the briefcase dialog below.
      Directory.CreateDirectory(Path.Combine(Content, "Imports"));
      var listing = Assert.IsType<FolderListingViewModel>(SignIn());
      WaitUntil(() => listing.Initialized);
      var package = new MemoryStream();
      // leaveOpen keeps the MemoryStream open after the archive is disposed; disposing the archive
      // writes out the whole zip, so the bytes are read only after this block.
      using (var zip = new System.IO.Compression.ZipArchive(package, System.IO.Compression.ZipArchiveMode.Create, true))
      {
        using (var writer = new StreamWriter(zip.CreateEntry("letter.txt").Open()))
          writer.Write("Dear reader");
        // An entry in a subfolder, which the import recreates as a Scans folder, asserted below.
        using (var image = zip.CreateEntry("Scans/page.jpg").Open())
          image.Write(Jpeg(50, 70));
      }
      var file = Path.Combine(Folder, "docs.lfb");
      File.WriteAllBytes(file, package.ToArray());
      int imports;
      // The folder's server id, read under the lock, becomes the briefcase's parent.
      lock (Server.State)
        imports = Server.State.Repositories[0].Children(1).Single(e => e.Name == "Imports").Id;
      // The user picks the folder in the briefcase dialog.
      Dialogs.Answer<BriefCasePropertyDialogViewModel>(d => { d.Property.ParentFolderID = imports; return d.Property; });

      // What UrlView queues for a shared .lfb file.
      UrlViewModel.Queue(new ImportEdocContext
      {
        FileName = "docs.lfb",
        Type = ImportContextType.BriefCase,
        Path = "file://" + file,
        ParentId = -1,
        MimeType = "lfb",
        IsLoggedIn = true,
        SuggestedFileName = "docs.lfb",
        FileBytes = File.ReadAllBytes(file),
      });

      // Lists every document on the server, taking the state lock on each call.
      RepositoryServer.Entry[] Imported()
      {
        lock (Server.State)
          return Server.State.Repositories[0].Entries.Values.Where(e => e.IsDocument).ToArray();
      }
      // Two documents, letter and page, are expected, with a longer wait limit of 30.
      WaitUntil(() => Imported().Length == 2, 30);
      // The imported name drops the .txt extension.
      Assert.Equal("Dear reader", System.Text.Encoding.UTF8.GetString(Imported().Single(e => e.Name == "letter").Edoc));
      lock (Server.State)
        Assert.Equal("Scans", Server.State.Repositories[0].Get(Imported().Single(e => e.Name == "page").ParentId).Name);
      // Waits for UrlViewModel's static running flag to clear, so its import work ends within this
      // test.
      WaitUntil(() => !UrlViewModel.isRunning);
    }
  
    /// <summary>Takes a picture in the camera opened from the folder and confirms it.</summary>
    private void TakePicture(FolderListingViewModel listing)
    {
      // Waits past the half second in which the listing ignores a command.
      Thread.Sleep(600);
      int before = Shown.Count;
      listing.NewCameraCommand.Execute(null);
      WaitUntil(() => Shown.Skip(before).OfType<CameraViewModel>().Any());
      var camera = Shown.Skip(before).OfType<CameraViewModel>().Last();
      // A single 320x240 frame, so each document made this way has one page.
      camera.SavePicture(Jpeg(320, 240), 0, 0).GetAwaiter().GetResult();
      camera.ConfirmCommand.Execute(null);
    }

    [Fact]
    public void TheUploadsListShowsEachUploadToTheEndAndPausingHoldsTheNextOneUntilResumed()
    {
      var listing = Assert.IsType<FolderListingViewModel>(SignIn());
      WaitUntil(() => listing.Initialized);
      TakePicture(listing);
      SaveNewDocument("First", 1);

      // Built by the IoC container so the uploads list can be opened from the home menu.
      var home = Mvx.IoCProvider.IoCConstruct<HomeViewModel>();
      home.ShowUploadsCommand.Execute(new MenuItemPosition(0, 3));
      WaitUntil(() => ShownLast<UploadListingViewModel>() != null);
      var uploads = ShownLast<UploadListingViewModel>();
      // The uploads list shows the first document once its upload has finished.
      WaitUntil(() => uploads.TotalRows == 1 && uploads[0].Entity.Name == "First" && uploads.AllDocumentsUploaded);

      // Pausing holds the queue, so the next document's pages are not sent.
      uploads.IsPaused = true;
      TakePicture(listing);
      var newDocument = Shown.OfType<NewDocumentViewModel>().Last();
      newDocument.DocumentName = "Second";
      newDocument.SaveCommand.Execute(null);
      // The server entry is created right away; its pages follow only with the upload.
      WaitUntil(() => ServerEntry("Second") != null && newDocument.IsClosing);
      Thread.Sleep(5000);
      // After five seconds paused, the entry still has no pages, which shows the upload was held.
      Assert.Empty(ServerEntry("Second").Pages);
      Assert.False(uploads.AllDocumentsUploaded);

      uploads.IsPaused = false;
      // Resuming sends the page and unlocks the entry.
      WaitUntil(() => ServerEntry("Second").Pages.Count == 1 && ServerEntry("Second").LockedBy == null, 30);
      WaitUntil(() => uploads.AllDocumentsUploaded);
      uploads.RefreshCommand.Execute(null);
      // After a refresh the list shows both uploads.
      WaitUntil(() => uploads.TotalRows == 2);
      Thread.Sleep(1500);
    }
  
    [Fact]
    public void AnEntryMadeOfflineOpensSignedOutAndItsChangedFileIsCheckedInAfterSigningInAgain()
    {
      // The only entry in the root, so the listing below holds exactly one row.
      File.WriteAllText(Path.Combine(Content, "report.txt"), "First draft");
      var listing = Assert.IsType<FolderListingViewModel>(SignIn());
      WaitUntil(() => listing.Initialized && listing.TotalRows == 1);
      var entry = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(listing[0].Entity.EntryID);
      var offline = Mvx.IoCProvider.Resolve<IOfflineManager>();
      var files = Mvx.IoCProvider.Resolve<IMvxFileStore>();

      // Where to keep offline copies: on the device (not the SD card).
      Dialogs.Answer<MessageDialogViewModel>(d => new MessageDialogResult { IsCanceled = true });
      // The queued answer cancels the storage prompt, which keeps the copy on the device.
      listing.MakeOffline(entry);
      // Waits until the copy's path is set and the file exists at that path.
      WaitUntil(() => offline.GetOfflineEntry(entry)?.OfflineFilePath != null && files.Exists(offline.GetOfflineEntry(entry).OfflineFilePath), 30);
      var copy = offline.GetOfflineEntry(entry);
      Assert.True(files.TryReadTextFile(copy.OfflineFilePath, out var text));
      Assert.Equal("First draft", text);

      // An Esri util double with no answers is registered before signing out.
      Mvx.IoCProvider.RegisterSingleton<IEsriUtil>(PlatformDouble.Create<IEsriUtil>(null));
      // Confirms the sign-out prompt.
      Dialogs.Answer<MessageDialogViewModel>(d => new MessageDialogResult());
      try
      {
        SignOut(listing.LogoutCommand);
        Assert.False(Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn);
        // Signed out, offline access lists the copy, and it opens.
        var onBoarding = ShownLast<OnBoardingViewModel>();
        int before = Shown.Count;
        onBoarding.OfflineCommand.Execute(null);
        WaitUntil(() => Shown.Skip(before).OfType<LocalFileListingViewModel>().Any());
        var local = Shown.Skip(before).OfType<LocalFileListingViewModel>().Last();
        // Switches the local listing to offline copies, grouped in OfflineGroupedListing.
        local.ListingType = LocalFileType.Offline;
        WaitUntil(() => local.OfflineGroupedListing?.Values.SelectMany(g => g).Any() == true);
        var kept = local.OfflineGroupedListing.Values.SelectMany(g => g).Single();
        Assert.Equal("report", kept.Entity.Name);
        // The Android project's part where the viewer hands a file to another app.
        Mvx.IoCProvider.RegisterSingleton<IOpenEdocTask>(PlatformDouble.Create<IOpenEdocTask>(null));
        before = Shown.Count;
        // Opening the copy shows a document view whose file is the local copy.
        local.OfflineEntryClickCommand.Execute(kept);
        WaitUntil(() => Shown.Skip(before).OfType<DocumentViewModel>().Any());
        var document = Shown.Skip(before).OfType<DocumentViewModel>().Last();
        WaitUntil(() => document.Edoc?.LocalLocation != null);
        Assert.True(files.TryReadTextFile(document.Edoc.LocalLocation, out text));
        Assert.Equal("First draft", text);

        // The user changes the copy, goes back to the sign-in screen (the menu's sign-in, then
        // back to the server address) and signs in again; the upload of changes checks it in.
        files.WriteFile(copy.OfflineFilePath, "Second draft");
        // Leaves the local listing, then goes back from onboarding to the server address.
        local.LogoutCommand.Execute(null);
        onBoarding.Back();
        // Going back cancels the sign-in that ended: the app signs out of it and clears the
        // selection once the reply is in, before the user types the address again.
        WaitForReplies();
        // Gives the cancelled sign-in time to clear its selection before the address is typed
        // again.
        Thread.Sleep(500);
        // Signs in again through the same onboarding screen.
        Assert.IsType<FolderListingViewModel>(SignIn(onBoarding: onBoarding));
        // Uploads the changed copy, which checks it in on the server.
        Obnevio.Mobile.Core.Operation.OfflineOperation.OfflineUploadOperation.UploadFile(offline.GetOfflineEntry(entry));
        WaitUntil(() => System.Text.Encoding.UTF8.GetString(ServerEntry("report").Edoc) == "Second draft");
      }
      finally
      {
        // Static flags left behind by the sign-out; they are reset so later tests sign in
        // normally.
        ContextManager.JustLoggedOut = false;
        ContextManager.ShouldPreventWindowsAuthAutologin = false;
      }
    }

    [Fact]
    public void AFolderWhoseDocumentIsDeletedWhileItIsMadeOfflineIsReportedAsFailed()
    {
      Directory.CreateDirectory(Path.Combine(Content, "Trip"));
      File.WriteAllText(Path.Combine(Content, "Trip", "plan.txt"), "Day one");
      File.WriteAllText(Path.Combine(Content, "Trip", "tickets.txt"), "Seat 12A");
      var listing = Assert.IsType<FolderListingViewModel>(SignIn());
      WaitUntil(() => listing.Initialized && listing.TotalRows == 1);
      var folder = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(listing[0].Entity.EntryID);
      var offline = Mvx.IoCProvider.Resolve<IOfflineManager>();

      // Once the folder's own copy is made (its listing read), another session deletes one of its
      // documents before the app copies it.
      EventHandler<OfflineEntry> added = (sender, copy) =>
      {
        // Only the event for the folder's own copy triggers the deletion; events for its documents
        // return early.
        if (copy?.EntryId != folder.Entity.EntryID)
          return;
        // Under the state lock, the document is recycled as the test user, as if from another
        // session.
        lock (Server.State)
          RepositoryServer.RecycleBinArea.Recycle(Server.State.Repositories[0].Children(folder.Entity.EntryID).Single(e => e.Name == "tickets"), User);
      };
      // Unsubscribed in finally, because the offline manager is shared across tests.
      offline.OfflineDocumentAdded += added;
      try
      {
        // Where to keep offline copies: on the device (not the SD card).
        Dialogs.Answer<MessageDialogViewModel>(d => new MessageDialogResult { IsCanceled = true });
        listing.MakeOffline(folder);
        // Waits for either outcome, an error line containing [9001] or the done toast, so a wrong
        // outcome fails at the asserts below rather than timing out.
        WaitUntil(() => Dialogs.Log.ToArray().Any(l => l.Contains("[9001]") || l == "toast: MSG_FOLDER_OFFLINE_DONE"), 30);
      }
      finally
      {
        offline.OfflineDocumentAdded -= added;
      }
      // The missing document is reported as an error, and the folder is never reported as done.
      Assert.Contains(Dialogs.Log.ToArray(), l => l.Contains("[9001]"));
      Assert.DoesNotContain("toast: MSG_FOLDER_OFFLINE_DONE", Dialogs.Log.ToArray());
    }
  }
}
