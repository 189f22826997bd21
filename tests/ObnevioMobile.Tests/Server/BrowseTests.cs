/*
 * Runs user flows end to end against the repository server that ServerAppTest starts. The tests
 * drive the app's view models through their commands and read the results from the listings or
 * from Server.State. The constructor registers the platform services these flows resolve (entry
 * visibility, dates, location and maps) and writes the content the server lists at the root: two
 * folders, three images and a PDF. Dialog replies are queued with Dialogs.Answer before the
 * command that opens the dialog. Helpers poll because listings load their pages asynchronously,
 * and TasksEnded keeps one background task from being dropped by the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using MvvmCross;
using MvvmCross.Plugin.Location;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing;
using Obnevio.Mobile.Core.Model.BusinessLayer.Search;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Operation;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Core.ViewModel.Search;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Droid.Util;
using ObnevioMobile.Tests.Core;
using SkiaSharp;
using Xunit;

namespace ObnevioMobile.Tests.Server
{
  /// <summary>
  /// Tests against the server stand-in: browsing, organising, starred and recent,
  /// search, the map, the recycle bin and libraries, through the app's view models and operations.
  /// The content folder holds two subfolders, images and a PDF.
  /// </summary>
  public class BrowseTests : ServerAppTest
  {
    public BrowseTests()
    {
      // The Android project's screen lookup, with no activity on top: every entry may be shown.
      Mvx.IoCProvider.RegisterSingleton<IViewModelUtil>(PlatformDouble.Create<IViewModelUtil>(new Dictionary<string, Func<object[], object>>
      {
        { "ShouldShowEntry", a => true },
      }, quiet: true));
      // A real DateTimeUtil is registered rather than a double.
      Mvx.IoCProvider.RegisterSingleton<IDateTimeUtil>(new DateTimeUtil());
      // The Android project's location watcher and map providers, as its setup registers them.
      Mvx.IoCProvider.RegisterSingleton<MvvmCross.Platforms.Android.IMvxAndroidGlobals>(PlatformDouble.Create<MvvmCross.Platforms.Android.IMvxAndroidGlobals>(new Dictionary<string, Func<object[], object>> { { "get_ApplicationContext", a => Android.App.Application.Context } }));
      // The Android project's location watcher is used; the map test sets where it places the
      // device.
      Mvx.IoCProvider.RegisterSingleton<IMvxLocationWatcher>(new AndroidLocationWatcher());
      Mvx.IoCProvider.RegisterSingleton<IMapProviderUtil>(new MapProviderUtil());
      Mvx.IoCProvider.RegisterSingleton<IEsriUtil>(new EsriUtil());
      // With the three files below, the root holds five entries, which is the count Root() waits
      // for.
      Directory.CreateDirectory(Path.Combine(Content, "Invoices"));
      Directory.CreateDirectory(Path.Combine(Content, "Reports"));
      // Invoices holds a single document, March, which opening that folder should list.
      WriteImage(Path.Combine(Content, "Invoices", "March.png"));
      WriteImage(Path.Combine(Content, "Harbour.png"));
      WriteImage(Path.Combine(Content, "Receipt.jpg"));
      // A minimal PDF with an empty page tree, enough for the server to store it as the Contract
      // document.
      File.WriteAllText(Path.Combine(Content, "Contract.pdf"), "%PDF-1.4\n1 0 obj<</Type/Catalog/Pages 2 0 R>>endobj\n2 0 obj<</Type/Pages/Kids[]/Count 0>>endobj\ntrailer<</Root 1 0 R>>\n%%EOF\n");
    }

    private static void WriteImage(string file)
    {
      // A blank 40x30 bitmap, encoded as PNG when the file name ends in .png and otherwise as JPEG
      // at quality 90.
      using (var bitmap = new SKBitmap(40, 30))
      using (var image = SKImage.FromBitmap(bitmap))
      using (var data = image.Encode(file.EndsWith(".png") ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Jpeg, 90))
        File.WriteAllBytes(file, data.ToArray());
    }

    /// <summary>Signs in and waits for the root listing's first page.</summary>
    private FolderListingViewModel Root()
    {
      // IsType fails the test if sign-in lands on any screen other than a folder listing.
      var root = Assert.IsType<FolderListingViewModel>(SignIn());
      // Five rows: the two folders and three files written by the constructor.
      WaitUntil(() => root.Initialized && root.TotalRows == 5);
      return root;
    }

    /// <summary>The listing's names, in its order, once it holds the count.</summary>
    private string[] Names<TListing>(BaseListingViewModel<TListing, Entry> listing, int count) where TListing : BaseListing<Entry>
    {
      // TotalRows can be set before the rows themselves load, so the wait also requires every
      // index below count to be non-null.
      WaitUntil(() => listing.Initialized && listing.TotalRows == count && Enumerable.Range(0, count).All(i => listing[i] != null));
      return Enumerable.Range(0, count).Select(i => listing[i].Entity.Name).ToArray();
    }

    /// <summary>
    /// Waits until the task manager has closed its progress, which it does a second after the last
    /// task ends, dropping tasks started in that second too; a user's next step comes later.
    /// </summary>
    private void TasksEnded()
    {
      // Cast to the concrete manager so the test can read its progress view model field.
      var tasks = (Obnevio.Mobile.Core.Model.BusinessLayer.Managers.TaskManager.TaskManager)Mvx.IoCProvider.Resolve<ITaskManager>();
      WaitUntil(() => tasks._detailprogressViewModel == null);
    }

    private Entry Row<TListing>(BaseListingViewModel<TListing, Entry> listing, string name) where TListing : BaseListing<Entry>
    {
      Entry row = null;
      // Each poll scans the rows loaded so far; rows not yet loaded are null, and the ?. skips
      // them.
      WaitUntil(() => (row = Enumerable.Range(0, listing.TotalRows).Select(i => listing[i]).FirstOrDefault(e => e?.Entity.Name == name)) != null);
      return row;
    }

    [Fact]
    public void BrowsingListsTheRootAndOpensASubfolderWithItsAncestors()
    {
      var root = Root();
      // Folders come first, then documents, and document names are shown without their extensions.
      Assert.Equal(new[] { "Invoices", "Reports", "Contract", "Harbour", "Receipt" }, Names(root, 5));

      root.EntryClickCommand.Execute(Row(root, "Invoices"));
      // Waits until a new listing is on top, since the root is still the last one shown until the
      // folder opens.
      WaitUntil(() => ShownLast<FolderListingViewModel>() != root);
      var invoices = ShownLast<FolderListingViewModel>();

      Assert.Equal(new[] { "March" }, Names(invoices, 1));
      // The only ancestor is the root, whose entry id is 1.
      Assert.Equal(new[] { 1 }, invoices.Ancestors.Select(e => e.Entity.EntryID));
    }

    [Fact]
    public void ANewFolderWithATakenNameGetsTheSuggestedNameAndTheEntryIsRenamedMovedCopiedAndDeleted()
    {
      var root = Root();
      // Three answers for the new-folder flow, in order: the taken name padded with spaces,
      // dismissing the message that says it is taken, then accepting the text the second textbox
      // offers.
      Dialogs.Answer<TextboxDialogViewModel>(d => new TextboxDialogResult { Text = " Invoices " });
      Dialogs.Answer<MessageDialogViewModel>(d => new MessageDialogResult());
      Dialogs.Answer<TextboxDialogViewModel>(d => new TextboxDialogResult { Text = d.Text });

      // The listing ignores an add-content tap within half a second of the last (or its start).
      Thread.Sleep(600);
      root.NewFolderCommand.Execute(null);
      // The offered name is the trimmed taken name with " (2)" appended, and it sorts right after
      // Invoices.
      Assert.Equal(new[] { "Invoices", "Invoices (2)", "Reports", "Contract", "Harbour", "Receipt" }, Names(root, 6));

      Dialogs.Answer<TextboxDialogViewModel>(d => new TextboxDialogResult { Text = "Archive" });
      var folder = Row(root, "Invoices (2)");
      // Rename acts on the selection, so the folder is selected first.
      root.ToggleEntrySelection(folder);
      root.RenameCommand.Execute(null);
      // The rename has ended once it has cleared the selection, after the new name shows.
      WaitUntil(() => folder.Entity.Name == "Archive" && root.Count == 0);

      var reports = Row(root, "Reports");
      // Reports is the paste target, with both documents and folders allowed.
      Dialogs.Answer<FolderPickerDialogViewModel>(d => new FolderPickerDialogResult { Folder = reports, PasteDocuments = true, PasteFolders = true });
      root.ToggleEntrySelection(Row(root, "Harbour"));
      root.MoveCommand.Execute(null);
      Assert.Equal(new[] { "Archive", "Invoices", "Reports", "Contract", "Receipt" }, Names(root, 5));
      // Waits for the move's progress to close, so the copy task is not started inside the second
      // in which it would be dropped.
      TasksEnded();

      Dialogs.Answer<FolderPickerDialogViewModel>(d => new FolderPickerDialogResult { Folder = reports, PasteDocuments = true, PasteFolders = true });
      root.ToggleEntrySelection(Row(root, "Invoices"));
      root.CopyCommand.Execute(null);
      // A copy leaves the root unchanged, so its toast is the only sign that it has ended.
      WaitUntil(() => Dialogs.Log.Contains("toast: MSG_ITEM_HAS_BEEN_COPIED"));
      TasksEnded();
      Dialogs.Answer<MessageDialogViewModel>(d => new MessageDialogResult());
      root.ToggleEntrySelection(Row(root, "Receipt"));
      // The confirmation queued just above answers the delete prompt.
      root.DeleteCommand.Execute(null);
      Assert.Equal(new[] { "Archive", "Invoices", "Reports", "Contract" }, Names(root, 4));

      root.EntryClickCommand.Execute(reports);
      WaitUntil(() => ShownLast<FolderListingViewModel>() != root);
      var opened = ShownLast<FolderListingViewModel>();
      // Reports now holds the copied Invoices and the moved Harbour.
      Assert.Equal(new[] { "Invoices", "Harbour" }, Names(opened, 2));
    }

    [Fact]
    public void AStarredEntryIsInTheStarredListAndAnOpenedDocumentInTheRecentList()
    {
      var root = Root();
      // Contract is starred; Harbour is then opened so that it becomes a recent document.
      root.ToggleEntrySelection(Row(root, "Contract"));
      root.StarCommand.Execute(null);
      WaitUntil(() => Dialogs.Log.Contains("toast: MSG_ITEM_ADDED_STAR"));
      root.EntryClickCommand.Execute(Row(root, "Harbour"));

      root.ShowStarredCommand.Execute(null);
      WaitUntil(() => ShownLast<StarredListingViewModel>() != null);
      Assert.Equal(new[] { "Contract" }, Names(ShownLast<StarredListingViewModel>(), 1));
      // The star also shows on Contract's row in the root listing.
      Assert.True(Row(root, "Contract").IsStarred);
      root.ShowRecentCommand.Execute(null);
      WaitUntil(() => ShownLast<RecentListingViewModel>() != null);
      Assert.Equal(new[] { "Harbour" }, Names(ShownLast<RecentListingViewModel>(), 1));
    }

    [Fact]
    public void AQuickSearchByNameFindsTheEntryAndIsSavedForLater()
    {
      var root = Root();
      root.SearchCommand.Execute(null);
      var search = ShownLast<CreateSearchViewModel>();
      // The lowercase fragment "harb" finds Harbour by name.
      search.SearchString = "harb";
      search.ShouldSearchName = true;

      search.CreateSearchCommand.Execute(null);
      WaitUntil(() => ShownLast<SearchResultListingViewModel>() != null);
      Assert.Equal(new[] { "Harbour" }, Names(ShownLast<SearchResultListingViewModel>(), 1));

      Dialogs.Answer<SaveSearchDialogViewModel>(d => new SaveSearchDialogResult { SavedSearchItem = new SavedSearchItem { Name = "Harbour photos", Type = ObjectOwnerType.CURRENT_USER } });
      search.SaveSearchCommand.Execute(null);
      var searches = Mvx.IoCProvider.Resolve<ISearchManager>();
      // The saved search keeps the search string in its Data.
      WaitUntil(() => searches.SavedSearches?.Any(s => s.Name == "Harbour photos" && s.Data.Contains("harb")) == true);
    }

    [Fact]
    public void ADeletedEntryIsRestoredFromTheRecycleBinAndAnotherIsPurged()
    {
      var root = Root();
      Dialogs.Answer<MessageDialogViewModel>(d => new MessageDialogResult());
      root.ToggleEntrySelection(Row(root, "Invoices"));
      root.ToggleEntrySelection(Row(root, "Receipt"));
      root.DeleteCommand.Execute(null);
      // Both selected entries are deleted with a single confirmation.
      Assert.Equal(new[] { "Reports", "Contract", "Harbour" }, Names(root, 3));

      root.ShowRecycleBinCommand.Execute(null);
      WaitUntil(() => ShownLast<RecycleBinListingViewModel>() != null);
      var bin = ShownLast<RecycleBinListingViewModel>();
      // Both entries came from the root, whose path is a single backslash.
      Assert.Equal(new[] { "\\", "\\" }, new[] { Row(bin, "Invoices").Entity.OldParentPath, Row(bin, "Receipt").Entity.OldParentPath });
      bin.ToggleEntrySelection(Row(bin, "Invoices"));
      bin.RestoreCommand.Execute(null);
      // The restored folder reappears in the root listing without the root being reopened.
      Assert.Equal(new[] { "Invoices", "Reports", "Contract", "Harbour" }, Names(root, 4));

      Dialogs.Answer<MessageDialogViewModel>(d => new MessageDialogResult());
      bin.ToggleEntrySelection(Row(bin, "Receipt"));
      bin.PurgeCommand.Execute(null);
      // A purge removes the entry from the server's state, not just from the bin listing.
      WaitUntil(() => !Server.State.Repositories[0].Entries.Values.Any(e => e.Name == "Receipt"));
      Assert.Empty(Names(bin, 0));
    }

    [Fact]
    public void ALibraryHoldsTheEntriesAddedToIt()
    {
      var root = Root();
      root.ShowLibraryCommand.Execute(null);
      WaitUntil(() => ShownLast<LibraryListViewModel>() != null);
      var libraries = ShownLast<LibraryListViewModel>();
      // The name is typed with spaces around it, and the library is stored under the trimmed name.
      Dialogs.Answer<TextboxDialogViewModel>(d => new TextboxDialogResult { Text = " Q3 reports " });
      libraries.CreateCommand.Execute(null);
      WaitUntil(() => libraries.Listing?.Count == 1);
      Assert.Equal("Q3 reports", libraries.Listing[0].Library.Entity.Name);

      // The picker answer selects the library just created.
      Dialogs.Answer<LibraryPickerDialogViewModel>(d => new LibraryPickerDialogResult { SelectedEntry = new LibraryPickerDialogEntryViewModel { Library = libraries.Listing[0].Library } });
      root.ToggleEntrySelection(Row(root, "Reports"));
      root.ToggleEntrySelection(Row(root, "Contract"));
      root.AddToLibraryCommand.Execute(null);
      WaitUntil(() => Dialogs.Log.Any(l => l.StartsWith("toast: ")));
      libraries.EntryClickCommand.Execute(libraries.Listing[0]);
      WaitUntil(() => ShownLast<LibraryListingViewModel>() != null);

      // The library lists the entries in the order they were added.
      Assert.Equal(new[] { "Reports", "Contract" }, Names(ShownLast<LibraryListingViewModel>(), 2));
    }

    [Fact]
    public void TheMapListsTheEntriesTaggedNearTheDevice()
    {
      // The device stands where the host setting puts it; Harbour was taken 1 km away, Receipt 50 km.
      Environment.SetEnvironmentVariable("ANDROID_LOCATION", "47.6062,-122.3321");
      // Geo points are set on the server's entries before sign-in, so the map search reads them.
      var entries = Server.State.Repositories[0].Entries.Values;
      // 0.009 degrees of latitude north of the device, about 1 km.
      entries.Single(e => e.Name == "Harbour").GeoPoint = new RepositoryServer.GeoPoint { Latitude = 47.6152, Longitude = -122.3321 };
      // 0.45 degrees of latitude north, about 50 km.
      entries.Single(e => e.Name == "Receipt").GeoPoint = new RepositoryServer.GeoPoint { Latitude = 48.0562, Longitude = -122.3321 };
      var root = Root();

      root.ShowMapCommand.Execute(null);
      WaitUntil(() => ShownLast<MapListingViewModel>() != null);

      var map = ShownLast<MapListingViewModel>();
      // Only Harbour is listed: the entry 1 km away counts as near the device and the one 50 km
      // away does not.
      Assert.Equal(new[] { "Harbour" }, Names(map, 1));
      Assert.Equal(47.6152, map[0].Entity.Latitude, 4);

      // Waits for the first map search to end before the second one is started.
      WaitUntil(() => Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearch?.InProgress != true);

      // On a device whose language writes decimals with a comma, the user types Receipt's point
      // with dots; Harbour lies 49 km from it.
      var culture = System.Globalization.CultureInfo.CurrentCulture;
      // de-DE writes decimals with a comma, yet the coordinates typed below use dots and must
      // still be read as written; the finally block restores the culture.
      System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
      try
      {
        map.SearchUseCurrentLocation = false;
        map.SearchLocationInput = "48.0562, -122.3321";
        map.StartSearchCommand.Execute(null);
      }
      finally
      {
        System.Globalization.CultureInfo.CurrentCulture = culture;
      }

      // Only Receipt is listed now: Harbour lies 0.441 degrees (about 49 km) from the typed point.
      WaitUntil(() => map.TotalRows == 1 && map[0]?.Entity.Name == "Receipt");
    }

    /// <summary>A tap on the more button with nothing selected shows no menu; once an entry is selected it does.</summary>
    [Fact]
    public void TheMoreMenuOpensForASelectionAfterATapWithNothingSelected()
    {
      var root = Root();
      root.MoreMenuCommand.Execute(null);
      // Dialogs.Shown holds every dialog view model that has been shown.
      Assert.DoesNotContain(Dialogs.Shown, d => d is MenuListPickerDialogViewModel);

      root.ToggleEntrySelection(Row(root, "Contract"));
      root.MoreMenuCommand.Execute(null);
      Assert.Contains(Dialogs.Shown, d => d is MenuListPickerDialogViewModel);
    }
  }
}
