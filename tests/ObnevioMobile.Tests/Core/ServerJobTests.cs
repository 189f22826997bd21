using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using Newtonsoft.Json.Linq;
using Obnevio.Mobile.Core;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Operation;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Xunit;

namespace ObnevioMobile.Tests.Core
{
  /// <summary>
  /// One short case per job that talks to the mobile or the forms server, through the listings,
  /// managers and operations the app resolves; the server is the recording transport with a canned
  /// reply, and the user's dialog answers are given by the test.
  /// </summary>
  public class ServerJobTests : CoreAppTest
  {
    private readonly List<string> _dialogs = new List<string>();
    private string _typedText;

    public ServerJobTests()
    {
      Mvx.IoCProvider.RegisterSingleton<IDialogViewPresenter>(PlatformDouble.Create<IDialogViewPresenter>(new Dictionary<string, Func<object[], object>>
      {
        { "ShowDialog", a => ShowDialog(a[0], (Delegate)a[1]) },
        { "ShowToast", a => { _dialogs.Add("toast: " + a[0]); return null; } },
      }));
      BaseWebService.ServerUri = new Uri("https://docs.example.com/mobile/");
      BaseWebService.FormsServerUri = null;
      var user = Mvx.IoCProvider.Resolve<IUserSettingsManager>();
      user.RepoGUID = "repo-1";
      user.UserSID = "S-1";
    }

    /// <summary>
    /// The user types the prepared text into a text box dialog; message dialogs are recorded.
    /// </summary>
    private string ShowDialog(object dialog, Delegate callback)
    {
      if (dialog is TextboxDialogViewModel textbox)
      {
        _dialogs.Add(textbox.Title + ": " + textbox.Text);
        callback.DynamicInvoke(new TextboxDialogResult { Text = _typedText });
      }
      else
      {
        _dialogs.Add(((MessageDialogViewModel)dialog).Message);
      }
      return "dialog";
    }

    /// <summary>
    /// Waits for what the app does when the reply has arrived (calls are sent off the calling thread).
    /// </summary>
    private void WaitUntil(Func<bool> condition)
    {
      var clock = Stopwatch.StartNew();
      while (!condition())
      {
        Assert.True(clock.Elapsed < TimeSpan.FromSeconds(10), "timed out; alerts: " + string.Join(" | ", _dialogs));
        Thread.Sleep(10);
      }
    }

    [Fact]
    public void BrowsingAFolderAsksForItsFirstPageAndListsTheRowsAsCachedEntriesUnderIt()
    {
      Http.ReplyBody = "{\"d\":{\"Total\":2,\"Rows\":[{\"ID\":30,\"Name\":\"Invoices\"},{\"ID\":31,\"Name\":\"Scan.pdf\"}],"
        + "\"FolderName\":\"Sales\",\"PermissionsString\":\"RW\",\"NewFolderNameSuggestion\":\"New Folder (2)\",\"Ancestors\":{\"Total\":1,\"Rows\":[{\"ID\":1,\"Name\":\"Repo\"}]}}}";
      var entries = Mvx.IoCProvider.Resolve<IEntryManager>();
      var listing = Mvx.IoCProvider.Resolve<IEntryListingManager>().GetListing<FolderListing>(FolderListing.GetListingID(12));
      listing.ParentEntry = entries.GetEntry(12);

      listing.DownloadPage(0);
      WaitUntil(() => listing.SuggestedNewFolderName != null);

      var request = Assert.Single(Http.Requests);
      Assert.Equal("https://docs.example.com/mobile/WebAccessMobileService/Listing.ashx/GetFolderListingPage", request.Uri.AbsoluteUri);
      var args = JObject.Parse(Http.Bodies[0])["args"];
      Assert.Equal(12, (int)args["folderId"]);
      Assert.Equal(0, (int)args["pageIndex"]);
      Assert.Equal(2, listing.TotalRows);
      Assert.Equal(new[] { "Invoices", "Scan.pdf" }, new[] { listing[0].Entity.Name, listing[1].Entity.Name });
      Assert.Same(entries.GetEntry(30), listing[0]);
      Assert.Equal(12, entries.GetEntry(31).Entity.ParentID);
      Assert.Equal("Sales", entries.GetEntry(12).Entity.Name);
      Assert.Equal(1, entries.GetEntry(12).Entity.ParentID);
      Assert.Equal("New Folder (2)", listing.SuggestedNewFolderName);
    }

    [Fact]
    public void RenamingAnEntrySendsTheTrimmedNameAndGivesTheEntryTheNameTheServerKept()
    {
      Http.ReplyBody = "{\"d\":{\"Name\":\"Scan 2024.pdf\",\"RowNum\":3,\"Total\":9,\"Rows\":[]}}";
      var entry = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(31);
      entry.ChangeName("Scan.pdf");
      _typedText = "  Scan 2024 ";
      var rows = new List<int>();

      RenameEntryOperation.RenameEntry(entry, callback: rows.Add);
      WaitUntil(() => rows.Count > 0);

      Assert.Equal(new[] { BaseApp.ResourceManager.GetString("UI_RENAME") + ": Scan.pdf" }, _dialogs);
      Assert.Equal("https://docs.example.com/mobile/WebAccessMobileService/Entry.ashx/RenameEntryReturnRow", Assert.Single(Http.Requests).Uri.AbsoluteUri);
      var args = JObject.Parse(Http.Bodies[0])["args"];
      Assert.Equal(31, (int)args["entryID"]);
      Assert.Equal("Scan 2024", (string)args["newName"]);
      Assert.False((bool)args["autoRename"]);
      Assert.Equal("Scan 2024.pdf", entry.Entity.Name);
      Assert.Equal(new[] { 3 }, rows);
    }

