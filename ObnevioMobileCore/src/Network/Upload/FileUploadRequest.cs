using System;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Upload
{
    /// <summary>
    /// Object to encapsulate data related to a request to upload files.
    /// </summary>
    public class FileUploadRequest
    {
        /// <summary>
        /// Starts as an empty list, so callers can add entries without a null check.
        /// </summary>
        public List<FileUploadRequestEntry> Files { get; set; } = new List<FileUploadRequestEntry>();

        /// <summary>
        /// The identifier for the field associated with the file being uploaded.
        /// </summary>
        public string Field { get; set; }

        /// <summary>
        /// The unique identifier for the organization hosting the draft. Used for non-modern forms only.
        /// </summary>
        public string Org { get; set; }

        /// <summary>
        /// The unique identifier for the draft containing the field with the file attachment. Used for non-modern forms only.
        /// </summary>
        public string Uqid { get; set; }

        /// <summary>
        /// The form identifier. Used for modern forms only.
        /// </summary>
        public int FormId { get; set; }

        /// <summary>
        /// Boolean to designate whether or not the form is modern. Used for modern forms only.
        /// </summary>
        public bool IsModernForm { get; set; }
    }
}
