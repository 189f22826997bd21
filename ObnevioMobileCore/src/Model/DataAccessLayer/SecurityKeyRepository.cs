/*
 * Stores named byte-array keys: GetKey returns a name's bytes, or null when absent, and SetKey
 * updates the existing record for that name or creates one whose Id is a fresh Guid's hash code.
 */
using System;
using System.Linq;
namespace Obnevio.Mobile.Core.Model.DataAccessLayer
{
    public class SecurityKeyRepository : EntityRepository<BusinessLayer.Contracts.SecurityKeyEntity>
    {
        public byte[] GetKey(string name)
        {
            return GetEntities().FirstOrDefault(en => en.KeyName == name)?.KeyValue;
        }
        public void SetKey(string name, byte[] value)
        {
            var record = GetEntities().FirstOrDefault(en => en.KeyName == name) ?? new BusinessLayer.Contracts.SecurityKeyEntity { Id = Guid.NewGuid().GetHashCode(), KeyName = name };

            record.KeyValue = value;
            SaveEntity(record);

        }
    }
}
