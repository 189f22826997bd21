/*
 * Stores a named key as raw bytes, keyed by an integer Id.
 */
using SQLite;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    public class SecurityKeyEntity : IEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string KeyName { get; set; }
        public byte[] KeyValue { get; set; }
    }
}
