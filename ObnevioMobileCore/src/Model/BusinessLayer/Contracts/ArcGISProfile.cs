/*
 * Stored profile of a URL, a user name and a byte-array password, keyed by a caller-set Id.
 */
namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    public class ArcGISProfile :  IEntity
    {
        [SQLite.PrimaryKey]
        public int Id { get; set; }

        public string Url { get; set; }

        public string Username { get; set; }

        public byte[] Password { get; set; }
    }
}
