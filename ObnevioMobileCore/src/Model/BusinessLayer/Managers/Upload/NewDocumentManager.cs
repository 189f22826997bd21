/*
 * Holds the one document being composed (ActiveNewDocument) and carries its settings across a
 * batch of uploads. CreateNewDocument starts a document in a given folder or the current one.
 * CancelNewDocument or FinishNewDocumentAsync ends it; the second queues it for upload and records
 * its processing profile as the user's default. For multi-document uploads, SetMultiUploadNum sets
 * the count, ApplytoNextDocumentAsync asks once whether to reuse settings and, if so, takes them
 * from the active document, and ApplyMetadataSetting stamps them onto each later document.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Upload
{
    public class NewDocumentManager : INewDocumentManager
    {

        private static readonly NewDocumentManager Manager = new NewDocumentManager();

        public static NewDocumentManager Instance => Manager;


        private bool _applytoall;
        /// <summary>
        /// Documents still to go in a multi-upload batch. Once it is 0 or 1, no further prompt is
        /// shown.
        /// </summary>
        private int _docNumber = 0;

        /// <summary>
        /// Filled by CopyMetadataSetting and written back onto each new document by
        /// ApplyMetadataSetting.
        /// </summary>
        private BusinessLayer.Metadata.Metadata Metadata = null;
        private Entry LocationFolder = null;
        private KeyValuePair<int, string> Volume;

        public void SetMultiUploadNum(int documentNumber)
        {
            // This must run before the count is stored, because setting ApplytoAll to false zeroes
            // _docNumber.
            ApplytoAll = false;
            _docNumber = documentNumber;
        }

        public bool ApplytoAll
        {
            get
            {
                return _applytoall;
            }
            set
            {
                _applytoall = value;
                // Turning the flag off puts the generation flags, metadata, folder and count back
                // to their starting values, so the next batch begins fresh.
                if (!_applytoall) // setting it back to false after uploading
                {
                    GenerateImage = true;
                    GenerateText = true;

                    Metadata = null;
                    LocationFolder = null;
                    _docNumber = 0;
                }
            }
        }

        /// <summary>
        /// Called between documents of a batch. Example: after SetMultiUploadNum(3), the first call
        /// drops the count to 2 and shows the dialog. If the user confirms, ApplytoAll becomes true
        /// and the settings are copied, so the second call only drops the count to 1. The third
        /// call sees 1 and turns ApplytoAll off, resetting everything. Cancelling the dialog sets
        /// ApplytoAll to false, which also zeroes the count, so later calls go straight to the
        /// reset branch.
        /// </summary>
        public async Task ApplytoNextDocumentAsync(Func<Task<MessageDialogResult>> dialogaction)
        {
            if (_docNumber > 1)
            {
                _docNumber--;
                if (!ApplytoAll && dialogaction != null)
                {
                    MessageDialogResult result = (await dialogaction?.Invoke());
                    this.ApplytoAll = !result.IsCanceled;
                    if (ApplytoAll) // Copy setting for Metadata, Generate Image, Generate text
                    {
                        CopyMetadataSetting();
                    }
                    else
                    {
                        this.ApplytoAll = false;
                    }
                }
            }
            else
            {
                ApplytoAll = false;
            }
        }

        public void ApplyMetadataSetting()
        {
            // Meant for each document after settings were copied from an earlier one.
            // ActiveNewDocument must not be null here.
            ActiveNewDocument.GenerateImages = GenerateImage;
            ActiveNewDocument.GenerateTexts = GenerateText;

            ActiveNewDocument.Metadata.Set(Metadata);

            ActiveNewDocument.LocationFolder = LocationFolder;

            ActiveNewDocument.Volume = Volume;
        }

        private void CopyMetadataSetting()
        {
            // Reads the current document's choices into the stored fields. This is reached only
            // after the user agrees to apply them to the rest of the batch.
            GenerateImage = ActiveNewDocument.GenerateImages;
            GenerateText = ActiveNewDocument.GenerateTexts;

            Metadata = ActiveNewDocument.Metadata;
            LocationFolder = ActiveNewDocument.LocationFolder;
            Volume = ActiveNewDocument.Volume;
        }

        public bool GenerateImage { get; set; }
        public bool GenerateText { get; set; }

        public NewDocument ActiveNewDocument { get; private set; }


        public void CreateNewDocument(int folderId, string name, bool isOfflineFile = false, bool defaultedocoptions = true, bool isFromForms = false)
        {
            ActiveNewDocument = new NewDocument(folderId, name, isOfflineFile, defaultedocoptions, isFromForms);
        }

        public void CreateNewDocument(string name, bool isFromForms = false)
        {
            int folderId = Mvx.IoCProvider.Resolve<IContextManager>().RootEntry.Entity.EntryID;
            if (!Mvx.IoCProvider.Resolve<IContextManager>().FolderStackEmpty)
            {
                folderId = Mvx.IoCProvider.Resolve<IContextManager>().CurrentFolder.Entity.EntryID;
            }
            CreateNewDocument(folderId, name, false, true);
        }

        public void CreateNewDocument(bool isFromForms = false)
        {
            int folderId = Mvx.IoCProvider.Resolve<IContextManager>().RootEntry.Entity.EntryID;
            if (!Mvx.IoCProvider.Resolve<IContextManager>().FolderStackEmpty)
            {
                folderId = Mvx.IoCProvider.Resolve<IContextManager>().CurrentFolder.Entity.EntryID;
            }

            // Same folder choice as above. The name comes from the listing's suggestion, or the
            // generic new-document name when that is blank.
            string name = Mvx.IoCProvider.Resolve<IEntryListingManager>().GetListing<FolderListing>(FolderListing.GetListingID(folderId)).SuggestedNewDocumentName;
            if (string.IsNullOrWhiteSpace(name))
            {
                name = Strings.UI_NEW_DOCUMENT;
            }
            CreateNewDocument(folderId, name);
        }

        public void CancelNewDocument()
        {
            if (ActiveNewDocument != null)
            {
                // Disposes the document, stops any running uploader, then drops the reference so a
                // new document can be started.
                ActiveNewDocument.Dispose();
                ActiveNewDocument.Uploader?.Cancel();
                ActiveNewDocument = null;
            }
        }

        public async Task FinishNewDocumentAsync()
        {
            if (ActiveNewDocument != null)
            {
                // Only documents with images and no edoc touch profiles. An unsaved profile (Id
                // -1) is stored as the anonymous previous profile, and its Id then becomes the
                // user's default.
                if (!ActiveNewDocument.HasEdoc && ActiveNewDocument.ImageCount > 0)
                {
                    if (ActiveNewDocument.Profile.Id == -1)
                    {
                        Mvx.IoCProvider.Resolve<IProcessingProfileManager>().SaveProfile(ActiveNewDocument.Profile, true);
                    }
                    Mvx.IoCProvider.Resolve<IUserSettingsManager>().DefaultProfileID = ActiveNewDocument.Profile.Id;
                }
                await Mvx.IoCProvider.Resolve<IUploadQueueManager>().EnqueueNewDocumentAsync(ActiveNewDocument);
                // After queueing, the uploader is released. The reference is cleared below even
                // when no document was active.
                ActiveNewDocument.Uploader?.Dispose();
            }
            ActiveNewDocument = null;
        }

        public void DiscardActiveNewDocument()
        {
            // Unlike CancelNewDocument, this neither disposes the document nor cancels its
            // uploader; it only forgets it.
            ActiveNewDocument = null;
        }

        public void InitSavedImages()
        {
            // Returns quietly when the document or either image list is null. Otherwise
            // SavedImages is rebuilt from a Clone of each current image.
            if (ActiveNewDocument == null || ActiveNewDocument.Images == null || ActiveNewDocument.SavedImages == null)
            {
                return;
            }
            ActiveNewDocument.SavedImages.Clear();
            foreach (NewDocumentImage image in ActiveNewDocument.Images)
            {
                ActiveNewDocument.SavedImages.Add(image.Clone());
            }
        }

        public void ClearSavedImages()
        {
            if (ActiveNewDocument != null && ActiveNewDocument.SavedImages != null)
            {
                ActiveNewDocument.SavedImages.Clear();
            }
        }

    }
}
