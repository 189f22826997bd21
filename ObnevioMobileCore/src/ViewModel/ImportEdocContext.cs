using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross;

using System;
using System.IO;

namespace Obnevio.Mobile.Core.ViewModel
{
    public class ImportEdocContext
    {
        /// <summary>
        /// Starts at -1 until a parent folder is set.
        /// </summary>
        public int ParentId { get; set; } = -1;

        public int MultiRequest { get; set; }

        public string FileName { get; set; }

        public string Path { get; set; }

        public string Extension { get; set; }

        public DateTime? LastModified { get; set; }

        public string SuggestedFileName { get; set; }

        /// <summary>
        /// The file content can arrive as a stream, a byte array or a token; nothing here requires
        /// exactly one of them.
        /// </summary>
        public Stream FileStream { get; set; }

        public byte[] FileBytes { get; set; }

        public string FileToken { get; set; }

        /// <summary>
        /// Falls back to Others when no import type is given.
        /// </summary>
        public ImportContextType Type { get; set; } = ImportContextType.Others;

        public bool IsOffline { get; set; }

        public bool IsFromForms { get; set; }

        public bool ShowRootListingView { get; set; }

        public string MimeType { get; set; } = string.Empty;

        public bool IsUploading { get; set; } = false;

        /// <summary>
        /// This field indicates whether a temporary image of the document / multipage image should be generated.
        /// </summary>
        public bool GenerateImage { get; set; }

        /// <summary>
        /// This field indicates whether a temporary text of the document / multipage image should be generated.
        /// </summary>
        public bool GenerateText { get; set; }

        /// <summary>
        /// This is a delegate that brings the app to the foreground. It is used
        /// when a file is disallowed and a message is shown. After the message is shown,
        /// the app needs to be brought to the foreground.
        /// </summary>
        public Action BringAppToFrontAction { get; set; }

        public string Pdfpassword { get; set; } = string.Empty;

        /// <summary>
        /// Resolves the user settings manager from the IoC container when the object is created, so
        /// the container must already be set up and the value is a snapshot taken at that moment.
        /// </summary>
        public bool IsLoggedIn { get; set; } = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn;

        public bool NeedsStart { get; set; } = false;

        public bool IsAudio { get; set; }
    }
}
