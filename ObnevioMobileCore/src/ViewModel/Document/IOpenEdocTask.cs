/*
 * Opens and shares edocs either from an Edoc object or from explicit details such as MIME type,
 * URL, encryption flag and IV, and can share several edocs or images at once.
 */
using System.Collections.Generic;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer;

namespace Obnevio.Mobile.Core.ViewModel.Document
{
    public interface IOpenEdocTask
    {
        void Open(Edoc edoc);
        void OpenByDetail(string mimeType, string extension, string url, string filename, bool isEncrypted, string iv, bool offline = false, Entry entry = null);
        void Share(Edoc edoc, bool dialogPoppedUp);
        void ShareByDetail(string mimeType, string extension, string url, string filename, bool isEncrypted, string iv, bool dialogPoppedUp, string content = null);
        /// <summary>
        /// Reports whether the multi-item sharing calls below are available.
        /// </summary>
        bool CanShareMultipleDocuments { get; }
        void ShareMultipleEdocs(List<Edoc> edocs);
        void ShareMultipleImages(List<ImageEntity> images, string name);
    }
}
