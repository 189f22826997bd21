using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using Obnevio.Mobile.Core.Network.Metadata;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.Model.BusinessLayer.Gallery;
using MvvmCross;
using MvvmCross.Plugin.File;
using MvvmCross.Plugin.Visibility;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Upload
{
    /// <summary>
    /// Document being assembled for upload. Images keep ImageNumber equal to their list index, and
    /// an image can also be held as LocationImage. Dispose releases the images, the uploader and
    /// any cached edoc file.
    /// </summary>
    public class NewDocument : UpdatableObject, IDisposable
    {
        private int _documentId;

        /// <summary>
        /// Uploader. Uploads a folder or file.
        /// </summary>
        public INewDocumentUploader Uploader { get; protected set; }

        /// <summary>
        /// Fires when all the images for a new document have been added, will not fire for extension scene.
        /// </summary>
        public event EventHandler<IList<int>> ImagesAdded;

        /// <summary>
        /// Action for profile changed;
        /// </summary>
        public Action ProfileUpdated;

        /// <summary>
        /// Gets the dialog view presenter.
        /// </summary>
        /// <value>The dialog view presenter.</value>
        public IDialogViewPresenter DialogViewPresenter
        {
            get
            {
                // Resolved again on every read, so callers always get the presenter that is
                // currently registered.
                return Mvx.IoCProvider.Resolve<IDialogViewPresenter>();
            }
        }

        /// <summary>
        /// Gets the list of images for the new document.
        /// </summary>
        /// <returns>The image.</returns>
        public List<NewDocumentImage> Images
        {
            get { return _images; }
        }

        /// <summary>
        /// Gets the list of previously saved images for the new document if this is up-version.
        /// </summary>
        /// <returns>The image.</returns>
        public List<NewDocumentImage> SavedImages
        {
            get { return _savedImages; }
        }

        /// <summary>
        /// Gets or sets the location image.
        /// </summary>
        /// <returns>The location image.</returns>
        /// <value>The location image.</value>
        public NewDocumentImage LocationImage { get; set; }

        /// <summary>
        /// Gets or sets the name of the document.
        /// </summary>
        /// <value>The name of the document.</value>
        public string DocumentName { get; set; }

        /// <summary>
        /// Gets or sets the document id.
        /// </summary>
        /// <value>The document id.</value>
        public int DocumentId
        {
            get { return _documentId; }
            set
            {
                _documentId = value;

                if (Metadata != null)
                {
                    // Metadata.Entry follows the id only while Metadata exists. If the id is set
                    // before UpdateMetadataAndProfile runs, it must be set again afterwards.
                    Metadata.Entry = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(value);
                }
            }
        }

        private Entry _locationFolder;
        /// <summary>
        /// Gets or sets the location folder.
        /// </summary>
        /// <value>The location folder.</value>
        public Entry LocationFolder
        {
            get { return _locationFolder; }
            set 
            { 
                // Setting the folder also picks a volume. The order is the user's default volume,
                // then the folder's volume when that default is -1, then the last volume used,
                // then the only volume when there is just one, and otherwise an empty pair.
                _locationFolder = value;

                // set volume to ULF default
                var defaultVolumeId = Mvx.IoCProvider.Resolve<IUserSettingsManager>().DefaultVolumeID;

                if (defaultVolumeId == -1)
                {
                    // Assumes the folder is not null. Assigning null throws here when the default
                    // volume id is -1.
                    defaultVolumeId = LocationFolder.Entity.VolumeID;
                }

                if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().HasVolume(defaultVolumeId))
                {
                    Volume = new KeyValuePair<int, string>(defaultVolumeId, Mvx.IoCProvider.Resolve<IUserSettingsManager>().GetVolumeName(defaultVolumeId));
                    return;
                }

                // set volume to last volume used
                defaultVolumeId = Mvx.IoCProvider.Resolve<IUserSettingsManager>().VolumeID;
                if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().HasVolume(defaultVolumeId))
                {
                    Volume = new KeyValuePair<int, string>(defaultVolumeId, Mvx.IoCProvider.Resolve<IUserSettingsManager>().GetVolumeName(defaultVolumeId));
                    return;
                }

                if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().VolumeCount == 1)
                {
                    Volume = Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstVolume;
                    return;
                }

                // An empty pair has id 0 and a null name, so no volume is selected.
                Volume = default(KeyValuePair<int, string>);
            }
        }

        /// <summary>
        /// Gets or sets the parent folder id.
        /// </summary>
        /// <value>The parent identifier.</value>
        public int ParentId { get; set; }

        /// <summary>
        /// Gets or sets the row number.
        /// </summary>
        /// <value>The row number.</value>
        public int? RowNumber { get; set; }

        /// <summary>
        /// Gets the metadata.
        /// </summary>
        /// <value>The metadata.</value>
        public Metadata.Metadata Metadata { get; private set; }

        /// <summary>
        /// Gets or sets the volume.
        /// </summary>
        /// <value>The volume.</value>
        public KeyValuePair<int, string> Volume { get; set; }

        /// <summary>
        /// Gets or sets the profile.
        /// </summary>
        /// <value>The profile.</value>
        public ProcessingProfile Profile { get; set; }

        private bool _hasEdoc;
        /// <summary>
        /// Gets or sets a value indicating whether this instance has edoc.
        /// </summary>
        /// <value><c>true</c> if this instance has edoc; otherwise, <c>false</c>.</value>
        public bool HasEdoc
        {
            get { return _hasEdoc; }
            set
            {
                _hasEdoc = value;

                if (Metadata != null)
                {
                    // Keeps the metadata import flag in step with HasEdoc. If Metadata is created
                    // later, the flag is not copied over.
                    Metadata.Fields.IsImportEdoc = _hasEdoc;
                }
            }
        }

        private Edoc _edoc;
        /// <summary>
        /// Gets or sets the edoc.
        /// </summary>
        /// <value>The edoc.</value>
        public Edoc Edoc
        {
            get { return _edoc; }
            set
            {
                // Both flags are only ever switched off here. Assigning a new edoc never switches
                // them back on.
                _edoc = value;

                // do not generate images if document is a pdf
                // as server would do it
                if (ShouldIgnoreGenerateImages)
                {
                    // Only pdf edocs keep image generation, because for those the server generates
                    // the images.
                    GenerateImages = false;
                }

                // do not generate texts if document is a text, image, audio or video file
                if (ShouldIgnoreGenerateTexts)
                {
                    GenerateTexts = false;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [edoc uploaded].
        /// </summary>
        /// <value><c>true</c> if [edoc uploaded]; otherwise, <c>false</c>.</value>
        public bool EdocUploaded { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [generate images].
        /// </summary>
        /// <value><c>true</c> if [generate images]; otherwise, <c>false</c>.</value>
        public bool GenerateImages { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [generate texts].
        /// </summary>
        /// <value><c>true</c> if [generate texts]; otherwise, <c>false</c>.</value>
        public bool GenerateTexts { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether new document is an offline document
        /// i.e., does not save to a server.
        /// </summary>
        /// <value><c>true</c> if this instance is an offline document; otherwise, <c>false</c>.</value>
        public bool IsOfflineFile { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether new document saved the existing edoc as new version.
        /// </summary>
        /// <value><c>true</c> if [save as new version]; otherwise, <c>false</c>.</value>
        public bool SaveAsNewVersion { get; set; }

        private readonly List<NewDocumentImage> _images = new List<NewDocumentImage>();

        private readonly List<NewDocumentImage> _savedImages = new List<NewDocumentImage>();

        /// <summary>
        /// Neither Metadata nor a folder is set up, so LocationFolder, DocumentName and similar
        /// members start empty. Uploader stays null when no uploader is passed.
        /// </summary>
        public NewDocument(INewDocumentUploader uploader = null)
        {
            if (uploader != null)
            {
                Uploader = uploader;
            }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="Obnevio.Mobile.Core.Model.BusinessLayer.Upload.NewDocument"/> class.
        /// </summary>
        public NewDocument(int folderId, string name, bool isOfflineFile = false, bool defaultedocoptions=true, bool isFromForms=false)
        {
            // use a temporary negative document id for RWS uploads
            if (Mvx.IoCProvider.Resolve<IRwsManager>().ShouldUseRwsUpload)
            {
                // Id comes from the range -10000 to -2, because the upper bound of Random.Next is
                // exclusive. It is negative so it cannot match an id the server already uses.
                _documentId = random.Next(-10000, -1);
            }

            IsOfflineFile = isOfflineFile;

            IsFromForms = isFromForms;

            ParentId = folderId;

            // Must run before UpdateMetadataAndProfile, which reads LocationFolder for the default
            // template. Offline files skip both the folder and the metadata.
            UpdateLocationAndSuggestedName(folderId, name);

            // If the doc is offline the metadata is not needed
            if (!IsOfflineFile)
            {
                UpdateMetadataAndProfile();
            }

            // Offline docs and docs from forms should not be uploaded
            if (!IsFromForms && !IsOfflineFile)
            {
                // Set uploader
                if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportAsyncTask && !BaseApp.IsExtension)
                {
                    // The RWS uploader is only used when async tasks are supported and the code is
                    // not running in an extension. Every other online document gets the
                    // synchronous uploader.
                    if (Mvx.IoCProvider.Resolve<IRwsManager>().ShouldUseRwsUpload)
                    {
                        Uploader = new RwsUploader(this, defaultedocoptions);
                    }
                    else
                    {
                        Uploader = new NewDocumentAsyncUploader(this, defaultedocoptions);
                    }
                }
                else
                {
                    Uploader = new NewDocumentUploader(this);
                }
            }


        }

      

        /// <summary>
        /// Initializes a new instance of the <see cref="Obnevio.Mobile.Core.Model.BusinessLayer.Upload.NewDocument"/> class.
        /// </summary>
        public NewDocument(Document.Document document)
        {
            // Built for an existing document. The backing field is set directly, so the DocumentId
            // setter does not re-fetch the entry.
            _documentId = document.Entry.Entity.EntryID;

            // The backing field is written directly so that the volume picked by the
            // LocationFolder setter does not overwrite the document's own volume.
            _locationFolder = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(document.Entry.Entity.ParentID);

            DocumentName = document.Entry.Entity.Name;

            Volume = new KeyValuePair<int, string>(document.Entry.Entity.VolumeID, document.Entry.Entity.VolumeName);

            Profile = Mvx.IoCProvider.Resolve<IProcessingProfileManager>().DefaultProcessingProfile;

            Metadata = document.Metadata;

            ParentId = document.Entry.Entity.ParentID;

            // Unlike the folder constructor, this path ignores both the extension check and the
            // RWS check.
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportAsyncTask)
            {
                Uploader = new NewDocumentAsyncUploader(this, true);
            }
            else
            {
                Uploader = new NewDocumentUploader(this);
            }
        }

        /// <summary>
        /// Updates the location and suggested name.
        /// </summary>
        public void UpdateLocationAndSuggestedName(int folderId, string name)
        {
            if (!IsOfflineFile)
            {
                LocationFolder = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(folderId);
            }

            if (string.IsNullOrWhiteSpace(DocumentName))
            {
                // An existing non-blank name is never replaced. A null name becomes an empty
                // string.
                DocumentName = name ?? string.Empty;
            }
        }

        /// <summary>
        /// Updates the volume.
        /// </summary>
        public void UpdateVolume()
        {
            // set volume to ULF default
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().HasVolume(Mvx.IoCProvider.Resolve<IUserSettingsManager>().DefaultVolumeID))
            {
                // Unlike the LocationFolder setter, this ignores the folder's volume and the last
                // volume used.
                Volume = new KeyValuePair<int, string>(Mvx.IoCProvider.Resolve<IUserSettingsManager>().DefaultVolumeID, Mvx.IoCProvider.Resolve<IUserSettingsManager>().GetVolumeName(Mvx.IoCProvider.Resolve<IUserSettingsManager>().DefaultVolumeID));
            }
            else
            {
                Volume = Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstVolume;
            }
        }

        /// <summary>
        /// Updates the metadata and profile.
        /// </summary>
        public void UpdateMetadataAndProfile()
        {
            
            Profile = Mvx.IoCProvider.Resolve<IProcessingProfileManager>().DefaultProcessingProfile;

            // Always replaces the whole metadata, which drops any field values entered earlier.
            Metadata = new Metadata.Metadata(null, 0, MetadataFlags.FETCH_FIELDS | MetadataFlags.FETCH_TAGS | MetadataFlags.FETCH_LINKS | MetadataFlags.FETCH_PROPERTIES | MetadataFlags.FETCH_DIGITALSIGNATURE)
            {
                Fields =
                {
                    DisableGeoEditing = true,
                    AllowTemplateChange = true,
                    EntryRightsWriteFields = true,
                    EntryRightsWriteFieldsOnce = true,
                    IsNewDocument = true
                }
            };

            // set to ULF default
            var templateId = Mvx.IoCProvider.Resolve<IUserSettingsManager>().DefaultTemplateID;
            if (templateId == -1)
            {
                // The template falls back to the folder's template only when the user default is
                // -1. LocationFolder must already be set.
                templateId = LocationFolder.Entity.TemplateID;
            }

            // if template is invalid do not set template
            // or if user never see template
            if (templateId > 0 && !Mvx.IoCProvider.Resolve<INewDocumentManager>().ApplytoAll)
            {
                Metadata.Fields.ChangeTemplate(templateId);
            }

            // Not awaited, so the geo fields finish filling in after this method returns.
            RefreshGeoFieldAync();
        }

        /// <summary>
        /// Adds the images from gallery.
        /// </summary>
        /// <param name="photos">The list of photos.</param>
        public void AddImagesFromGallery(List<Photo> photos)
        {
           
            if (photos == null)
            {
                return;
            }

            // New images are numbered on from the existing count. For example, 3 existing images
            // plus 2 photos gives numbers 3 and 4.
            var startingImageNumber = _images.Count;

            for (int i = 0; i < photos.Count; i++)
            {
                var newDocumentImage = new NewDocumentImage
                {
                    IsFromGallery = true,
                    GalleryPhotoId = photos[i].Id,
                    FileName = string.Empty,
                    FileLocation = string.Empty,
                    Latitude = photos[i].Latitude,
                    Longitude = photos[i].Longitude,
                    ImageNumber = startingImageNumber + i
                };

                _images.Add(newDocumentImage);
            }

            if (!IsOfflineFile)
            {
                RefreshGeoFieldAync();
            }

            var indexes = new List<int>();

            // Reports the indexes of the newly added tail. For example, 2 photos added to 5 images
            // gives 5 and 6.
            for (var i = photos.Count; i > 0; i--)
            {
                indexes.Add(_images.Count - i);
            }

            OnImagesAdded(indexes);
        }

        /// <summary>
        /// Adds the images.
        /// </summary>
        /// <param name="image">The NewDocumentImage to add to the list of images.</param>
        public async System.Threading.Tasks.Task AddImageAsync(NewDocumentImage image)
        {
            if (image != null)
            {
                // The new image is numbered by its index at the end of the list.
                image.ImageNumber = _images.Count;
            }
            else
            {
                return;
            }

            _images.Add(image);

            if (!IsOfflineFile)
            {
                await RefreshGeoFieldAync();
            }

            OnImagesAdded(new List<int> { _images.Count - 1 });
        }

        private string GetMinExtension(string fileName, string mimeType)
        {
            var extensionFromMime = string.Empty;

            if (!string.IsNullOrEmpty(mimeType))
            {
                extensionFromMime = MimeTypeUtil.GetExtension(mimeType);
            }

            var extensionFromName = string.Empty;

            var nameSplit = fileName.Contains(".");

            if (nameSplit)
            {
                // Takes the text after the last dot. For example, "a.b.tif" gives "tif".
                extensionFromName = fileName.Substring(fileName.LastIndexOf(".", StringComparison.Ordinal) + 1);
            }

            // When both sources give a result, the extension from the file name wins. The MIME
            // type is only used when the name has no extension.
            if (!string.IsNullOrEmpty(extensionFromMime))
            {
                if (!string.IsNullOrEmpty(extensionFromName))
                {
                    return extensionFromName;
                }

                return extensionFromMime;
            }

            return extensionFromName;
        }

        private async System.Threading.Tasks.Task<List<string>> CopyTiffToLocalAsync(string path, string mimeType, string fileName)
        {
            try
            {
                var extension = GetMinExtension(fileName, mimeType);

                // if file is internally shared file
                IMvxFileStore storage = Mvx.IoCProvider.Resolve<IAbsoluteFileStore>();
                // Paths starting with "_Caches" are read through the app's own file store. All
                // other paths are read as absolute paths.
                if (path.StartsWith("_Caches"))
                {
                    storage = Mvx.IoCProvider.Resolve<IMvxFileStore>();
                }

                byte[] bytes;
                if (!storage.TryReadBinaryFile(path, out bytes))
                {
                    throw new Exception(Obnevio.Mobile.Core.Resources.Strings.MSG_FILE_DOES_NOT_EXIST);
                }

                return await Mvx.IoCProvider.Resolve<ITiffUtil>().DecodePath(bytes, fileName);
            }
            catch (Exception)
            {
                // Any failure, including a missing file, gives an empty list instead of an error.
                return new List<string>();
            }
        }

        /// <summary>
        /// Adds the images.
        /// </summary>
        /// <param name="images">The list of NewDocumentImages to add to the list of images.</param>
        public async System.Threading.Tasks.Task AddImagesAsync(List<NewDocumentImage> images)
        {
            if (images == null)
            {
                return;
            }

            var startingImageNumber = _images.Count;

            for (int i = 0; i < images.Count; i++)
            {
                images[i].ImageNumber = startingImageNumber + i;
                _images.Add(images[i]);
            }

            if (!IsOfflineFile)
            {
                await RefreshGeoFieldAync();
            }

            var indexes = new List<int>();

            for (var i = images.Count; i > 0; i--)
            {
                indexes.Add(_images.Count - i);
            }

            OnImagesAdded(indexes);
        }

        /// <summary>
        /// Refreshs the geo field with updatd geo data.
        /// </summary>
        /// <returns>The geo field asyncrhonously.</returns>
        public async System.Threading.Tasks.Task RefreshGeoFieldAync()
        {
            // Only images with both coordinates present count. A value that fails to parse still
            // adds a null entry, so the list positions keep matching the geo images.
            var geoImages = _images.Where(image => !string.IsNullOrWhiteSpace(image.Latitude) && !string.IsNullOrWhiteSpace(image.Longitude));

            var geoData = new List<Tuple<double, double>>();
            foreach (var image in geoImages)
            {
                double latitude = 0;
                double longitude = 0;
                if( Double.TryParse(image.Latitude, out latitude) && Double.TryParse(image.Longitude, out longitude) )
                {
                    geoData.Add( new Tuple<double, double>(latitude, longitude));
                }
                else
                {
                    geoData.Add(null);
                }
            }

            if (Metadata != null)
            {
                await Metadata.SetGeoFieldValuesAsync(geoData);
            }
        }

        /// <summary>
        /// Gets the image count.
        /// </summary>
        /// <returns>The image count.</returns>
        public int ImageCount
        {
            get
            {
                return _images.Count;
            }
        }

        /// <summary>
        /// Gets the bytes of an image.
        /// </summary>
        /// <returns>The bytes.</returns>
        /// <param name="pageIndex">Index of the image being requested.</param>
        public byte[] GetBytes(int pageIndex)
        {
            if (pageIndex >= ImageCount)
            {
                // Indexes past the end give an empty array. A file that cannot be read gives null
                // instead. Negative indexes are not checked.
                return new byte[0];
            }

            var image = _images[pageIndex];

            if (image.IsFromGallery)
            {
                return Mvx.IoCProvider.Resolve<IGalleryProxy>().RetrievePhotoBinary(image.GalleryPhotoId, Compression.None);
            }

            byte[] bytes;
            if (!Mvx.IoCProvider.Resolve<ISecureFileStore>().TryReadBinaryFile(image.FileLocation, out bytes))
            {
                return null;
            }

            return bytes;
        }
        /// <summary>
        /// Moves the image from one index to another.
        /// </summary>
        /// <returns><c>true</c>, if image was moved, <c>false</c> otherwise.</returns>
        /// <param name="fromIndex">The starting index of the image.</param>
        /// <param name="toIndex">The ending index of the image.</param>
        public bool MoveImage(int fromIndex, int toIndex)
        {
            if (fromIndex == toIndex || fromIndex < 0 || toIndex < 0 || fromIndex >= ImageCount || toIndex >= ImageCount)
            {
                return false;
            }

            var image = _images[fromIndex];

            // The item is removed before it is inserted, so toIndex refers to the position in the
            // shortened list.
            _images.RemoveAt(fromIndex);

            _images.Insert(toIndex, image);

            // Numbers are rebuilt after the move so that each ImageNumber equals its index again.
            UpdateImageNumbers();

            RefreshGeoFieldAync();

            return true;
        }

        /// <summary>
        /// Removes an image.
        /// </summary>
        /// <param name="index">Index of the image.</param>
        public void RemoveImage(int index, bool shouldDelete = true)
        {
            if (index < 0 || index >= ImageCount)
            {
                return;
            }

            var image = _images[index];

            _images.RemoveAt(index);

            UpdateImageNumbers();

            if (shouldDelete)
            {
                image.Dispose();
            }

            RefreshGeoFieldAync();

            // Runs after the image has been disposed, and Metadata must not be null here.
            if (image == LocationImage)
            {
                LocationImage = null;
                Metadata.ResetGeoLocation();
            }
        }

        bool _isToSetDefault = true;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is to set default on subsequent document creations.
        /// </summary>
        /// <value><c>true</c> if this instance is to set default; otherwise, <c>false</c>.</value>
        public bool IsToSetDefault
        {
            get
            {
                return _isToSetDefault;
            }
            set 
            {
                _isToSetDefault = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [should ignore generate texts].
        /// </summary>
        /// <value><c>true</c> if [should ignore generate texts]; otherwise, <c>false</c>.</value>
        public bool ShouldIgnoreGenerateTexts
        {
            get
            {
                // Texts are generated only for edocs that are not plain text and not image, audio
                // or video files.
                return !HasEdoc || Edoc == null ||
                       Edoc.MimeType == MimeTypeUtil.GetMimeType("txt") ||
                       (Edoc.MimeType != null &&
                        (Edoc.MimeType.StartsWith("image/") ||
                         Edoc.MimeType.StartsWith("audio/") ||
                         Edoc.MimeType.StartsWith("video/")));
            }
        }

        /// <summary>
        /// Gets a value indicating whether [should ignore generate images].
        /// </summary>
        /// <value><c>true</c> if [should ignore generate images]; otherwise, <c>false</c>.</value>
        public bool ShouldIgnoreGenerateImages
        {
            get
            {
                // Images are generated only for pdf edocs.
                return !HasEdoc || Edoc == null ||
                       (Edoc.MimeType != MimeTypeUtil.GetMimeType("pdf"));
            }
        }


        private Random random = new Random();

        /// <summary>
        /// Gets or sets a value indicating whether this instance is from forms.
        /// </summary>
        /// <value><c>true</c> if this instance is from forms; otherwise, <c>false</c>.</value>
        public bool IsFromForms { get; set; }

        /// <summary>
        /// Disposes of unused resoources.
        /// </summary>
        public void Dispose()
        {
            // SavedImages are only cleared, not disposed, while the current images are disposed.
            SavedImages.Clear();
            foreach (var image in _images)
            {
                image.Dispose();
            }

            if (Uploader != null)
            {
                Uploader.Dispose();
            }

            if (Edoc != null && !string.IsNullOrWhiteSpace(Edoc.LocalLocation))
            {
                // Deletes the cached local copy of the edoc.
                Mvx.IoCProvider.Resolve<IFileCacheManager>().RemoveFileAtLocation(Edoc.LocalLocation, true);
            }
        }

        private void UpdateImageNumbers()
        {
            if (_images == null || _images.Count == 0)
            {
                return;
            }

            for (int i = 0; i < _images.Count; i++)
            {
                _images[i].ImageNumber = i;
            }
        }

        private void OnImagesAdded(IList<int> indexes)
        {
            if (ImagesAdded != null)
            {
                ImagesAdded(this, indexes);
            }
        }

        /// <summary>
        /// Notifies all subscribers that the profile is updated.
        /// External classes may use if access to NotifyUpdated is not desired.
        /// </summary>
        public void NotifyProfileUpdated()
        {
            ProfileUpdated?.Invoke();
        }
    }
}
