using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers
{
    /// <summary>
    /// Process-wide cache of business process contracts keyed by id. Every read and write locks the
    /// dictionary, so callers on different threads see whole updates.
    /// </summary>
    public class FormBusinessProcessManager : IFormBusinessProcessManager
    {
        private static readonly FormBusinessProcessManager Manager = new FormBusinessProcessManager();
        private readonly Dictionary<int, BusinessProcessDC> _forms = new Dictionary<int, BusinessProcessDC>();

        /// <summary>
        /// Returns the instance of the class.
        /// </summary>
        public static FormBusinessProcessManager Instance
        {
            get { return Manager; }
        }

        /// <summary>
        /// Stores the list of business process into the cache.
        /// </summary>
        /// <param name="list">The list of business processes to store into the cache.</param>
        public void StoreBusinessProcessList(List<BusinessProcessDC> list)
        {
            lock (_forms)
            {
                foreach (BusinessProcessDC dc in list)
                {
                    // A contract with a null Id is stored under key 0. A later contract with the
                    // same id replaces the earlier one rather than adding a duplicate.
                    _forms[dc.Id.GetValueOrDefault()] = dc;
                }
            }
        }

        /// <summary>
        /// Gets the business process data contract based on the business process id.
        /// </summary>
        /// <param name="businessProcessId">The ID of the business process to retrieve.</param>
        /// <returns>The business process data contract.</returns>
        public BusinessProcessDC GetBusinessProcessDc(int businessProcessId)
        {
            lock (_forms)
            {
                if (_forms.ContainsKey(businessProcessId))
                {
                    return _forms[businessProcessId];
                }
                // Ids that were never stored give null, so callers must check the result.
                return null;
            }
        }

    }
}
