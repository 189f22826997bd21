using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MvvmCross;
using MvvmCross.Plugin.File;
using MvvmCross.Plugin.Location;
using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Document;
using Obnevio.Mobile.Droid.Util;
using ObnevioMobile.Tests.Core;
using SkiaSharp;
using Xunit;

namespace ObnevioMobile.Tests.Server
{
  /// <summary>Viewing a document, annotating it, editing its pages, its electronic PDF.</summary>
  public class DocumentTests : ServerAppTest
  {
    /// <summary>
    /// The device services the Android setup registers on these jobs' path: 002's own file store and
    /// image util on the Android stand-in, and plain doubles where the platform shows or hands on
    /// (the screen lookup, the image cache of decoded bitmaps, location, opening in another app).
    /// </summary>
    public DocumentTests()
    {
      // The Android project's screen lookup, with no activity on top: every entry may be shown.
      Mvx.IoCProvider.RegisterSingleton<IViewModelUtil>(PlatformDouble.Create<IViewModelUtil>(new Dictionary<string, Func<object[], object>>
      {
        { "ShouldShowEntry", a => true },
      }, quiet: true));
      Mvx.IoCProvider.RegisterSingleton<IMvxLocationWatcher>(PlatformDouble.Create<IMvxLocationWatcher>(null));
      Mvx.IoCProvider.RegisterSingleton<IImageCacheManager>(PlatformDouble.Create<IImageCacheManager>(null));
      Mvx.IoCProvider.RegisterSingleton<MvvmCross.Platforms.Android.IMvxAndroidGlobals>(PlatformDouble.Create<MvvmCross.Platforms.Android.IMvxAndroidGlobals>(new Dictionary<string, Func<object[], object>> { { "get_ApplicationContext", a => Android.App.Application.Context } }));
      Mvx.IoCProvider.RegisterSingleton<IAbsoluteFileStore>(new AbsoluteFileStore());
      Mvx.IoCProvider.RegisterSingleton<IImageProcessingUtil>(new ImageProcessingUtil());
      // Handing a file to another app of the device.
      Mvx.IoCProvider.RegisterType<IOpenEdocTask>(() => PlatformDouble.Create<IOpenEdocTask>(null));
    }

    /// <summary>Writes a one-colour PNG of the size into the content folder.</summary>
    private void Image(string name, int width, int height, SKColor color)
    {
      using (var bitmap = new SKBitmap(width, height))
      {
        bitmap.Erase(color);
        using (var data = bitmap.Encode(SKEncodedImageFormat.Png, 100))
          File.WriteAllBytes(Path.Combine(Content, name), data.ToArray());
      }
    }

    /// <summary>Signs in and taps the named document in the root folder; returns its screen on its first page once its pages are in.</summary>
    /// <summary>
    /// Opens "red" as a document of two pages: the red image's page, then the blue one's with the
    /// given text.
    /// </summary>
    private DocumentViewModel OpenRedWithBluePage(string blueText, out RepositoryServer.Entry red)
    {
      Image("red.png", 300, 200, SKColors.Red);
      Image("blue.png", 100, 120, SKColors.Blue);
      var repository = Server.State.Repositories[0];
      red = repository.Entries.Values.Single(e => e.Name == "red");
      var blue = repository.Entries.Values.Single(e => e.Name == "blue");
      blue.Pages[0].Text = blueText;
      red.Pages.AddRange(blue.Pages);
      blue.Pages.Clear();
      return Open("red", 2);
    }

