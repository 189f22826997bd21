/*
 * Keeps at most one in-progress print job per document id and mirrors each job onto that
 * document's entry from the entry manager. Every access to the job table is made under a lock on
 * the table.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;

using MvvmCross;

using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Document
{
    public class PrintManager : IPrintManager
    {
        private static readonly PrintManager _instance = new PrintManager();
        public static PrintManager Instance { get { return _instance; } }

        private readonly Dictionary<int, BusinessLayer.Document.PrintJob> _jobsInProgress
            = new Dictionary<int, BusinessLayer.Document.PrintJob>();

        public bool IsPrintingDocument(int docId)
        {
            lock (_jobsInProgress)
            {
                return _jobsInProgress.ContainsKey(docId);
            }
        }

        /// <summary>
        /// If the document already has a job, this returns null and leaves that job alone.
        /// Otherwise the new job is stored, given the operation and attached to the entry before
        /// being returned, all inside the lock.
        /// </summary>
        public BusinessLayer.Document.PrintJob CreateJob(int docId, Operation.PrintOperation operation)
        {
            lock (_jobsInProgress)
            {
                if (_jobsInProgress.ContainsKey(docId))
                {
                    return null;
                }
                _jobsInProgress.Add(docId, new BusinessLayer.Document.PrintJob(docId));
                _jobsInProgress[docId].Operation = operation;
                Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(docId, null).PrintJob = _jobsInProgress[docId];
                return _jobsInProgress[docId];
            }
        }

        /// <summary>
        /// Removing an unknown id does nothing. A known id is dropped, and its entry's PrintJob
        /// reference is cleared.
        /// </summary>
        public void RemoveJob(int docId)
        {
            lock (_jobsInProgress)
            {
                if (_jobsInProgress.ContainsKey(docId))
                {
                    _jobsInProgress.Remove(docId);
                    Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(docId, null).PrintJob = null;
                }
            }
        }

        public PrintManager()
        {
        }
    }
}
