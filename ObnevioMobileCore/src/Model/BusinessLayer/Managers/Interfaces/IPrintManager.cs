using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Operation;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces
{
    /// <summary>
    /// Contract for print jobs, with at most one job per document id.
    /// </summary>
    public interface IPrintManager
    {
        /// <summary>
        ///  Create print job for document
        /// </summary>
        /// <param name="docId">document id to print</param>
        /// <param name="operation">operation for creating print job</param>
        /// <returns>created printJob</returns>
        PrintJob CreateJob(int docId, PrintOperation operation);

        /// <summary>
        /// Whether current document is being printed
        /// </summary>
        /// <param name="docId">id of document to look up</param>
        /// <returns>yes or no</returns>
        bool IsPrintingDocument(int docId);

        /// <summary>
        /// Remove print job
        /// </summary>
        /// <param name="docId">edoc to remove print job</param>
        void RemoveJob(int docId);
    }
}
