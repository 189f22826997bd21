/*
 * Extends the Android factory with encrypted connections. The database path is prefixed with a
 * cipher marker chosen from the Cerod mode and with the password, and the connection is opened on
 * a different platform class than the base factory's.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using SQLite.Net.Interop;
using Obnevio.Mobile.Core.Util;
using SQLite.Net;
using SQLite.Net.Platform.XamarinAndroid;

namespace Obnevio.Mobile.Droid.Util
{
    public class SecureDroidSqliteConnectionFactory : DroidSqliteConnectionFactory, ISecureSqliteConnectionFactory
    {
        public override ISQLitePlatform CurrentPlattform => new SQlitePlatformDroid();

        public SQLiteConnection GetSecureConnection(string password, string databaseName, OfflineLookupTableHeader.Cerod cerod_mode, bool appendPlatformPath = true)
        {
            var config = new SqLiteConfig(databaseName);
            // When appendPlatformPath is false, the name from the config is used as the full path.
            string completeDatabasePath = appendPlatformPath ? GetPlattformDatabasePath(config.DatabaseName) : config.DatabaseName;
            // Every mode other than AES falls through to the ceRC4 prefix. For example, AES with
            // password pw and path /d/x.db gives :ceAES:pw:/d/x.db.
            if (cerod_mode == OfflineLookupTableHeader.Cerod.AES)
            {
                completeDatabasePath = ":ceAES:" + password + ":" + completeDatabasePath;
            }
            else
            {
                completeDatabasePath = ":ceRC4:" + password + ":" + completeDatabasePath;
            }
            var connectionString = new SQLiteConnectionString(completeDatabasePath, config.StoreDateTimeAsTicks, config.BlobSerializer, config.ContractResolver, config.OpenFlags);
            // The connection is built from the connection string's path, date-storage setting and
            // serializer.
            return new SQLiteConnection(CurrentPlattform, connectionString.DatabasePath, connectionString.StoreDateTimeAsTicks, serializer: connectionString.Serializer);
        }
    }
}
