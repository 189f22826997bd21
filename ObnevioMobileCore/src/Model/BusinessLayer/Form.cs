using System.Linq;
using MvvmCross;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Network.Forms.DataContract.PAForms;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// A row of the form listing: a business process of the forms server (Entity) or a process of
    /// the process automation service (PaEntity), whichever the listing loaded, and the state of
    /// its download. Status stays Pending until the row's page has arrived.
    /// </summary>
    public class Form : UpdatableObject
    {
        private BusinessProcessDC _entity;
        private SimpleProcessDC _paEntity;

        public BusinessProcessDC Entity
        {
            get { return _entity; }
            set
            {
                _entity = value;
                RefreshCachedOnlineForm();
            }
        }

        public SimpleProcessDC PaEntity
        {
            get { return _paEntity; }
            set
            {
                _paEntity = value;
                RefreshCachedOnlineForm();
            }
        }

        public DownloadStatus Status { get; set; }

        /// <summary>
        /// A form of this process the user started and left, kept to be resumed.
        /// </summary>
        public CachedOnlineFormEntity CachedOnlineForm { get; private set; }

        public bool HasCachedForm
        {
            get { return CachedOnlineForm != null; }
        }

        public string Title
        {
            get
            {
                if (Entity != null)
                {
                    return string.IsNullOrEmpty(Entity.FriendlyName) ? Entity.Name : Entity.FriendlyName;
                }
                return PaEntity?.Name ?? "";
            }
        }

        /// <summary>
        /// Only forms server processes can be marked favorite.
        /// </summary>
        public bool SupportFavorite
        {
            get { return Entity != null; }
        }

        /// <summary>
        /// The icon of the row: the thumbnail of the process's start mode, fetched from the forms
        /// server through the file cache; null (the view's default form icon) when it has none.
        /// </summary>
        public FileCacheRequest ThumbnailRequest
        {
            get
            {
                var thumbnail = Entity?.ProcessList?.FirstOrDefault()?.StartModeList?.FirstOrDefault()?.Thumbnail;
                if (string.IsNullOrWhiteSpace(thumbnail))
                {
                    return null;
                }
                return new FileCacheRequest(Entity.Id.GetValueOrDefault(), FileCacheType.FormThumbnail, thumbnail)
                {
                    HttpRequest = new GetFormResourceWS { ResourceRelativePath = thumbnail, AbsolutePath = thumbnail, ShouldShowAlert = false }
                };
            }
        }

        /// <summary>
        /// Matches the cached online form of this process again; call it after forms were cached
        /// or removed.
        /// </summary>
        public void RefreshCachedOnlineForm()
        {
            if (!Mvx.IoCProvider.CanResolve<IOnlineCachedFormManager>())
            {
                return;
            }

            if (Entity != null)
            {
                CachedOnlineForm = Mvx.IoCProvider.Resolve<IOnlineCachedFormManager>().GetMatchedForm(Entity);
            }
            else if (PaEntity != null)
            {
                CachedOnlineForm = Mvx.IoCProvider.Resolve<IOnlineCachedFormManager>().GetMatchedForm(PaEntity);
            }
            else
            {
                CachedOnlineForm = null;
            }
            OnPropertyChanged("HasCachedForm", true);
        }

        /// <summary>
        /// Flips the favorite mark of the process here and on the forms server.
        /// </summary>
        public void ToggleFavorite()
        {
            if (Entity == null)
            {
                return;
            }
            bool isFavorite = !Entity.IsFavorite.GetValueOrDefault();
            Entity.IsFavorite = isFavorite;
            new UpdateIsFavoriteWS
            {
                IsFavorite = isFavorite,
                Id = Entity.Id.GetValueOrDefault()
            }.Send();
            OnPropertyChanged("Entity", true);
        }
    }
}
