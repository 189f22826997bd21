/*
 * Stores scanner settings as JSON for a device and source. The key is a random GUID hash unless
 * overwritten.
 */
using SQLite;
using System;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    public class ScannerProfile : IEntity
    {
        [PrimaryKey]
        public int Id { get; set; } = Guid.NewGuid().GetHashCode();
        public string DeviceId { get; set; }
        public int Source { get; set; }
        public string SettingsJson { get; set; }
        public long CreateTime { get; set; }
    }
}
