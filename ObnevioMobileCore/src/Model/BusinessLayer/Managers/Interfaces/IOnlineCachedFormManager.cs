using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Network.Forms.DataContract.PAForms;
using Obnevio.Mobile.Core.ViewModel.Forms;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces
{
    /// <summary>
    /// Contract for tracking open online forms. Each CacheOnlineForms call must be paired with
    /// RemoveCachedOnlineForms for the returned id, which lowers the entry's count.
    /// </summary>
    public interface IOnlineCachedFormManager
    {
        /// <summary>
        /// Cache online forms for finding which local forms to handle workflow for online form
        /// </summary>
        /// <param name="parameter">parameter for the online form</param>
        /// <returns>pk id of cached form, to remove eventually</returns>
        int CacheOnlineForms(FormViewModelParameter parameter);

        /// <summary>
        /// Reload database from backup to recover from bad db
        /// </summary>
        void ReloadFromDatabase();

        /// <summary>
        /// Called when online form is finished or exited, should remove cached form
        /// decrement count of the unique entry by one or remove completedly from db
        /// </summary>
        /// <param name="id">pk id of cached online form</param>
        void RemoveCachedOnlineForms(int id);

        /// <summary>
        /// Find matched form for tasks
        /// </summary>
        /// <param name="paTask">task view</param>
        /// <returns>matched cached form, may be null if not found</returns>
        CachedOnlineFormEntity GetMatchedForm(TaskView paTask);

        /// <summary>
        /// Find matched form for process starts. Returns null when nothing matches.
        /// </summary>
        CachedOnlineFormEntity GetMatchedForm(SimpleProcessDC paStart);

        /// <summary>
        /// Find matched form for resumes
        /// </summary>
        /// <param name="paTask">worker resume</param>
        /// <returns>matched cached form, may be null if not found</returns>
        CachedOnlineFormEntity GetMatchedForm(WorkerResumeDC paTask);

        /// <summary>
        /// Find matched form for drafts
        /// </summary>
        /// <param name="paTask">draft</param>
        /// <returns>matched cached form, may be null if not found</returns>
        CachedOnlineFormEntity GetMatchedForm(Draft paTask);

        /// <summary>
        /// Find matched form for business processes
        /// </summary>
        /// <param name="paTask">business process</param>
        /// <returns>matched cached form, may be null if not found</returns>
        CachedOnlineFormEntity GetMatchedForm(BusinessProcessDC paTask);
    }
}