    private DocumentViewModel Open(string name, int rows)
    {
      var listing = Assert.IsType<FolderListingViewModel>(SignIn());
      WaitUntil(() => listing.Initialized && listing.TotalRows == rows && Enumerable.Range(0, rows).All(i => listing[i] != null));
      var entry = Enumerable.Range(0, rows).Select(i => listing[i]).Single(e => e.Entity.Name == name);
      listing.EntryClickCommand.Execute(entry);
      WaitUntil(() => ShownLast<DocumentViewModel>() != null);
      var document = ShownLast<DocumentViewModel>();
      WaitUntil(() => document.Initialized);
      // The annotation list that pages ask for is in: its reply replaces the list and clears the
      // selection, so nothing is annotated before it has been handled (NeedsDownload drops as the
      // handling starts; WaitForReplies waits for its end).
      WaitUntil(() => document.NumPages == 0 || !document.Document.Annotation.NeedsDownload);
      WaitForReplies();
      // The page pager shows the first page (its binding sets the current page).
      if (document.NumPages > 0)
        document.CurrentPage = document.Pages[0];
      return document;
    }

    [Fact]
    public void OpeningAnImageDocumentShowsItsPageWithTheImageSizeAndAThumbnailOfItsColours()
    {
      Image("red.png", 300, 200, SKColors.Red);
      Image("blue.png", 100, 100, SKColors.Blue);

      var document = Open("red", 2);

      var page = Assert.Single(document.Document.Pages);
      Assert.Equal(300, page.Width);
      Assert.Equal(200, page.Height);
      string thumbnail = null;
      Mvx.IoCProvider.Resolve<IFileCacheManager>().RequestFile(document.Pages[0].ThumbnailRequest, result => thumbnail = result.Path);
      WaitUntil(() => thumbnail != null);
      Assert.True(Mvx.IoCProvider.Resolve<IMvxFileStore>().TryReadBinaryFile(thumbnail, out var bytes));
      using (var bitmap = SKBitmap.Decode(bytes))
      {
        Assert.Equal(SKColors.Red, bitmap.GetPixel(bitmap.Width / 2, bitmap.Height / 2));
        Assert.True(bitmap.Width <= 250 && bitmap.Height <= 250);
      }
    }

    [Fact]
    public void AStickyNoteAndAStampSavedOnPageOneComeBackWithTheirDetailsWhenTheDocumentIsReopened()
    {
      Image("red.png", 300, 200, SKColors.Red);
      var definitions = Path.Combine(Folder, "definitions.json");
      File.WriteAllText(definitions, "{\"stamps\":[\"Approved\",{\"name\":\"Mine\",\"personal\":true}]}");
      StartServer(definitions);
      var document = Open("red", 1);
      WaitUntil(() => document.Document.Annotation.AllStamps != null);

      Dialogs.Answer<CreateStickyNoteDialogViewModel>(d => new CreateStickyNoteDialogResult { Text = "Check total" });
      document.NewStickyNoteCommand.Execute(null);
      // The new annotation is selected, then pushed as a change, which locks the document.
      WaitUntil(() => document.SelectedAnnotationInfo?.Type == AnnotationType.Note && document.IsEntryLocked);
      Dialogs.Answer<StampListPickerDialogViewModel>(d => new ListPickerDialogResult<StampListPickerDialogItem> { SelectedItem = d.Items.Single(i => i.ItemText == "Approved") });
      document.NewStampCommand.Execute(null);
      WaitUntil(() => document.SelectedAnnotationInfo?.Type == AnnotationType.Stamp && document.Document.Annotation.Annotations.Count == 2);
      document.SaveAnnotationsCommand.Execute(null);
      WaitUntil(() => document.Document.Annotation.Annotations.All(a => a.AccumulatedChanges.Count == 0) && !document.Document.Entry.Entity.IsLocked);

      var reopened = new DocumentAnnotation(document.Document.Entry.Entity.EntryID, 0);
      var loaded = false;
      reopened.RefreshAllAnnotations(() => loaded = true);
      WaitUntil(() => loaded);
      Assert.Equal(new[] { 1, 1 }, reopened.Annotations.Select(a => a.Page));
      Assert.Equal(document.Document.Pages[0].PageId.ToString(), reopened.Annotations[0].PageID);
      var note = Assert.IsType<StickyNoteAnnotationInfo>(reopened.Annotations.Single(a => a.Type == AnnotationType.Note).MoreInfoObject);
      Assert.Equal("Check total", note.Text);
      var stamp = Assert.IsType<StampAnnotationInfo>(reopened.Annotations.Single(a => a.Type == AnnotationType.Stamp).MoreInfoObject);
      Assert.Equal("Approved", stamp.StampName);
      Assert.True(stamp.IsCommon);
      Assert.False(stamp.IsPersonal);
      Assert.NotNull(stamp.Rectangle);
    }

