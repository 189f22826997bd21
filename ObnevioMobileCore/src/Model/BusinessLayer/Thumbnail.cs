using System;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Document;
using MvvmCross;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Representation of a thumbnail for a document display in repository for touch devices.
    /// </summary>
    public class Thumbnail : UpdatableObject, IThumbnailEntity
    {
        /// <summary>
        /// Note that the server only support one size thumbnails now, thie width and height can not be changed by touch for now.
        /// </summary>
        public int Width { get; set; } = 250;
        /// <summary>
        /// Note that the server only support one size thumbnails now, thie width and height can not be changed by touch for now.
        /// </summary>
        public int Height { get; set; } = 250;
        
        public int Id { get; set; }
        public int EntryID { get; set; }
        public int PageNumber { get; set; }
        public bool IsSelected { get; set; }
        public string SearchId { get; set; }
        public int VersionNum { get; set; }

        public string PageNumberStr
        {
            get
            {
                return PageNumber.ToString();
            }
        }

        public Thumbnail(int entryId, int pageNum, int versionNum = 0, bool annotation = false)
        {
            EntryID = entryId;
            PageNumber = pageNum;
            ShouldShowAnnotation = annotation;
            VersionNum = versionNum;
        }

        /// <summary>
        /// Whether the annotations should be shown on the thumbnail
        /// </summary>
        public bool ShouldShowAnnotation { get; set; }

        /// <summary>
        /// The thumbnail endpoint is resolved against ServerUri once per instance, so a server
        /// change after construction is not reflected in ImageUrl.
        /// </summary>
        private readonly string _serverUrl = new Uri(BaseWebService.ServerUri, "WebAccessMobile/thumbnail.aspx").ToString();
        /// <summary>
        /// RepoName is captured at construction, while ImageUrl resolves CurrentRepositoryId on
        /// every read, so the two can come from different moments.
        /// </summary>
        private readonly string _repo = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName;

        /// <summary>
        /// Get the Url of this thumbnail.
        /// </summary>
        public string ImageUrl
        {
            get
            {
                return _serverUrl + "?" + string.Format("repoId={0}&r={1}&i={2}&p={3}", Mvx.IoCProvider.Resolve<IUserSettingsManager>().CurrentRepositoryId, _repo, EntryID, PageNumber);
            }
        }

        public FileCacheRequest ImageRequest
        {
            get
            {
                // The cache key joins width, height, annotation flag and version, e.g.
                // "250,250,1,3", so switching annotations or version never reuses another
                // variant's cached file.
                var ret = new FileCacheRequest(EntryID, FileCacheType.Thumbnail, String.Format("{0},{1},{2},{3}", Width, Height, ShouldShowAnnotation ? 1 : 0, VersionNum))
                {
#pragma warning disable CS0612 // 'GetThumbnailWS' is obsolete
                    HttpRequest = Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1010AndUp ? (IWebService)new GetThumbnailnewWS
#pragma warning restore CS0612 // 'GetThumbnailWS' is obsolete
                    {
                        RequestData = new GetThumbnailnewRequest
                        {
                            docID = EntryID,
                            pageNum = PageNumber,
                            w = Width,
                            h = Height,
                            annotation = ShouldShowAnnotation ? 1 : 0,
                            repository = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName,
                            search = SearchId,
                            version = VersionNum
                        },
                        ShouldShowAlert = false
                    }
                    : new GetThumbnailWS
                    {
                        RequestData = new GetThumbnailRequest
                        {
                            EntryID = EntryID,
                            PageNumber = PageNumber,
                            Width = Width, 
                            Height = Height, 
                            ShowAnnotations = ShouldShowAnnotation,
                            RepositoryName = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName,
                        },
                        ShouldShowAlert = false
                    }
                };
                // PageId is zero-based while PageNumber is one-based; TileIndicator subtracts one
                // the same way, so both sides agree on page 1 being id 0.
                ret.PageId = PageNumber - 1;
                // Thumbnails share the static tile indicator, so thumbnail downloads count toward
                // a page's pending total and its completion message.
                ret.HttpRequest.AddIndicator(Tile.TileIndicator);
                ret.HttpRequest.AddResponseCallback(delegate(IWebService ws)
                {
                    if (ws.HasError)
                    {
                        if (Mvx.IoCProvider.CanResolve<Util.INLogUtil>())
                        {
                            // Braces are doubled so the error text is not read as format
                            // placeholders by the logger.
                            Mvx.IoCProvider.Resolve<Util.INLogUtil>().Error(
                                ws.Error.ToString().Replace("{", "{{").Replace("}", "}}"), "");
                        }

                        // The last failing request's error is left on the shared indicator until
                        // its page's count drops to zero.
                        Tile.TileIndicator.Error = ws.Error;
                    }
                });
                return ret;
            }
        }

        private bool _shouldLoad;
        /// <summary>
        /// Whether this thumbnail should start downloading its image.
        /// Note that the ImageView is re-use by Xamarin's UITableViewCell,
        /// so simply checking whether the ImageView is null is not sufficient.
        /// </summary>
        public bool ShouldLoad
        {
            get { return _shouldLoad; }
            set
            {
                _shouldLoad = value;
                // The extra true argument is passed to every OnPropertyChanged call in these
                // classes; its meaning is defined by UpdatableObject.
                OnPropertyChanged("ShouldLoad", true);
            }
        }
    }
}
