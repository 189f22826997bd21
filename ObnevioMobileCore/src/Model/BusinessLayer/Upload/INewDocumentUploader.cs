/*
 * Declares an uploader for one NewDocument. InitUploaderAsync is its only async member, while
 * Save, Retry, Cancel and Reset return void. Outcomes arrive through six events, covering success
 * and name, PDF password, volume, creation and metadata errors. Dispose is a plain method rather
 * than IDisposable, so a using statement cannot call it through this type.
 */
using System;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Upload
{
    public interface INewDocumentUploader
    {
        bool EdocUnchanged { get; set; }

        NewDocument NewDocument { get; }

        event EventHandler DocumentCreationError;

        event EventHandler DocumentCreationSucceed;

        event EventHandler<NewDocumentUploader.NameErrorEventArgs> ExistNameError;

        event EventHandler<NewDocumentUploader.PdfPasswordErrorEventArgs> PdfPasswordError;

        event EventHandler<Error> UpdateMetadataFailed;

        event EventHandler VolumeError;

        void Cancel();

        void Dispose();

        Task InitUploaderAsync();

        void Reset();

        void Retry();

        void Save();

        bool ShouldSetDefaultEdocOptions { get; set; }
    }
}