    /// <summary>In the image view the annotation button offers the image's blocks; a highlight block saved is on the page on the server.</summary>
    [Fact]
    public void TheAnnotationButtonInTheImageViewOffersBlocksAndASavedHighlightIsOnThePage()
    {
      Image("red.png", 300, 200, SKColors.Red);
      var document = Open("red", 1);

      document.ModifyAnnotationCommand.Execute(null);
      Assert.True(document.ShouldShowCreateAnnotationBar);
      var reopened = SaveHighlightBlock(document);
      Assert.Equal(AnnotationType.Highlight, Assert.Single(reopened.Annotations).Type);
    }

    /// <summary>
    /// Draws a highlight block on the current page, saves it and returns the document's
    /// annotations read back from the server.
    /// </summary>
    private DocumentAnnotation SaveHighlightBlock(DocumentViewModel document)
    {
      Dialogs.Answer<TextListPickerDialogViewModel>(d => new ListPickerDialogResult<ListPickerDialogItem> { SelectedItem = d.Items[0], SelectedIndex = 0 });
      document.NewBlockCommand.Execute(null);
      WaitUntil(() => document.HasAnnotationChanges);
      document.SaveAnnotationsCommand.Execute(null);
      WaitUntil(() => !document.HasAnnotationChanges && !document.Document.Entry.Entity.IsLocked);

      var reopened = new DocumentAnnotation(document.Document.Entry.Entity.EntryID, 0);
      var loaded = false;
      reopened.RefreshAllAnnotations(() => loaded = true);
      WaitUntil(() => loaded);
      return reopened;
    }

    [Fact]
    public void RotatingMovingAndDeletingPagesTurnsReordersAndRemovesThemOnTheServer()
    {
      // A document of two pages: the blue image's page joins the red one.
      var document = OpenRedWithBluePage("", out var red);
      var ids = document.Document.Pages.Select(p => p.PageId).ToArray();
      Assert.Equal(red.Pages.Select(p => (long)p.Id), ids);

      document.EditImageCommand.Execute(null);
      Assert.Equal(DocumentViewModel.ViewMode.ViewImage, document.CurrentViewMode);
      document.RotateCommand.Execute(null);
      WaitUntil(() => document.Document.Pages[0].Rotation == 90);
      Assert.Equal(200, document.Document.Pages[0].Width);
      Assert.Equal(300, document.Document.Pages[0].Height);

      document.CurrentPage = document.Pages[1];
      Dialogs.Answer<NumberBoxDialogViewModel>(d => new NumberBoxDialogResult { Number = 1 });
      document.RearrangeCommand.Execute(null);
      WaitUntil(() => document.Document.Pages.Count == 2 && document.Document.Pages[0].PageId == ids[1]);
      Assert.Equal(ids[0], document.Document.Pages[1].PageId);
      Assert.Equal(90, document.Document.Pages[1].Rotation);

      document.CurrentPage = document.Pages[0];
      Dialogs.Answer<MessageDialogViewModel>(d => new MessageDialogResult());
      document.DeleteCommand.Execute(null);
      WaitUntil(() => document.Document.Pages.Count == 1 && document.Document.Pages[0].PageId == ids[0]);
      Assert.Equal(new[] { (long)ids[0] }, red.Pages.Select(p => (long)p.Id));
    }

