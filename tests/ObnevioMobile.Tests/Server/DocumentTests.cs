using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MvvmCross;
using MvvmCross.Plugin.File;
using MvvmCross.Plugin.Location;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Document;
using ObnevioMobile.Tests.Core;
using SkiaSharp;
using Xunit;

namespace ObnevioMobile.Tests.Server
{
  /// <summary>Jobs 10–13: viewing a document, annotating it, editing its pages, its electronic PDF.</summary>
  public class DocumentTests : ServerAppTest
  {
    public DocumentTests()
    {
      // The Android project's screen lookup, with no activity on top: every entry may be shown.
      Mvx.IoCProvider.RegisterSingleton<IViewModelUtil>(PlatformDouble.Create<IViewModelUtil>(new Dictionary<string, Func<object[], object>>
      {
        { "ShouldShowEntry", a => true },
      }, quiet: true));
      Mvx.IoCProvider.RegisterSingleton<IMvxLocationWatcher>(PlatformDouble.Create<IMvxLocationWatcher>(null));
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

    /// <summary>Signs in and taps the named document in the root folder; returns its screen once its pages are in.</summary>
    private DocumentViewModel Open(string name, int rows)
    {
      var listing = Assert.IsType<FolderListingViewModel>(SignIn());
      WaitUntil(() => listing.Initialized && listing.TotalRows == rows && Enumerable.Range(0, rows).All(i => listing[i] != null));
      var entry = Enumerable.Range(0, rows).Select(i => listing[i]).Single(e => e.Entity.Name == name);
      listing.EntryClickCommand.Execute(entry);
      WaitUntil(() => ShownLast<DocumentViewModel>() != null);
      var document = ShownLast<DocumentViewModel>();
      WaitUntil(() => document.Initialized);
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
  }
}
