using System.IO;
using System.Linq;
using System.Threading;
using MvvmCross;
using MvvmCross.Plugin.Location;
using Obnevio.Mobile.Core.Model.BusinessLayer.Gallery;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Upload;
using Obnevio.Mobile.Droid.Util;
using ObnevioMobile.Tests.Core;
using SkiaSharp;
using Xunit;

namespace ObnevioMobile.Tests.Server
{
  /// <summary>Jobs 24-28, 31, 32: new documents, imports, uploads and offline copies against the server stand-in.</summary>
  public class CaptureTests : ServerAppTest
  {
    /// <summary>The device services the Android setup registers on these jobs' path: 002's own gallery proxy on the Android stand-in, a location watcher without a fix.</summary>
    public CaptureTests()
    {
      Mvx.IoCProvider.RegisterSingleton<IGalleryProxy>(new GalleryProxy());
      Mvx.IoCProvider.RegisterSingleton<IMvxLocationWatcher>(PlatformDouble.Create<IMvxLocationWatcher>(null));
      Mvx.IoCProvider.RegisterSingleton<IImageProcessingUtil>(new ImageProcessingUtil());
    }

    /// <summary>A plain JPEG frame as the camera delivers it.</summary>
    private static byte[] Jpeg(int width, int height)
    {
      using (var bitmap = new SKBitmap(width, height))
      {
        bitmap.Erase(SKColors.White);
        using (var image = SKImage.FromBitmap(bitmap))
        using (var data = image.Encode(SKEncodedImageFormat.Jpeg, 80))
          return data.ToArray();
      }
    }

    private RepositoryServer.Entry ServerEntry(string name)
    {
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
      camera.SavePicture(Jpeg(640, 480), 0, 0).GetAwaiter().GetResult();
      camera.SavePicture(Jpeg(480, 640), 90, 0).GetAwaiter().GetResult();
      camera.ConfirmCommand.Execute(null);
      WaitUntil(() => ShownLast<NewDocumentViewModel>() != null);
      var newDocument = ShownLast<NewDocumentViewModel>();
      newDocument.DocumentName = "Receipt";
      newDocument.SaveCommand.Execute(null);

      WaitUntil(() => ServerEntry("Receipt")?.Pages.Count == 2 && ServerEntry("Receipt").LockedBy == null, 60);
      var pages = ServerEntry("Receipt").Pages;
      Assert.Equal(new[] { 640, 480 }, pages.Select(p => p.Width));
    }
  }
}
