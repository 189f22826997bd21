/*
 * Describes one external lookup table kept for offline use, stored as a row in the local SQLite
 * database. Create builds a header from a server data contract: it fills the server-side
 * description, makes a random integer key and derives the local table's name from that key. Fields
 * such as the column definitions, password and reference count keep their defaults there and are
 * set elsewhere.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using MvvmCross;
using SQLite;
using System;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    public class OfflineLookupTableHeader: IEntity
    {
        public enum Cerod
        {
            RC4, AES
        }

        [PrimaryKey]
        public int Id { get; set; }
        public string FormsServer { get; set; }

        public int ExternalDatabaseId { get; set; }

        public int Type { get; set; }

        public string Server { get; set; }

        public string Database { get; set; }

        public string TableName { get; set; }

        public string User { get; set; }

        public string StoredProcedure { get; set; }

        public int TotalRows { get; set; }

        public DateTime LastModified { get; set; }

        public bool IsSavedOnExternalDrive { get; set; }

        public string LocalTableName { get; set; }

        public string LocalTableColumnDefinitionsJson { get; set; }

        public int FormReferenceCount { get; set; }

        public DateTime? LastCountDecrementDate { get; set; }

        public bool UseDeviceSecureKey { get; set; }

        public byte[] LocalPassword { get; set; }

        public Cerod CerodMode { get; set; }

        public static OfflineLookupTableHeader Create(string formUrl, ExternalDatabaseDC dc)
        {
            // A blank or whitespace form URL falls back to the URL in the current user settings,
            // resolved through the MvvmCross IoC container. dc must not be null, since its members
            // are read below.
            if (string.IsNullOrWhiteSpace(formUrl))
                formUrl = Mvx.IoCProvider.Resolve<IUserSettingsManager>().FormUrl;

            // The Id is the hash of a fresh GUID, so it is random rather than counted, and it can
            // be negative.
            var offlineDb = new OfflineLookupTableHeader
            {
                Id = Guid.NewGuid().GetHashCode(),
                FormsServer = formUrl,
                ExternalDatabaseId = dc.Id,
                Type = dc.Type,
                Server = dc.Database,
                TableName = dc.TableName,
                User = dc.User,
                StoredProcedure = dc.StoredProcedure,
                TotalRows = dc.TotalRows.GetValueOrDefault(),
                LastModified = DateTime.UtcNow,
                CerodMode = Cerod.AES
            };
            // The table name is "lookup_" plus the Id in uppercase hex; Id 255 gives "lookup_FF",
            // and a negative Id such as -1 gives its 32-bit two's-complement form,
            // "lookup_FFFFFFFF".
            offlineDb.LocalTableName = "lookup_" + offlineDb.Id.ToString("X");

            return offlineDb;
        }

    }
}
