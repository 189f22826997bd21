/*
 * Holds one page image of a document: its file, location, orientation with matching rotation
 * degrees, crop quadrilateral, signatures and change flags. The rotation methods keep Orientation
 * and Degrees in step, turning a quarter or half turn each time and keeping mirrored states
 * mirrored. Cropping points are stored as (x, y) pairs and also exposed as a flat array.
 * InitCroppingPoints fills them from quad detection or from a default inset, then raises
 * CroppingPointsChanged. Dispose deletes the backing file through the file cache manager unless
 * the image came from the gallery.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Gallery;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Service;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Upload
{
  public class NewDocumentImage : IProcessedImage, IImageProcessingRequest, ISignatureContainer, IDisposable
  {
    // Document Image is binded to Screens, it should dispose the source file
    public bool ShouldDispose { get; set; }

    /// <summary>
    /// Dispose does not delete the file of a gallery image.
    /// </summary>
    public bool IsFromGallery { get; set; }

    public int GalleryPhotoId { get; set; }

    public string FileName { get; set; }

    public string FileLocation { get; set; }

    public string BurnedSignatureFileLocation { get; set; }

    public string ContentType { get; set; }

    public string Latitude { get; set; }

    public string Longitude { get; set; }

    /// <summary>
    /// Rotation in degrees; the rotate methods keep it in 0 to 359 and in step with Orientation.
    /// </summary>
    public double Degrees { get; set; }

    public double BlurValue { get; set; }

    public ImageOrientation Orientation { get; set; }

    public ImageProcessingOption ProcessingOption { get; set; }

    public byte[] Data { get; set; }

    /// <summary>
    /// Crop corners in order. The default set in InitCroppingPoints runs top-left, top-right,
    /// bottom-right, bottom-left.
    /// </summary>
    private readonly List<Tuple<int, int>> _croppingPoints = new List<Tuple<int, int>>();

    public IList<Tuple<int, int>> CroppingPoints
    {
      get { return _croppingPoints; }
      // The setter ignores its value; points change only through AddCroppingPoint and
      // ClearAllCroppingPoints.
      set { }
    }

    public int[] SerializedCroppingPoints
    {
      get
      {
        // Flattens to x0, y0, x1, y1 and so on: points (10,20) and (30,40) give [10,20,30,40], and
        // no points give an empty array.
        int[] result = new int[_croppingPoints.Count * 2];
        for ( int i = 0; i < _croppingPoints.Count; i++ )
        {
          result[i * 2] = _croppingPoints[i].Item1;
          result[( i * 2 ) + 1] = _croppingPoints[i].Item2;
        }
        return result;
      }
    }

    public ObservableCollection<Signature> Signatures { get; } = new ObservableCollection<Signature>();

    public bool IsSignatureBurned { get; set; }

    public int ImageId { get; set; }

    public int ImageNumber { get; set; }

    public bool IsAdded { get; set; }

    public bool IsRemoved { get; set; }

    public bool IsContentChanged { get; set; }

    public bool IsPropertyChanged { get; set; }

    public bool ShouldShowImageText { get; set; }
    public string Text { get; set; }

    public NewDocumentImage()
    {
      this.Orientation = ImageOrientation.Up; // default orientation = UP
      // BlurValue starts at -1 here, while the ImageEntity constructor leaves it at 0.
      this.BlurValue = -1;
    }

    public NewDocumentImage( ImageEntity i )
    {
      this.FileName = i.Name;
      this.FileLocation = i.FullPath;
      this.ImageId = i.Id;
      this.ContentType = i.Type;
      this.ImageNumber = i.PageNumber;
      this.Orientation = i.Orientation;
      this.Latitude = i.Latitude;
      this.Longitude = i.Longitude;
      this.ProcessingOption = ImageProcessingOption.None;
      // degrees is calculated by orientation
      switch ( this.Orientation )
      {
        // Up and all mirrored orientations match no case, so Degrees stays 0 for them.
        case ImageOrientation.Right: this.Degrees = 90.0; break;
        case ImageOrientation.Down: this.Degrees = 180.0; break;
        case ImageOrientation.Left: this.Degrees = 270.0; break;
      }
    }

    /// <summary>
    /// Copies flags, geometry and text, but not BurnedSignatureFileLocation, ContentType, Data,
    /// ShouldDispose or Signatures. Cropping points are added one by one, so the copy gets its own
    /// list while sharing the same FileLocation.
    /// </summary>
    public NewDocumentImage Clone()
    {
      NewDocumentImage newImage = new NewDocumentImage
      {
        IsFromGallery = this.IsFromGallery,
        GalleryPhotoId = this.GalleryPhotoId,
        FileName = this.FileName,
        FileLocation = this.FileLocation,
        Latitude = this.Latitude,
        Longitude = this.Longitude,
        Degrees = this.Degrees,
        Orientation = this.Orientation,
        ProcessingOption = this.ProcessingOption,
        IsSignatureBurned = this.IsSignatureBurned,
        ImageId = this.ImageId,
        ImageNumber = this.ImageNumber,
        IsAdded = this.IsAdded,
        IsRemoved = this.IsRemoved,
        IsContentChanged = this.IsContentChanged,
        IsPropertyChanged = this.IsPropertyChanged,
        ShouldShowImageText = this.ShouldShowImageText,
        BlurValue = this.BlurValue,
        Text = this.Text
      };
      if ( this.CroppingPoints != null )
      {
        newImage.ClearAllCroppingPoints();
        foreach ( var point in this.CroppingPoints )
        {
          newImage.AddCroppingPoint( point.Item1, point.Item2 );
        }
      }
      return newImage;
    }

    public void Dispose()
    {
      if ( !this.IsFromGallery && !string.IsNullOrEmpty( this.FileLocation ) )
        Mvx.IoCProvider.Resolve<IFileCacheManager>().RemoveFileAtLocation( this.FileLocation, true );
    }

    public void Rotate()
    {
      switch ( Orientation )
      {
        case ImageOrientation.Up: Orientation = ImageOrientation.Right; break;
        case ImageOrientation.Right: Orientation = ImageOrientation.Down; break;
        case ImageOrientation.Down: Orientation = ImageOrientation.Left; break;
        case ImageOrientation.Left: Orientation = ImageOrientation.Up; break;
        case ImageOrientation.UpMirrored: Orientation = ImageOrientation.RightMirrored; break;
        case ImageOrientation.RightMirrored: Orientation = ImageOrientation.DownMirrored; break;
        case ImageOrientation.DownMirrored: Orientation = ImageOrientation.LeftMirrored; break;
        case ImageOrientation.LeftMirrored: Orientation = ImageOrientation.UpMirrored; break;
      }
      // The modulo keeps the value in range: 270 + 90 gives 0.
      Degrees = ( Degrees + 90 ) % 360;
    }

    public void RotateLeft()
    {
      switch ( Orientation )
      {
        // Runs the cycle the other way from Rotate; mirrored states stay mirrored.
        case ImageOrientation.Up: Orientation = ImageOrientation.Left; break;
        case ImageOrientation.Left: Orientation = ImageOrientation.Down; break;
        case ImageOrientation.Down: Orientation = ImageOrientation.Right; break;
        case ImageOrientation.Right: Orientation = ImageOrientation.Up; break;
        case ImageOrientation.UpMirrored: Orientation = ImageOrientation.LeftMirrored; break;
        case ImageOrientation.LeftMirrored: Orientation = ImageOrientation.DownMirrored; break;
        case ImageOrientation.DownMirrored: Orientation = ImageOrientation.RightMirrored; break;
        case ImageOrientation.RightMirrored: Orientation = ImageOrientation.UpMirrored; break;
      }
      // Adding 270 turns 90 degrees the other way without going negative: 0 becomes 270 and 90
      // becomes 0.
      Degrees = ( Degrees + 270 ) % 360;
    }

    public void RotateRight()
    {
      // Same quarter turn as Rotate: Up to Right to Down to Left.
      Rotate();
    }

    public void RotateFlip()
    {
      switch ( Orientation )
      {
        case ImageOrientation.Up: Orientation = ImageOrientation.Down; break;
        case ImageOrientation.Down: Orientation = ImageOrientation.Up; break;
        case ImageOrientation.Left: Orientation = ImageOrientation.Right; break;
        case ImageOrientation.Right: Orientation = ImageOrientation.Left; break;
        case ImageOrientation.UpMirrored: Orientation = ImageOrientation.DownMirrored; break;
        case ImageOrientation.DownMirrored: Orientation = ImageOrientation.UpMirrored; break;
        case ImageOrientation.LeftMirrored: Orientation = ImageOrientation.RightMirrored; break;
        case ImageOrientation.RightMirrored: Orientation = ImageOrientation.LeftMirrored; break;
      }
      // A half turn: 270 + 180 = 450, and 450 % 360 = 90.
      Degrees = ( Degrees + 180 ) % 360;
    }

    public static ImageOrientation GetOrientation( int degrees )
    {
      // Any value other than 90, 180 or 270, such as 360 or a negative angle, maps to Up.
      ImageOrientation orientation = ImageOrientation.Up;
      switch ( degrees )
      {
        case 90: orientation = ImageOrientation.Right; break;
        case 180: orientation = ImageOrientation.Down; break;
        case 270: orientation = ImageOrientation.Left; break;
      }
      return orientation;
    }

    public void AddCroppingPoint( int x, int y )
    {
      _croppingPoints.Add( Tuple.Create( x, y ) );
    }

    public void ClearAllCroppingPoints()
    {
      _croppingPoints.Clear();
    }

    public async Task InitCroppingPoints()
    {
      IImageProcessingManager manager = Mvx.IoCProvider.Resolve<IImageProcessingManager>();
      ClearAllCroppingPoints();
      // Detection must return exactly eight values, the x and y of four corners. Anything else,
      // including null, falls back to the default quad.
      int[] imageProcessResult = await manager.DetectCropQuad( this );
      if ( imageProcessResult != null && imageProcessResult.Length == 8 )
      {
        for ( int i = 0; i < imageProcessResult.Length; i += 2 )
          AddCroppingPoint( imageProcessResult[i], imageProcessResult[i + 1] );
      }
      else
      {
        // not cropped, apply the default cropping points
        Tuple<int, int> imageSize = await Mvx.IoCProvider.Resolve<IImageProcessingUtil>().GetImageSizeAsync( FileLocation );
        // The default quad moves each edge in by one eighth, using integer division: 800x600 gives
        // (100,75), (700,75), (700,525) and (100,525).
        AddCroppingPoint( imageSize.Item1 / 8, imageSize.Item2 / 8 );
        AddCroppingPoint( ( imageSize.Item1 * 7 ) / 8, imageSize.Item2 / 8 );
        AddCroppingPoint( ( imageSize.Item1 * 7 ) / 8, ( imageSize.Item2 * 7 ) / 8 );
        AddCroppingPoint( imageSize.Item1 / 8, ( imageSize.Item2 * 7 ) / 8 );
      }
      // Raised in both branches, after the points are cleared and filled again.
      this.NotifyCroppingPointsChanged();
    }

    public event EventHandler CroppingPointsChanged;

    public void NotifyCroppingPointsChanged()
    {
      // With no subscribers the null-conditional call does nothing.
      CroppingPointsChanged?.Invoke( this, EventArgs.Empty );
    }
  }
}