    [Fact]
    public void ATextDocumentWithOnlyAnElectronicFileOpensInTheAppNotInAnotherApp()
    {
      File.WriteAllText(Path.Combine(Content, "notes.txt"), "Hello");
      var handedOn = 0;
      Mvx.IoCProvider.RegisterType<IOpenEdocTask>(() => PlatformDouble.Create<IOpenEdocTask>(new Dictionary<string, Func<object[], object>> { { "Open", a => handedOn++ } }, quiet: true));

      var document = Open("notes", 1);

      // Both downloads the screen starts have ended, each on the file it exported.
      WaitUntil(() => document.Mode == DocumentViewMode.Edoc && document.Edoc.LocalLocation != null);
      WaitForReplies();
      Assert.True(document.Edoc.IsText);
      Assert.Equal(0, handedOn);
    }

    [Fact]
    public void EditingAnElectronicPdfDownloadsItIntoTheCacheInTheElectronicFileModeAndSavingChecksItBackIn()
    {
      var pdf = Path.Combine(Content, "contract.pdf");
      using (var stream = File.Create(pdf))
      {
        var file = new iTextSharp.text.Document();
        iTextSharp.text.pdf.PdfWriter.GetInstance(file, stream);
        file.Open();
        file.Add(new iTextSharp.text.Paragraph("Contract"));
        file.Close();
      }
      var document = Open("contract", 1);
      // A document with only an electronic file opens in the electronic-file mode.
      WaitUntil(() => document.Mode == DocumentViewMode.Edoc && document.Edoc?.LocalLocation != null);
      var viewed = document.Edoc;

      document.EditPdfCommand.Execute(null);
      WaitUntil(() => document.Mode == DocumentViewMode.Edoc && document.Edoc != viewed && document.Edoc.LocalLocation != null);

      // The PDF view (the PDF library, whose licence no stand-in activates) opens this file.
      Assert.True(Mvx.IoCProvider.Resolve<IMvxFileStore>().TryReadBinaryFile(document.Edoc.LocalLocation, out var bytes));
      Assert.Equal(File.ReadAllBytes(pdf), bytes);

      // Saving uploads the cached file and checks it in as the document's electronic file.
      var contract = Server.State.Repositories[0].Entries.Values.Single(e => e.Name == "contract");
      var before = contract.EdocModified;
      document.SavePdfCommand.Execute(null);
      WaitUntil(() => Dialogs.Log.Contains("toast: " + string.Format(Obnevio.Mobile.Core.BaseApp.ResourceManager.GetString("MSG_DOCUMENT_HAS_BEEN_SAVED"), "contract")));
      Assert.True(contract.EdocModified > before);
      Assert.Equal(bytes, contract.Edoc);
    }

    /// <summary>Back after typing another entry's name over the document's waits for the rename's reply: the document stays open on its own name.</summary>
    [Fact]
    public void BackAfterTypingATakenNameKeepsTheDocumentOpenOnItsName()
    {
      Image("red.png", 300, 200, SKColors.Red);
      Image("blue.png", 100, 100, SKColors.Blue);
      var document = Open("red", 2);

      document.IsEditingName = true;
      document.Name = "blue";
      document.BackCommand.Execute(null);
      WaitUntil(() => document.IsNameDup);
      WaitForReplies();
      Assert.False(document.IsClosing);
      Assert.Equal("red", document.Name);
    }

    /// <summary>A block saved on page two takes its text positions from page two's text.</summary>
    [Fact]
    public void ABlockSavedOnPageTwoCoversPageTwosText()
    {
      // A document of two pages: the blue page, full of text, follows the red one, which has none.
      var document = OpenRedWithBluePage(string.Join("\n", Enumerable.Repeat(new string('x', 60), 60)), out _);

      document.CurrentPage = document.Pages[1];
      document.ModifyAnnotationCommand.Execute(null);
      var annotation = Assert.Single(SaveHighlightBlock(document).Annotations);
      Assert.Equal(2, annotation.Page);
      Assert.True(Assert.IsType<BlockAnnotationInfo>(annotation.MoreInfoObject).hasTextPos);
    }
  }
}
