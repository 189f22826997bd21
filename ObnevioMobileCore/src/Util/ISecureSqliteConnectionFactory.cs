/*
 * Adds to the connection factory a way to open a password-protected SQLite database with a Cerod
 * mode from the offline lookup table header.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using SQLite.Net;

namespace Obnevio.Mobile.Core.Util
{
    public interface ISecureSqliteConnectionFactory : ISqliteConnectionFactory
    {
        SQLiteConnection GetSecureConnection(string password, string databaseName, OfflineLookupTableHeader.Cerod cerod_mode, bool appendPlatformPath = true);
    }
}
