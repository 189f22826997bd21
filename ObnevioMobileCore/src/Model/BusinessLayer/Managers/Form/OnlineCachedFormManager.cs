using System.Collections.Generic;
using System.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.DataAccessLayer;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Network.Forms.DataContract.PAForms;

using MvvmCross;

using Newtonsoft.Json;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Form
{
    /// <summary>
    /// Keeps cached online forms grouped by user sid in memory and mirrors every add and delete to
    /// the repository, so a later ReloadFromDatabase rebuilds the same groups.
    /// </summary>
    public class OnlineCachedFormManager : IOnlineCachedFormManager
    {

        /// <summary>
        /// Gets the cached online form in the current user context
        /// </summary>
        private List<CachedOnlineFormEntity> _onlineFormCacheForCurrentUser
        {
            // Null when there is no current sid or that sid has no cached forms yet, so every
            // caller must use null-conditional access.
            get
            {
                if (FormUserSid != null &&
                    _onlineFormGroupCache.ContainsKey(FormUserSid))
                {
                    return _onlineFormGroupCache[FormUserSid];
                }
                else
                {
                    return null;
                }
            }
        }

        private string FormUserSid
        {
            get
            {
                // For a PA user the sid is the PA user id; otherwise it is the sid of the first
                // form server, which may be null when no server is configured.
                if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
                {
                    return Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings?.Sid;
                }
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().PAUserId;
            }
        }

        /// <summary>
        /// Stores all the cached form in the key-valued group
        /// Key: userSid
        /// Value: the cached form that belongs to that same user sid
        /// 
        /// This is the main data structure used by this manager to store the form cache
        /// We do not want to mix the cached online forms with the offline ones since they also differentiate draft and completed forms. 
        /// We store everything in this collection, which is reflexed by the database as well
        /// </summary>
        private readonly Dictionary<string, List<CachedOnlineFormEntity>> _onlineFormGroupCache = new Dictionary<string, List<CachedOnlineFormEntity>>();

        private readonly OnlineCachedFormInstanceRepository _onlineCachedFormInstanceRepository = new OnlineCachedFormInstanceRepository();

        public OnlineCachedFormManager()
        {
            // Loads forms for all users, not just the current one, so switching user needs no
            // further load.
            ReloadFromDatabase();
        }

        /// <summary>
        /// Reload this business model from database, including the forms that are not save for current user 
        /// </summary>
        public void ReloadFromDatabase()
        {
            lock (this)
            {
                // Clearing first keeps a second reload from duplicating entries already in the
                // groups.
                _onlineFormGroupCache.Clear();
                foreach (var cachedOnlineForm in _onlineCachedFormInstanceRepository.GetEntities())
                {
                    if (!_onlineFormGroupCache.ContainsKey(cachedOnlineForm.FormUserSid))
                    {
                        _onlineFormGroupCache.Add(cachedOnlineForm.FormUserSid, new List<CachedOnlineFormEntity>());
                    }
                    // Only the JSON is persisted, so the parameter object is rebuilt here;
                    // matching by GetMatchedForm reads param and fails if the JSON was stored as
                    // null.
                    cachedOnlineForm.param = JsonConvert.DeserializeObject<ViewModel.Forms.FormViewModelParameter>(cachedOnlineForm.FormViewModelParamJson);
                    _onlineFormGroupCache[cachedOnlineForm.FormUserSid].Add(cachedOnlineForm);
                }
            }
        }

        public int CacheOnlineForms(ViewModel.Forms.FormViewModelParameter parameter)
        {
            // Without a sid there is no group to store under, so nothing is cached and 0 is
            // returned, the same value that means "no previous cache" on the parameter.
            if (string.IsNullOrEmpty(FormUserSid))
            {
                return 0;
            }

            // Delete the corresponding form if id is not empty 
            if (parameter.CachedOnlineFormId != 0)
            {
                // Remove 
                lock (this)
                {
                    // Caching again replaces the earlier entry: the old row is deleted from both
                    // the database and the current user's group before the new one is added.
                    _onlineCachedFormInstanceRepository.DeleteEntity(parameter.CachedOnlineFormId);
                    var itemToRemove = _onlineFormCacheForCurrentUser?.FirstOrDefault(e => e.Id == parameter.CachedOnlineFormId);
                    if (itemToRemove != null)
                    {
                        _onlineFormGroupCache[FormUserSid].Remove(itemToRemove);
                    }
                }
            }

            CachedOnlineFormEntity newItem = new CachedOnlineFormEntity
            {
                FormUserSid = FormUserSid
            };
            // The id is copied into the parameter before serialising so the stored JSON carries
            // it, and a later call with this parameter replaces this entry.
            parameter.CachedOnlineFormId = newItem.Id;
            newItem.param = parameter;
            newItem.FormViewModelParamJson = JsonConvert.SerializeObject(parameter);

            lock (this)
            {
                // The entity is saved before its Id is returned, so the returned id is the one the
                // repository holds after saving.
                _onlineCachedFormInstanceRepository.SaveEntity(newItem);
                // The first form cached for a user creates that user's group.
                if (!_onlineFormGroupCache.ContainsKey(FormUserSid))
                {
                    _onlineFormGroupCache.Add(FormUserSid, new List<CachedOnlineFormEntity>());
                }
                _onlineFormGroupCache[FormUserSid].Add(newItem);
            }

            return newItem.Id;
        }

        public void RemoveCachedOnlineForms(int id)
        {
            var itemToRemove = _onlineFormCacheForCurrentUser?.FirstOrDefault(e => e.Id == id);
            if (itemToRemove != null)
            {
                // Only forms in the current user's group can be removed; an id belonging to
                // another user is left untouched.
                _onlineFormCacheForCurrentUser.Remove(itemToRemove);
                _onlineCachedFormInstanceRepository.DeleteEntity(id);
            }
        }

        /// <summary>
        /// Gets a matched cached online form from cache given a paTask view. Match criteria:
        /// 1. paTask id should match
        /// </summary>
        public CachedOnlineFormEntity GetMatchedForm(TaskView paTask)
        {
            // Returns the first match, or null when the user has no group or no form matches.
            return _onlineFormCacheForCurrentUser?.FirstOrDefault(e => e.param.PATask?.Id == paTask.Id);
        }

        /// <summary>
        /// Gets a matched cached online form from cache given a paProcess view. Match criteria:
        /// 1. paProcess id should match
        /// </summary>
        public CachedOnlineFormEntity GetMatchedForm(SimpleProcessDC paProcess)
        {
            return _onlineFormCacheForCurrentUser?.FirstOrDefault(e => e.param.PAProcess?.Id == paProcess.Id);
        }

        /// <summary>
        /// Gets a matched cached online form from cache given a worker resume. Match criteria:
        /// 1. wr.workerresume Id should match
        /// 2. wr.instance id should match
        /// </summary>
        public CachedOnlineFormEntity GetMatchedForm(WorkerResumeDC wr)
        {
            return _onlineFormCacheForCurrentUser?.FirstOrDefault(e =>
            {
                // Both must match, so the same resume on a different instance is treated as a
                // different form.
                return e.param.ResumeId == wr.ResumeId && // if has the same resumeId  
                        e.param.MainInstanceId == wr.Instance.ID;   // if has the same instance
            });
        }

        /// <summary>
        /// Gets a matched cached online form from cache given a local draft. Match criteria:
        /// 1. If the draft is braid draft:
        ///     1. resumeId should match
        ///     2. instanceId should match
        /// 2. If the draft is non-braid (background) draft:
        ///     1. DraftID in cache should be equal to draft.Entity.Id
        /// </summary>
        public CachedOnlineFormEntity GetMatchedForm(Draft draft)
        {
            // A draft with a resume id is matched like a worker resume; any other draft is matched
            // only by its entity id.
            if (draft.ResumeId != null) // If draft is from braid (not background draft) 
            {
                return _onlineFormCacheForCurrentUser?.FirstOrDefault(e => e.param.ResumeId == draft.ResumeId && e.param.MainInstanceId == draft.InstanceId);
            }

            // Else is background draft
            return _onlineFormCacheForCurrentUser?.FirstOrDefault(e => e.param.DraftId == draft.Entity.Id);
        }

        /// <summary>
        /// Gets a matched cached online form from cache given a business process. Match criteria:
        /// 1. businessProcessId should match
        /// </summary>
        public CachedOnlineFormEntity GetMatchedForm(BusinessProcessDC bp)
        {
            return _onlineFormCacheForCurrentUser?.FirstOrDefault(e => e.param.BusinessProcessId == bp.Id);
        }

    }
}
