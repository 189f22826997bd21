/*
 * Forms server row keyed by a code computed from its URL, with an optional friendly name.
 */
using MvvmCross;
using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    public class FormServerEntity : IEntity
    {
        [SQLite.PrimaryKey]
        public int Id { get; set; }

        public string FormServerUrl { get; set; }

        public string FriendlyName { get; set; }

        public FormServerEntity()
        {
        }

        public FormServerEntity(string url)
        {
            FormServerUrl = url;
            // Resolves IDeviceUtil from the MvvmCross container, which must already have it
            // registered.
            Id = Mvx.IoCProvider.Resolve<IDeviceUtil>().ProduceHashCode(FormServerUrl);
        }
    }
}
