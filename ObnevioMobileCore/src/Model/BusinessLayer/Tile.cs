/*
 * Describes one rendered region of a document page by page, position, scale, rotation, orientation
 * and annotation setting. It builds both a direct image URL and a cached download request for that
 * region. The request picks the newer or older tile web service from a server version flag and
 * registers the static TileIndicator. That one indicator counts in-flight downloads per page for
 * all tiles and thumbnails. It publishes a messenger message when a page's first download starts
 * and when its last one finishes. A failed response stores its error on the indicator until some
 * page's downloads finish.
 */
using System;
using System.Collections.Generic;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Document;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    public class Tile : ITileEntity
    {
        public int Id { get; set; }

        public int DocumentID { get; set; }

        public string SearchID { get; set; }

        public int PageNumber { get; set; }

        public int Rotation { get; set; }

        public float Scale { get; set; }

        public int X { get; set; }

        public int Y { get; set; }

        public bool IsLandscape { get; set; }

        public long Ticks { get; set; }

        public bool ShouldShowAnnotation { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public int VersionNum { get; set; }

        /// <summary>
        /// Gets the image url.
        /// </summary>
        /// <value>
        /// The image url.
        /// </value>
        public string ImageUrl
        {
            get
            {
                // place all querystring values into same string to use as cache id. (Avoiding the issue wherein the querystirng paramater order changes,
                // and we get a different cache id later on so it doesn't match up the url with the correct data.)
                return _serverUrl + "?" + string.Format("id={0}&pagenum={1}&rotation={2}&scale={3}&x={4}&y={5}&searchID={6}&time={7}&landscapeMode={8}&showAnnotation={9}&width={10}&height={11}", DocumentID, PageNumber, Rotation, (int)(Scale * 100), X, Y, SearchID, Ticks, IsLandscape ? 1 : 0, ShouldShowAnnotation ? 1 : 0, Width, Height);
            }
        }

        public FileCacheRequest ImageRequest
        {
            get
            {
                // This string is the cache key, paired with DocumentID and FileCacheType.Tile. It
                // includes the current repository id and VersionNum, so the same region in another
                // repository or version is cached separately.
                var ret = new FileCacheRequest(DocumentID, FileCacheType.Tile, String.Format("repoId={0}&rotation={1}&scale={2}&x={3}&y={4}&searchID={5}&landscapeMode={6}&showAnnotation={7}&width={8}&height={9}&version={10}", Mvx.IoCProvider.Resolve<IUserSettingsManager>().CurrentRepositoryId, Rotation, (int) (Scale * 100), X, Y, SearchID, IsLandscape ? 1 : 0, ShouldShowAnnotation ? 1 : 0, Width, Height, VersionNum))
                {
#pragma warning disable CS0612 // 'GetTileDataWS' is obsolete
                    // When the server reports version 1000 or later, the newer request is used,
                    // which also sends width, height and version. The older request carries none
                    // of these.
                    HttpRequest = Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1000AndUp ? (IWebService)new GetTileDataNewWS
#pragma warning restore CS0612 // 'GetTileDataWS' is obsolete
                    {
                        RequestData = new GetTileDataNewRequest
                        {
                            id = DocumentID,
                            landscapeMode = IsLandscape ? 1 : 0,
                            pagenum = PageNumber,
                            rotation = Rotation,
                            scale = (int)(Scale * 100),
                            searchID = SearchID,
                            annotation = ShouldShowAnnotation ? 1 : 0,
                            time = Ticks,
                            x = X,
                            y = Y,
                            width = Width,
                            height = Height,
                            version = VersionNum
                        },
                        ShouldShowAlert = false
                    }
                    : new GetTileDataWS
                    {
                        RequestData = new GetTileDataRequest
                        {
                            EntryID = DocumentID,
                            IsLandScape = IsLandscape ? 1 : 0,
                            PageNumber = PageNumber,
                            Rotation = Rotation,
                            Scale = (int) (Scale * 100),
                            SearchID = SearchID,
                            ShouldShowAnnotation = ShouldShowAnnotation ? 1 : 0,
                            Ticks = Ticks,
                            X = X,
                            Y = Y
                        },
                        ShouldShowAlert = false
                    }
                };

                // PageId is zero-based, so page 1 maps to 0. This matches the page id
                // TileIndicator computes from the request.
                ret.PageId = PageNumber - 1;
                // Registers the shared static indicator, so every tile request is counted against
                // its page together with thumbnail requests.
                ret.HttpRequest.AddIndicator(TileIndicator);
                ret.HttpRequest.AddResponseCallback(delegate(IWebService ws)
                {
                    if (ws.HasError)
                    {
                        if (Mvx.IoCProvider.CanResolve<Util.INLogUtil>())
                        {
                            // Braces in the error text are doubled so they read as literals under
                            // composite formatting.
                            Mvx.IoCProvider.Resolve<Util.INLogUtil>().Error(
                                ws.Error.ToString().Replace("{", "{{").Replace("}", "}}"), "");
                        }

                        // The error stays on the shared indicator until StopIndicating sees a page
                        // with no remaining downloads.
                        TileIndicator.Error = ws.Error;
                    }
                });
                return ret;
            }
        }

        /// <summary>
        /// Built once per Tile from BaseWebService.ServerUri and used only by ImageUrl.
        /// </summary>
        private readonly string _serverUrl = new Uri(BaseWebService.ServerUri, "WebAccessMobile/GetTileDataIphone.aspx").ToString();

        /// <summary>
        /// A single static instance shared across all tiles. Thumbnail also registers and writes to
        /// it, so counts and Error cover both kinds of request.
        /// </summary>
        public static readonly TileIndicator TileIndicator = new TileIndicator();
    }

    public class TileIndicator : IWebServiceIndicator
    {
        /// <summary>
        /// Maps a zero-based page id to its number of in-flight requests, and also serves as the
        /// lock for both methods.
        /// </summary>
        private readonly Dictionary<int, int> _count = new Dictionary<int, int>();
        public Error Error { get; set; }

        public void StartIndicating(IWebService ws)
        {
            lock (_count)
            {
                // A request of any other type is counted under page id 0.
                int pageId = 0;
                if(ws is GetTileDataWS)
                {
                    pageId = (ws as GetTileDataWS).RequestData.PageNumber - 1;
                } else if(ws is GetTileDataNewWS)
                {
                    pageId = (ws as GetTileDataNewWS).RequestData.pagenum - 1;
                } else if (ws is GetThumbnailWS)
                {
                    pageId = (ws as GetThumbnailWS).RequestData.PageNumber - 1;
                }
                else if (ws is GetThumbnailnewWS)
                {
                    pageId = (ws as GetThumbnailnewWS).RequestData.pageNum - 1;
                }

                if (!_count.ContainsKey(pageId)) _count.Add(pageId, 0);
                // Entries are removed when they reach zero, so this fires only for the first
                // active request of a page. For example, two tiles starting on page 3 publish one
                // "not complete" message for PageId 2, and the second start only increments the
                // count.
                if (_count[pageId] == 0)
                {
                    Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new AllTilesDownloadedMessage(this)
                        {
                            DownloadComplete = false,
                            PageId = pageId
                        });
                }
                _count[pageId]++;
                if (Mvx.IoCProvider.CanResolve<Util.INLogUtil>())
                {
                    Mvx.IoCProvider.Resolve<Util.INLogUtil>().Trace(String.Format("Start downloading tile: {0}", _count),
                                                         "");
                }
            }
        }

        public void StopIndicating(IWebService ws)
        {
            lock (_count)
            {
                int pageId = 0;
                if (ws is GetTileDataWS)
                {
                    pageId = (ws as GetTileDataWS).RequestData.PageNumber - 1;
                }
                else if (ws is GetTileDataNewWS)
                {
                    pageId = (ws as GetTileDataNewWS).RequestData.pagenum - 1;
                }
                else if (ws is GetThumbnailWS)
                {
                    pageId = (ws as GetThumbnailWS).RequestData.PageNumber - 1;
                }
                else if (ws is GetThumbnailnewWS)
                {
                    pageId = (ws as GetThumbnailnewWS).RequestData.pageNum - 1;
                }

                // A stop for a page with no count is ignored by the counter. Removing the page at
                // zero makes the next start publish again.
                if (_count.ContainsKey(pageId))
                {
                    _count[pageId]--;
                    if (_count[pageId] <= 0)
                    {
                        _count.Remove(pageId);
                    }
                }

                if (Mvx.IoCProvider.CanResolve<Util.INLogUtil>())
                {
                    Mvx.IoCProvider.Resolve<Util.INLogUtil>().Trace(String.Format("Stop downloading tile: {0}", _count),
                                                         "");
                }
                // Fires whenever the page has no count after this stop, including a stop with no
                // matching start. With two requests on a page, the first stop only drops the count
                // to 1, and the second removes the page and publishes "complete".
                if (!_count.ContainsKey(pageId))
                {
                    Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new AllTilesDownloadedMessage(this)
                    {
                        DownloadComplete = true,
                        PageId = pageId
                    });
                    // Error is one value for all pages, so any page finishing clears an error that
                    // another page's request may have set.
                    if (Error != null)
                    {
                        Error = null;
                    }
                }
            }
        }
    }
}
