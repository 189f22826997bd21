/*
 * Caches a form's launch parameters as JSON along with a user id. param is not stored, so only the
 * JSON survives a round trip through the table.
 */
using System;
using Obnevio.Mobile.Core.ViewModel.Forms;
using Newtonsoft.Json;
using SQLite;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    public class CachedOnlineFormEntity : UpdatableObject, IEntity
    {
        public CachedOnlineFormEntity()
        {
            // The key is random, taken from a fresh Guid's hash. sqlite-net overwrites it with the
            // stored Id when loading a row.
            Id = Guid.NewGuid().GetHashCode();
        }

        [PrimaryKey]
        public int Id { get; set; }

        public string FormViewModelParamJson { get; set; }

        public string FormUserSid { get; set; }

        [Ignore]
        public FormViewModelParameter param { get; set; }
         
    }
}
