using System;
using Obnevio.Mobile.Core.ViewModel;

namespace Obnevio.Mobile.Core.Operation
{
    public partial class PrintOperation
    {
        /// <summary>
        /// Prints a document as one exported file in the format pdfOptions names (a PrintType
        /// code), shared instead of printed when isForSharing is set. navigatePublicHandler shows
        /// the shared PDF as a new document. Printing raises no warning about out-of-sync offline
        /// content, so doNotWarnWhenOOSIsModified has nothing to suppress.
        /// </summary>
        public static PrintOperation PrintDocument(int documentId, bool showDownloadDialog, int pdfOptions, bool isForSharing, bool doNotWarnWhenOOSIsModified = false,
            Action<Type, ContentViewModelParameter> navigatePublicHandler = null)
        {
            return PrintDocument(documentId, showDownloadDialog, true, pdfOptions, isForSharing, navigatePublicHandler);
        }
    }
}