    [Fact]
    public void StarringEntriesSendsTheirIdsAndMarksThemStarredForTheSignedInUser()
    {
      Http.ReplyBody = "{\"d\":{}}";
      Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn = true;
      var entries = Mvx.IoCProvider.Resolve<IEntryManager>();
      var starred = new[] { entries.GetEntry(30), entries.GetEntry(31) };

      StarEntriesOperation.StarEntries(starred);
      WaitUntil(() => _dialogs.Count > 0);

      Assert.Equal("https://docs.example.com/mobile/WebAccessMobileService/Entry.ashx/AddEntriesToStarred", Assert.Single(Http.Requests).Uri.AbsoluteUri);
      Assert.Equal(new[] { 30, 31 }, JObject.Parse(Http.Bodies[0])["args"]["entryIDs"].ToObject<int[]>());
      Assert.Equal(new[] { true, true }, starred.Select(e => e.IsStarred));
      Assert.False(entries.GetEntry(32).IsStarred);
      Assert.Equal(new[] { "toast: " + BaseApp.ResourceManager.GetString("MSG_ITEM_ADDED_STAR") }, _dialogs);
    }

    [Fact]
    public void TheRecycleBinListsTheDeletedEntriesTheServerReturnsWithTheServerTotal()
    {
      Http.ReplyBody = "{\"d\":{\"TotalRows\":41,\"Data\":[{\"EntryId\":70,\"Name\":\"Old contracts\",\"IsFolder\":true,\"OldParentPath\":\"\\\\Sales\",\"Deleted\":\"2026-03-01T10:00:00Z\"},"
        + "{\"EntryId\":71,\"Name\":\"Draft\",\"Extension\":\"docx\",\"PageCount\":2,\"OldParentPath\":\"\\\\HR\",\"Deleted\":\"2026-03-02T10:00:00Z\"}]}}";
      Mvx.IoCProvider.RegisterSingleton<IDateTimeUtil>(PlatformDouble.Create<IDateTimeUtil>(new Dictionary<string, Func<object[], object>>
      {
        { "FormatDateTime", a => ((DateTime)a[0]).ToString("u") },
      }));
      var listing = Mvx.IoCProvider.Resolve<IEntryListingManager>().GetListing<RecycleBinListing>(RecycleBinListing.ListingId);

      listing.DownloadPage(0);
      WaitUntil(() => listing.GetPage(0) != null);

      Assert.Equal("https://docs.example.com/mobile/WebAccessMobileService/Listing.ashx/GetRecycleBinFolderListing", Assert.Single(Http.Requests).Uri.AbsoluteUri);
      Assert.Equal(0, (int)JObject.Parse(Http.Bodies[0])["args"]["pageIndex"]);
      Assert.Equal(41, listing.TotalRows);
      var rows = listing.GetPage(0).Rows;
      Assert.Equal(new[] { 70, 71 }, rows.Select(e => e.Entity.EntryID));
      Assert.Equal(new[] { "Old contracts", "Draft" }, rows.Select(e => e.Entity.Name));
      Assert.Equal(new[] { "\\Sales", "\\HR" }, rows.Select(e => e.Entity.OldParentPath));
      Assert.True(rows[0].Entity.IsFolder);
      Assert.Equal("docx", rows[1].Entity.Extension);
      Assert.Equal("repo-1", rows[1].Entity.RepositoryID);
    }

    [Fact]
    public void CreatingALibrarySendsTheTrimmedNameAndReloadsTheLibraryList()
    {
      Http.ReplyBody = "{\"d\":{\"Rows\":[]}}";
      var libraries = Mvx.IoCProvider.Resolve<ILibraryListManager>().GetLibraryList();
      WaitUntil(() => libraries.Initialized);
      Http.ReplyBody = "{\"d\":{\"Code\":0,\"NumOfEntries\":0,\"Rows\":[{\"ID\":7,\"Name\":\"Q3 reports\"}]}}";
      _typedText = " Q3 reports ";

      CreateLibraryOperation.CreateLibrary();
      WaitUntil(() => libraries.TotalRows == 1);

      Assert.Equal("https://docs.example.com/mobile/WebAccessMobileService/Entry.ashx/CreateNewLibrary", Http.Requests[1].Uri.AbsoluteUri);
      var args = JObject.Parse(Http.Bodies[1])["args"];
      Assert.Equal("Q3 reports", (string)args["newLibraryName"]);
      Assert.False((bool)args["autoRename"]);
      Assert.Equal("https://docs.example.com/mobile/WebAccessMobileService/Listing.ashx/GetLibraryList", Http.Requests[2].Uri.AbsoluteUri);
      Assert.Equal(7, libraries[0].Entity.Id);
      Assert.Equal("Q3 reports", libraries[0].Entity.Name);
      Assert.Empty(_dialogs.Where(d => !d.StartsWith(BaseApp.ResourceManager.GetString("UI_NEW_LIBRARY") + ":")));
    }
  }
}
