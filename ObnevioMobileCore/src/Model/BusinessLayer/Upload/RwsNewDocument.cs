/*
 * Creates a new document through the NewDocument constructor, which sets location, metadata and
 * uploader from folderId, then stores folderId again in this class's own ParentId.
 */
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
    public class RwsNewDocument : NewDocument
    {
        public RwsNewDocument(int folderId, string name, bool isOfflineFile = false, bool defaultedocoptions = true, bool isFromForms = false) : base(folderId, name, isOfflineFile, defaultedocoptions, isFromForms)
        {
            ParentId = folderId;
        }

        /// <summary>
        /// This ParentId hides the base one, so after construction both hold folderId, and a caller
        /// reads whichever matches the reference's declared type.
        /// </summary>
        public int ParentId { get; set; }
    }
}
