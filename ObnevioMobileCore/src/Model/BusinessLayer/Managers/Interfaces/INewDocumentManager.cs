using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces
{
    /// <summary>
    /// Contract for the single active new document and its upload settings. It keeps at most one
    /// ActiveNewDocument at a time.
    /// </summary>
    public interface INewDocumentManager
    {
        /// <summary>
        /// Active NewDocument being uploaded
        /// </summary>
        NewDocument ActiveNewDocument { get; }

        /// <summary>
        /// Whether user wants to apply metadata templates to all selected images
        /// </summary>
        bool ApplytoAll { get; set; }

        /// <summary>
        /// Whether to generate images from uploaded document
        /// </summary>
        bool GenerateImage { get; set; }

        /// <summary>
        /// Whether to generate text(OCR) from uploaded image
        /// </summary>
        bool GenerateText { get; set; }

        /// <summary>
        /// Apply document metadata template setting
        /// </summary>
        void ApplyMetadataSetting();

        /// <summary>
        /// Submit current document and wait until done before next document get submitted
        /// </summary>
        /// <param name="dialogaction"></param>
        /// <returns></returns>
        Task ApplytoNextDocumentAsync(System.Func<Task<MessageDialogResult>> dialogaction);

        /// <summary>
        /// Discard current new document
        /// </summary>
        void CancelNewDocument();

        /// <summary>
        /// Clear all saved images on disk
        /// </summary>
        void ClearSavedImages();

        /// <summary>
        /// Set new document with defaulted metadata setting
        /// </summary>
        /// <param name="isFromForms">whether the new document is for form</param>
        void CreateNewDocument(bool isFromForms = false);

        /// <summary>
        /// Set new document with parameter
        /// </summary>
        /// <param name="folderId">folder which the new document is being uploaded</param>
        /// <param name="name">name of the new document</param>
        /// <param name="isOfflineFile">is the new document in offline file</param>
        /// <param name="defaultedocoptions">whether new document should using default metadata settings</param>
        /// <param name="isFromForms">whether the new document is for form</param>
        void CreateNewDocument(int folderId, string name, bool isOfflineFile = false, bool defaultedocoptions = true, bool isFromForms = false);

        /// <summary>
        /// Set new document with specified name
        /// </summary>
        /// <param name="name">name of the new document</param>
        /// <param name="isFromForms">whether the new document is for form</param>
        void CreateNewDocument(string name, bool isFromForms = false);

        /// <summary>
        /// Same as CancelNewDocument
        /// </summary>
        void DiscardActiveNewDocument();

        /// <summary>
        ///  Upload new document and saves all its informations to the newDocument
        /// </summary>
        /// <returns>task for upload</returns>
        Task FinishNewDocumentAsync();

        /// <summary>
        /// Start of a new Blockware document so cancelAction can use delete old saved image index
        /// </summary>
        void InitSavedImages();

        /// <summary>
        /// initilize new multi-upload info for Blockware scan
        /// </summary>
        /// <param name="documentNumber">number of document for Blockware scanner to scan</param>
        void SetMultiUploadNum(int documentNumber);
    }
}
