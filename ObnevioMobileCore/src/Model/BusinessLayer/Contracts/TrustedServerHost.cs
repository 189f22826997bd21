/*
 * Stores a host name. The key is a hash of the lowercased host, so "ABC" and "abc" map to the same
 * row.
 */
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using SQLite;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    public class TrustedServerHost : IEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Host { get; set; }

        public TrustedServerHost()
        {
        }

        public TrustedServerHost(string host)
        {
            // A null host throws here.
            Host = host.ToLower();
            Id = Mvx.IoCProvider.Resolve<IDeviceUtil>().ProduceHashCode(Host);
        }
    }
}
