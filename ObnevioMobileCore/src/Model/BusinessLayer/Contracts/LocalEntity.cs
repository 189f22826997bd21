/*
 * Key-value row whose Id is computed from Key by IDeviceUtil.ProduceHashCode when it is built with
 * a key.
 */
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using SQLite;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    public class LocalEntity : IEntity
    {
        public LocalEntity()
        {
        }

        public LocalEntity(string key)
        {
            Key = key;
            // Resolves IDeviceUtil from the MvvmCross container, which must have it registered.
            Id = Mvx.IoCProvider.Resolve<IDeviceUtil>().ProduceHashCode(key);
        }

        [PrimaryKey]
        public int Id { get; set; }

        public string Key { get; set; }

        public string Value { get; set; }
    }
}
