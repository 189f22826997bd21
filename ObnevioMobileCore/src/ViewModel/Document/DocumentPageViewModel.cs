/*
 * Presents one DocumentPage to a bound view. It splits the page image into a grid of tiles at a
 * power-of-two zoom level, exposes the page text, search hits and annotations, and buffers
 * freehand drawing points. Zoom changes flow from OverallScale or ZoomLevelScale through
 * ScaleUpdated into JumpToZoomLevel, which recomputes the grid through UpdateTileSize and
 * MakeTilesForZoomLevel and raises the dependent properties. ActivateImage and FirstLoadingImage
 * rebuild the grid at the current level. The page's Refreshed event drives PageOnRefreshed, and
 * freehand points go to CreateFreehandAction when a one-shot timer fires 1250 ms after drawing
 * stops.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Document;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Search;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Obnevio.Mobile.Core.ViewModel.Document
{
    public class DocumentPageViewModel : BaseViewModel
    {
        /// <summary>
        /// If behavior is true, viewmodel will update itself automatically at zoom level
        /// </summary>
        bool _behaviorEnabled = true;

        public Thumbnail Thumbnail
        {
            get
            {
                return _thumbnail;
            }
        }

        /// <summary>
        /// Captured once at construction and put into every Tile this instance builds, so tiles
        /// from successive rebuilds carry the same Ticks value.
        /// </summary>
        readonly long _ticks = DateTime.Now.Ticks;

        List<TileViewModel> _tiles;

        /// <summary>
        /// Created only in the constructor when the page is non-null; Thumbnail, ThumbnailRequest,
        /// SyncPageNum and PageOnRefreshed dereference it without a check.
        /// </summary>
        public Thumbnail _thumbnail;

        int _numOfRows; //rows of all tiles

        int _numOfColumns; //columns of all tiles

        /// <summary>
        /// A power-of-two exponent: at level n the tiles are built for the page scaled by 2^-n, so
        /// at level 2 a 2000-unit-wide page is tiled as 500 units.
        /// </summary>
        int _zoomLevel;

        /// <summary>
        /// The view's scale relative to the page as scaled for the current level; OverallScale
        /// divides it by 2^_zoomLevel to get the scale relative to the full page.
        /// </summary>
        float _zoomLevelScale;

        /// <summary>
        /// Starting tile size, which UpdateTileSize restores before enlarging: 256x256 on pads,
        /// 320x480 elsewhere.
        /// </summary>
        float _tilewidth = ((BaseApp.Device == DeviceType.Pad) ? 256 : 320); //default dimensions

        float _tileheight = ((BaseApp.Device == DeviceType.Pad) ? 256 : 480);

        public float TileWidth
        {
            get
            {
                return _tilewidth;
            }
            set
            {
                _tilewidth = value;
            }
        }

        /// <summary>
        /// indicate if the zoom scroll smaller than ThumbnailZoomThreshold
        /// </summary>
        public bool ShowFullsizeThumbnail;

        bool _enableScrollView;

        public bool EnableScrollView
        {
            get
            {
                // True when scrolling was enabled explicitly or when any tiles exist, so a
                // non-empty grid enables scrolling regardless of the stored flag.
                return _enableScrollView || _tiles != null && _tiles.Count > 0;
            }
            set
            {
                _enableScrollView = value;
                if (!_enableScrollView)
                {
                    // ShowFullsizeThumbnail is a plain field, so clearing it here raises no change
                    // notification of its own.
                    ShowFullsizeThumbnail = false;
                }
                RaisePropertyChanged(() => EnableScrollView);
            }
        }

        public ObservableCollection<AnnotationInfo> AnnotationInfos
        {
            get
            {
                if (Page == null)
                {
                    return null;
                }

                return Page.AnnotationInfos;
            }
        }

        #region Playground
        public int PlaygroundColor { get; set; }

        public void SetPlaygroundColor(int color)
        {
            PlaygroundColor = color;
            RaisePropertyChanged(() => PlaygroundColor);
        }

        public int PlaygroundThickness { get; set; }


        public void SetPlaygroundThickness(int thickness)
        {
            PlaygroundThickness = thickness;
            RaisePropertyChanged(() => PlaygroundThickness);
        }

        public int PlaygroundOpacity { get; set; }


        public void SetPlaygroundOpacity(int opacity)
        {
            PlaygroundOpacity = opacity;
            RaisePropertyChanged(() => PlaygroundOpacity);
        }

        /// <summary>
        /// RevertFreeHand treats null entries in this array as separators between strokes.
        /// </summary>
        public PointInfo[] PlaygroundPoints { get; set; }

        bool _isPlaygroundDrawing;

        public bool IsPlaygroundDrawing
        {
            get
            {
                return _isPlaygroundDrawing;
            }
            set
            {
                _isPlaygroundDrawing = value;
                // Starting a stroke cancels any pending save, and ending one starts a new 1250 ms
                // countdown, so points from quick successive strokes build up in PlaygroundPoints
                // and are saved together.
                if (value)
                {
                    StopTimer();
                }
                else
                {
                    StartTimer();
                }
            }
        }

        private void StopTimer()
        {
            if (_playgroundTimer != null)
            {
                _playgroundTimer.Cancel();
                _playgroundTimer.Dispose();
                _playgroundTimer = null;
            }
        }

        private void StartTimer()
        {
            // One-shot timer: due after 1250 ms with a period of 0, so it calls SavePlayground
            // once.
            _playgroundTimer = new PclTimer((state) =>
            {
                SavePlayground();
            }, null, 1250, 0);
        }

        PclTimer _playgroundTimer;

        public System.Action<PointInfo[]> CreateFreehandAction;

        public void SavePlayground()
        {
            // Stopping the timer first means that a direct call also cancels the pending timer, so
            // the same points are not handed on twice.
            StopTimer();
            if (PlaygroundPoints != null)
            {
                CreateFreehandAction?.Invoke(PlaygroundPoints);
                // Points are cleared after the callback even when CreateFreehandAction is null, so
                // in that case they are dropped.
                SetPlaygroundPoints(null);
            }
        }

        public void SetPlaygroundPoints(PointInfo[] points)
        {
            PlaygroundPoints = points;
            RaisePropertyChanged(() => PlaygroundPoints);
        }

        bool _showPlayground;

        public bool ShowPlayground
        {
            get
            {
                return _showPlayground;
            }
            set
            {
                _showPlayground = value;
                RaisePropertyChanged("ShowPlayground");
            }
        }

        public ICommand SetAnnotationPos
        {
            get;
            set;
        }

        bool _isPlayGroundSingleTab;

        public bool IsPlayGroundSingleTab
        {
            get
            {
                return _isPlayGroundSingleTab;
            }
            set
            {
                _isPlayGroundSingleTab = value;
                RaisePropertyChanged("IsPlayGroundSingleTab");
            }
        }

        public bool ShouldRenderAnnotationControls
        {
            get
            {
                // The settings manager is resolved from the IoC container on every read, and Page
                // is read without a null check.
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportEditAnnotations
                    && Page.BurnOnAnnotation;
            }
        }
        #endregion

        #region edit highlight
        public ICommand SelectAnnotationCommand
        {
            get;
            set;
        }

        public ICommand MoveAnnotationCommand
        {
            get;
            set;
        }

        public ICommand ReleaseTextViewSelectingCommand
        {
            get;
            set;
        }

        public ICommand EditTextCommand
        {
            get;
            set;
        }
        public int TextViewSelectionStartPos
        {
            get;
            set;
        }

        public int TextViewSelectionEndPos
        {
            get;
            set;
        }

        AnnotationInfo _selectedAnnotationInfo;

        public AnnotationInfo SelectedAnnotationInfo
        {
            get
            {
                return _selectedAnnotationInfo;
            }
            set
            {
                // Passing through null with its own notification makes bound views react even when
                // the same annotation instance is assigned again.
                _selectedAnnotationInfo = null;
                RaisePropertyChanged("SelectedAnnotationInfo");
                _selectedAnnotationInfo = value;
                RaisePropertyChanged("SelectedAnnotationInfo");
            }
        }
        #endregion

        #region undo actions
        public void RevertFreeHand()
        {
            if (PlaygroundPoints == null || PlaygroundPoints.Length == 0)
            {
                return;
            }

            // Scans back to the last null separator and keeps only the points before it, which
            // removes the last stroke and its separator. Example: [a, b, null, c, d] stops at
            // index 2 and keeps [a, b]; a trailing null, as in [a, null], is found first, so only
            // it goes. If there is no null the loop ends at -1, and a null at index 0 gives 0;
            // both clear all points.
            int index = PlaygroundPoints.Length - 1;

            for (; index >= 0; index--)
            {
                if (PlaygroundPoints[index] == null)
                {
                    break;
                }
            }

            if (index <= 0)
            {
                SetPlaygroundPoints(null);
                return;
            }

            var pointsNew = new PointInfo[index];
            Array.Copy(PlaygroundPoints, pointsNew, index);
            SetPlaygroundPoints(pointsNew);
        }
        #endregion

        public bool CanModifyAnnotation
        {
            get
            {
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportEditAnnotations && Page.Entry.CanAnnotate
                    && !Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsReadOnly //Can't modify annotation in readonly mode
                    && Page.VersionNum == 0; //Can't delete from history
            }
        }

        public float TileHeight
        {
            get
            {
                return _tileheight;
            }
            set
            {
                _tileheight = value;
            }
        }

        public float ScaledTileWidth
        {
            get
            {
                // Tile size in full-page units: a 320-wide tile at zoom level 2 covers 1280 units
                // of the page.
                return TileWidth * (float)Math.Pow(2, _zoomLevel);
            }
        }

        public float ScaledTileHeight
        {
            get
            {
                return TileHeight * (float)Math.Pow(2, _zoomLevel);
            }
        }

        /// <summary>
        /// Dynamically control tile size
        /// </summary>
        public void UpdateTileSize()
        {
            // Callers first set NumOfRows and NumOfColumns from the default tile size. Each pass
            // doubles both tile dimensions, which quarters the tile count. It stops once no more
            // than four 5x5 blocks of default tiles remain or the width reaches its cap (1024 on
            // pads, 1280 elsewhere), so there are at most two doublings. Example on a phone: 20
            // rows by 10 columns gives 200 / 25 = 8, and one pass makes 640x960 tiles and leaves
            // 2.
            int tileCount = NumOfRows * NumOfColumns / (5 * 5);
            // Resetting to the defaults first keeps repeated calls from compounding earlier
            // doublings.
            _tilewidth = BaseApp.Device == DeviceType.Pad ? 256 : 320;
            _tileheight = (BaseApp.Device == DeviceType.Pad ? 256 : 480);
            while (tileCount > 4 && _tilewidth < ((BaseApp.Device == DeviceType.Pad) ? 1024 : 1280))
            {
                _tilewidth *= 2;
                _tileheight *= 2;
                tileCount /= 4;
                RaisePropertyChanged(() => TileHeight);
                RaisePropertyChanged(() => TileWidth);
                RaisePropertyChanged(() => ScaledTileHeight);
                RaisePropertyChanged(() => ScaledTileWidth);
            }
        }

        public int ZoomLevels
        {
            get
            {
                return 4;
            }
        }

        public DocumentPage Page {get; set;}

        public List<TileViewModel> Tiles
        {
            get
            {
                // Never returns null: an unset list reads as a new empty list, which is not
                // stored.
                return _tiles ?? new List<TileViewModel>();
            }
            set
            {
                _tiles = value;
                RaisePropertyChanged(() => Tiles);
            }
        }

        public int PageRotation
        {
            get
            {
                return Page.Rotation;
            }
        }

        public int NumOfRows
        {
            get
            {
                return _numOfRows;
            }
            set
            {
                _numOfRows = value;
                RaisePropertyChanged(() => NumOfRows);
            }
        }

        public int NumOfColumns
        {
            get
            {
                return _numOfColumns;
            }
            set
            {
                _numOfColumns = value;
                RaisePropertyChanged(() => NumOfColumns);
            }
        }

        public string PageString
        {
            get
            {
                return Page.Text;
            }
        }

        public List<SearchResultOffset> OffsetLocations
        {
            get
            {
                return Page.Location;
            }
        }

        public int SearchHitColor
        {
            get
            {
                return Page.SearchHitColor;
            }
        }

        public float Width
        {
            get
            {
                return Page.Width;
            }
        }

        public float Height
        {
            get
            {
                return Page.Height;
            }
        }

        bool _refreshPageView;

        public float ZoomLevelWidth
        {
            get
            {
                // Page size scaled down to the current level: a 2000-unit-wide page at level 1
                // gives 1000.
                return Page.Width * (float)Math.Pow(2, -_zoomLevel);
            }
        }

        public float ZoomLevelHeight
        {
            get
            {
                return Page.Height * (float)Math.Pow(2, -_zoomLevel);
            }
        }

        public float ZoomLevelScale
        {
            get
            {
                return _zoomLevelScale;
            }
            set
            {
                _zoomLevelScale = value;
                ScaleUpdated();
            }
        }

        public int ZoomLevel
        {
            get
            {
                // Clamped so readers never see a negative level; the setter goes through
                // JumpToZoomLevel, so setting it rebuilds the tiles.
                return Math.Max(0, _zoomLevel);
            }
            set
            {
                JumpToZoomLevel(value);
            }
        }

        public float OverallScale
        {
            get
            {
                // Example: a ZoomLevelScale of 3 at level 1 gives 1.5. The setter inverts this, so
                // setting 1.5 at level 1 stores 3 and then runs ScaleUpdated.
                return ZoomLevelScale / (float)Math.Pow(2, _zoomLevel);
            }
            set
            {
                ZoomLevelScale = value * (float)Math.Pow(2, _zoomLevel);
            }
        }

        public ICommand SingleTapCommand
        {
            get;
            set;
        }

        float _maxScale;

        public float MaxScale
        {
            get
            {
                return _maxScale;
            }
            set
            {
                _maxScale = value;
                RaisePropertyChanged(() => MaxScale);
            }
        }

        public bool BehaviorEnabled
        {
            get
            {
                return _behaviorEnabled;
            }
            set
            {
                _behaviorEnabled = value;
                RaisePropertyChanged(() => BehaviorEnabled);
                if (!_behaviorEnabled)
                {
                    // Turning the behavior off zeroes the level scale without running
                    // ScaleUpdated. Reassigning Tiles to itself re-raises its notification, and an
                    // unset list becomes a stored empty one here.
                    _zoomLevelScale = 0;
                    RaisePropertyChanged(() => ZoomLevelScale);
                    Tiles = Tiles;
                }
            }
        }

        /// <summary>
        /// Plot tiles at Zoom Level
        /// </summary>
        /// <returns>The tiles for zoom level.</returns>
        /// <param name="level">Level.</param>
        List<TileViewModel> MakeTilesForZoomLevel(int level)
        {
            float zoomLevelScale = (float)Math.Pow(2, -_zoomLevel);
            var tiles = new List<TileViewModel>();
            // The grid is sized twice: first with the default tile size so UpdateTileSize can
            // judge the tile count, then with the possibly enlarged tile size.
            float scaledWidth = zoomLevelScale * Page.Width;
            float scaledHeight = zoomLevelScale * Page.Height;
                
            NumOfRows = Convert.ToInt32(Math.Ceiling(scaledHeight / (BaseApp.Device == DeviceType.Pad ? 256 : 480)));
            NumOfColumns = Convert.ToInt32(Math.Ceiling(scaledWidth / (BaseApp.Device == DeviceType.Pad ? 256 : 320)));
            UpdateTileSize();
            NumOfRows = Convert.ToInt32(Math.Ceiling(scaledHeight / TileHeight));
            NumOfColumns = Convert.ToInt32(Math.Ceiling(scaledWidth / TileWidth));
            //Initialize a thumbnail, view model would use a thumbnail rather than send directly fetch
            if (ShowFullsizeThumbnail && Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1020AndUp)
            {
                // NumOfRows and NumOfColumns are already updated when this empty list is returned.
                return new List<TileViewModel>();
            }
            //Plot tiles
            for (int y = 0; y < NumOfRows; y++)
            {
                float tileHeight = TileHeight;
                if (y == NumOfRows - 1)
                {
                    // The last row gets only the remaining height, and the -1/+1 keeps an exact
                    // multiple from giving 0. Example: a scaledHeight of 1000 with 480-high tiles
                    // gives 3 rows and a last row of 999 % 480 + 1 = 40; 960 gives a full 480.
                    tileHeight = (scaledHeight - 1) % TileHeight + 1;
                }


                for (int x = 0; x < NumOfColumns; x++)
                {
                    // The Tile request carries the full tile size and a one-based page number,
                    // while the TileViewModel's own Width and Height get the clipped size below.
                    var tile = new TileViewModel(new Tile()
                        {
                            DocumentID = Page.Entry.Entity.EntryID,
                            SearchID = Page.Context.MobileSearchCacheId ?? "",
                            IsLandscape = false,
                            PageNumber = Page.PageNum + 1,
                            Rotation = 0,
                            Scale = zoomLevelScale,
                            ShouldShowAnnotation = Page.BurnOnAnnotation,
                            Ticks = _ticks,
                            X = x,
                            Y = y,
                            Width = (int)TileWidth,
                            Height = (int)TileHeight,
                            VersionNum = Page.VersionNum
                        });
                    float tileWidth = TileWidth;
                    if (x == NumOfColumns - 1)
                    {
                        tileWidth = (scaledWidth - 1) % TileWidth + 1;
                    }
                    tile.Width = tileWidth;
                    tile.Height = tileHeight;
                    tiles.Add(tile);
                }
            }
            return tiles;
        }

        /// <summary>
        /// Update zoom level and tile positions when scale updated
        /// </summary>
        private void ScaleUpdated()
        {
            //figure out what zoom level we would need to make the document fill the screen.
            int zoomlevel = (int)Math.Ceiling(Math.Log(1 / OverallScale));
            // The level comes from the natural logarithm of 1 / OverallScale, rounded up and
            // clamped at 0. Example: 0.25 gives ln 4 = 1.39, so level 2; 0.5 gives ln 2 = 0.69, so
            // level 1; any scale of 1 or more gives 0.
            zoomlevel = Math.Max(0, zoomlevel);
            JumpToZoomLevel(zoomlevel);
        }

        /// <summary>
        /// True only until the first JumpToZoomLevel completes; it chooses the platform thumbnail
        /// rule and keeps the current ZoomLevelScale on that first call.
        /// </summary>
        private bool initial = true;

        private void JumpToZoomLevel(int zoomLevel)
        {
            if (Tiles == null)
            {
                return;
            }

            var oldZoomLevel = _zoomLevel;
            // The new level is stored before the platform checks, so ZoomLevelWidth and
            // ScaledTileWidth in the iOS case already reflect it.
            _zoomLevel = zoomLevel;

            var oldShowFullsizeThumbnail = ShowFullsizeThumbnail;
            if (initial)
            {
                // On the first call Android and Windows always turn the full-size thumbnail on.
                // iOS leaves it unchanged only when the level changes and the scaled page is
                // larger than one tile in both dimensions.
                switch (BaseApp.Platform)
                {
                    case PlatformType.Android:
                        if (initial)
                        {
                            ShowFullsizeThumbnail = true;
                        }
                        break;
                    case PlatformType.Windows:
                        if (initial || zoomLevel == oldZoomLevel)
                        {
                            ShowFullsizeThumbnail = true;
                        }
                        break;
                    case PlatformType.iOS:
                        if ((!initial || ZoomLevelWidth > ScaledTileWidth && ZoomLevelHeight > ScaledTileHeight) && zoomLevel != oldZoomLevel)
                        {
                            break;
                        }
                        ShowFullsizeThumbnail = true;
                        break;
                    default:
                        break;
                }
            }

            if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1020AndUp)
            {
                //Don't use thumbnail if server doesn't support it
                ShowFullsizeThumbnail = false;
                // Copying the forced false into the saved value keeps the restore at the end from
                // turning the thumbnail back on.
                oldShowFullsizeThumbnail = ShowFullsizeThumbnail;
            }

            MaxScale = (float)Math.Pow(2, _zoomLevel);

            // After the first call the level scale is multiplied by 2^(new - old), so OverallScale
            // is unchanged across a level change. Example: 1.5 at level 0 jumping to level 2
            // becomes 6, and 6 / 4 is still 1.5.
            _zoomLevelScale = initial ? _zoomLevelScale : _zoomLevelScale * (float)Math.Pow(2, zoomLevel - oldZoomLevel);
            float zoomLevelScale = (float)Math.Pow(2, -_zoomLevel);
            float scaledWidth = zoomLevelScale * Page.Width;
            float scaledHeight = zoomLevelScale * Page.Height;

            // Same two-step sizing as in MakeTilesForZoomLevel, done here so NumOfRows and
            // NumOfColumns are current before the notifications below.
            NumOfRows = Convert.ToInt32(Math.Ceiling(scaledHeight / (BaseApp.Device == DeviceType.Pad ? 256 : 480)));
            NumOfColumns = Convert.ToInt32(Math.Ceiling(scaledWidth / (BaseApp.Device == DeviceType.Pad ? 256 : 320)));
            UpdateTileSize();
            NumOfRows = Convert.ToInt32(Math.Ceiling(scaledHeight / TileHeight));
            NumOfColumns = Convert.ToInt32(Math.Ceiling(scaledWidth / TileWidth));

            RaisePropertyChanged(() => ScaledTileHeight);
            RaisePropertyChanged(() => ScaledTileWidth);
            RaisePropertyChanged(() => ScaledTileHeight);
            RaisePropertyChanged(() => ScaledTileWidth);
            RaisePropertyChanged(() => ZoomLevelWidth);
            RaisePropertyChanged(() => ZoomLevelHeight);
            RaisePropertyChanged(() => ZoomLevelScale);
            RaisePropertyChanged(() => ZoomLevel);


            Tiles = MakeTilesForZoomLevel(_zoomLevel);

            // MakeTilesForZoomLevel has already read the flag as set above. Restoring the earlier
            // value limits the platform rule to this one tile build.
            ShowFullsizeThumbnail = oldShowFullsizeThumbnail;

            initial = false;
        }

        /// <summary>
        /// Initializes the text and search hits from server
        /// </summary>
        public void ActivateText()
        {
            // A download starts only when the page has no text and none is in progress. The
            // properties are raised at once, and PageOnRefreshed raises the text properties again
            // when the page reports IsTextRefreshed.
            if (string.IsNullOrWhiteSpace(Page.Text) && !Page.IsDownloading)
            {
                Page.DownloadText();
                RaisePropertyChanged(() => IsDownloading);
                RaisePropertyChanged(() => PageString);
                RaisePropertyChanged(() => SearchHitColor);
                RaisePropertyChanged(() => OffsetLocations);
            }
        }

        /// <summary>
        /// Initialize tiles
        /// </summary>
        public void ActivateImage(bool reset = false)
        {
            // With reset, the grid is rebuilt at the current level without changing the level, and
            // RefreshPageView is then raised for the view.
            if (reset || Tiles == null)
            {
                MaxScale = (float)Math.Pow(2, _zoomLevel);
                RaisePropertyChanged(() => ScaledTileHeight);
                RaisePropertyChanged(() => ScaledTileWidth);
                RaisePropertyChanged(() => ZoomLevelScale);
                RaisePropertyChanged(() => ZoomLevelWidth);
                RaisePropertyChanged(() => ZoomLevelHeight);
                RaisePropertyChanged(() => ZoomLevel);
                RaisePropertyChanged(() => Width);
                RaisePropertyChanged(() => Height);
                RaisePropertyChanged(() => PageString);
                Tiles = MakeTilesForZoomLevel(_zoomLevel);
                RefreshPageView = true;
            }
        }

        public void FirstLoadingImage()
        {
            MaxScale = (float)Math.Pow(2, _zoomLevel);
            RaisePropertyChanged(() => ScaledTileHeight);
            RaisePropertyChanged(() => ScaledTileWidth);
            RaisePropertyChanged(() => ZoomLevelScale);
            RaisePropertyChanged(() => ZoomLevelWidth);
            RaisePropertyChanged(() => ZoomLevelHeight);
            RaisePropertyChanged(() => ZoomLevel);
            RaisePropertyChanged(() => Width);
            RaisePropertyChanged(() => Height);
            bool oldShowFullsizeThumbnail = ShowFullsizeThumbnail;
            // Forcing the flag on means that, when the server reports IsWSVersion1020AndUp, this
            // build yields no tiles; the earlier value is restored afterwards.
            ShowFullsizeThumbnail = true;
            Tiles = MakeTilesForZoomLevel(_zoomLevel);
            ShowFullsizeThumbnail = oldShowFullsizeThumbnail;
            RefreshPageView = true;
        }

        /// <summary>
        /// Sync tiles with documnetPage after document jumps to new page
        /// </summary>
        public void SyncPageNum()
        {
            if (Tiles != null)
            {
                foreach (var tile in Tiles)
                {
                    // Tiles and the thumbnail use one-based page numbers, hence PageNum + 1.
                    tile.TileProperty.PageNumber = Page.PageNum + 1;
                }
            }
            _thumbnail.PageNumber = Page.PageNum + 1;
            RaisePropertyChanged(() => Tiles);
            RaisePropertyChanged(() => Thumbnail);
        }

        private void PageOnRefreshed(object sender, EventArgs e)
        {
            //As long as the data source is updated outside the UI thread
            //Client must refresh View

            var eventArgs = e as DocumentPage.DocumentPageRefreshEventArgs;
            if (eventArgs != null && eventArgs.IsTextRefreshed)
            {
                RaisePropertyChanged(() => Text);
                RaisePropertyChanged(() => IsTextInHtmlFormat);
                RaisePropertyChanged(() => SearchHitColor);
                RaisePropertyChanged(() => OffsetLocations);
                RaisePropertyChanged(() => IsDownloading);
            }
            else
            {
                // Any refresh that is not a text refresh is handled as an image change: this
                // page's cached normal and thumbnail images are dropped, and the tile grid is
                // rebuilt.
                ClearImageCache();
                _thumbnail.ShouldShowAnnotation = Page.BurnOnAnnotation;
                RaisePropertyChanged(() => ShouldRenderAnnotationControls);
                RaisePropertyChanged(() => Width);
                RaisePropertyChanged(() => Height);
                RaisePropertyChanged(() => Thumbnail);
                ActivateImage(reset: true); //force tiles to refresh

                if (Page._isRotating)
                {
                    //rotate view should be updated in main thread
                    //Don't check need of invoke on main thread to avoid async invokes.
                    InvokeOnMainThread(() =>
                    {
                        RaisePropertyChanged(() => PageRotation);
                    }, true);
                }
            }
        }

        /// <summary>
        /// Clears the image caches
        /// </summary>
        public void ClearImageCache()
        {
            // Removes only cached Normal and Thumbnail images whose entry id and page id match
            // this page; null requests are skipped.
            Mvx.IoCProvider.Resolve<IImageCacheManager>().RemoveImagesWithPredicate((req) =>
                req != null && req.EntryId == Page.Entry.Entity.EntryID && req.PageId == Page.PageNum && (req.Type == FileCacheType.Normal || req.Type == FileCacheType.Thumbnail));
        }
            

        public DocumentPageViewModel(DocumentPage page)
        {
            if (Page != null)
            {
                Page.Refreshed -= PageOnRefreshed;
            }
            Page = page;
            if (Page != null)
            {
                Page.Refreshed += PageOnRefreshed;

                // The thumbnail gets the one-based page number, the page version and its
                // annotation setting, and the search id falls back to an empty string, as for the
                // tiles.
                _thumbnail = new Thumbnail(Page.Entry.Entity.EntryID, Page.PageNum + 1, Page.VersionNum, page.BurnOnAnnotation)
                {
                    SearchId = Page.Context.MobileSearchCacheId ?? ""
                };
                RaisePropertyChanged(() => Thumbnail);
            }
        }

        public FileCacheRequest ThumbnailRequest {
            get
            {
                return _thumbnail.ImageRequest;
            }
        }

        string _modifiedPageText;

        public string ModifiedPageText
        {
            get
            {
                return _modifiedPageText;
            }
            set
            {
                _modifiedPageText = value;
            }
        }

        public bool RefreshPageView
        {
            get
            {
                return _refreshPageView;
            }
            set
            {
                _refreshPageView = value;
                RaisePropertyChanged(() => RefreshPageView);
            }
        }

        public bool IsDownloading
        {
            get
            {
                return Page != null ? Page.IsDownloading : false;
            }
        }

        bool _hasTextChanged;

        public bool HasTextChanged
        {
            get
            {
                return _hasTextChanged;
            }
            set
            {
                _hasTextChanged = value;
                // Only a reset to false is announced; setting true changes the field without a
                // notification.
                if (!value)
                {
                    RaisePropertyChanged("HasTextChanged");
                }
            }
        }

        bool _isTextEditable;

        /// <summary>
        /// A helper property to cooperate with crossview
        /// </summary>
        public string Text
        {
            get
            {
                // Falls back to the localized no-text string when the page is missing or its text
                // is blank.
                if (Page != null && !string.IsNullOrWhiteSpace(Page.Text))
                {
                    return Page.Text;
                }
                return Strings.UI_DOCUMENT_NO_TEXT;
            }
        }

        public bool IsTextInHtmlFormat
        {
            get
            {
                // Text is reported as HTML only when the create-text-mode-annotation addon is off.
                return Page != null && Page.IsTextInHtmlFormat
                    && !Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportCreateTextModeAnnotation;
            }
        }

        public DocumentViewMode Mode
        {
            get
            {
                return _mode;
            }
            set
            {
                _mode = value;
                // Only IsShowingImage is announced; Mode itself raises no notification.
                RaisePropertyChanged(() =>  IsShowingImage);
            }
        }

        public bool IsShowingImage
        {
            get
            {
                return Mode == DocumentViewMode.Image;
            }
        }

        #region Text Editing

        public ICommand EditBeginPosCommand
        {
            get
            {
                return _editBeginPosCommand;
            }
            set
            {
                _editBeginPosCommand = value;
                RaisePropertyChanged("EditBeginPosCommand");
            }
        }

        public ICommand EditEndPosCommand
        {
            get
            {
                return _editEndPosCommand;
            }
            set
            {
                _editEndPosCommand = value;
                RaisePropertyChanged("EditEndPosCommand");
            }
        }

        public bool IsTextEditable
        {
            get
            {
                return _isTextEditable;
            }
            set
            {
                _isTextEditable = value;
                RaisePropertyChanged("IsTextEditable");
            }
        }

        #endregion

        DocumentViewMode _mode;

        public bool HasImage
        {
            get
            {
                return Page.HasImage;
            }
        }

        public string NoImageString
        {
            get
            {
                return Strings.UI_PAGE_CONTAINS_NO_IMAGE;
            }
        }

        ICommand _editBeginPosCommand;

        ICommand _editEndPosCommand;
    }
}
