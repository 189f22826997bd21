using Obnevio.Mobile.Core.Model.BusinessLayer.Document;

namespace Obnevio.Mobile.Core.Operation
{
    public partial class ExportEdocOperation
    {
        /// <summary>
        /// Exports a document just checked out. Only the Windows app saves into a download folder;
        /// on other platforms saveToDownloadFolder changes nothing and the export is the ordinary
        /// one. It is marked as a check-out, so the checked-out file is taken from the check-out
        /// cache and its location is kept for the later check-in.
        /// </summary>
        public static ExportEdocOperation Export(Edoc edoc, bool saveToDownloadFolder)
        {
            return Export(edoc, checkout: true);
        }
    }
}
