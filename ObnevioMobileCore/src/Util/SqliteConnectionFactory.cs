using SQLite.Net;
using SQLite.Net.Async;
using SQLite.Net.Interop;

namespace Obnevio.Mobile.Core.Util
{
    /// <summary>
    /// Opens SQLite connections through the platform's SQLite. A platform supplies the SQLite
    /// platform and the folder its databases live in; a config's database name is resolved against
    /// that folder unless appendPlatformPath is false.
    /// </summary>
    public abstract class SqliteConnectionFactory : ISqliteConnectionFactory
    {
        public abstract ISQLitePlatform CurrentPlattform { get; }

        /// <summary>
        /// The full path of a database name in the platform's data folder.
        /// </summary>
        public abstract string GetPlattformDatabasePath(string databaseName);

        public SQLiteConnection GetConnection(string databaseName, bool appendPlatformPath = true)
        {
            return GetConnection(new SqLiteConfig(databaseName), appendPlatformPath);
        }

        public SQLiteConnection GetConnection(SqLiteConfig config, bool appendPlatformPath = true)
        {
            return new SQLiteConnection(CurrentPlattform, GetDatabasePath(config, appendPlatformPath), config.OpenFlags, config.StoreDateTimeAsTicks, config.BlobSerializer);
        }

        public SQLiteConnectionWithLock GetConnectionWithLock(string databaseName, bool appendPlatformPath = true)
        {
            return GetConnectionWithLock(new SqLiteConfig(databaseName), appendPlatformPath);
        }

        public SQLiteConnectionWithLock GetConnectionWithLock(SqLiteConfig config, bool appendPlatformPath = true)
        {
            return new SQLiteConnectionWithLock(CurrentPlattform, GetConnectionString(config, appendPlatformPath));
        }

        public SQLiteAsyncConnection GetAsyncConnection(string databaseName, bool appendPlatformPath = true)
        {
            return GetAsyncConnection(new SqLiteConfig(databaseName), appendPlatformPath);
        }

        public SQLiteAsyncConnection GetAsyncConnection(SqLiteConfig config, bool appendPlatformPath = true)
        {
            return new SQLiteAsyncConnection(GetConnectionString(config, appendPlatformPath));
        }

        protected string GetDatabasePath(SqLiteConfig config, bool appendPlatformPath)
        {
            return appendPlatformPath ? GetPlattformDatabasePath(config.DatabaseName) : config.DatabaseName;
        }

        protected SQLiteConnectionString GetConnectionString(SqLiteConfig config, bool appendPlatformPath)
        {
            return new SQLiteConnectionString(GetDatabasePath(config, appendPlatformPath), config.StoreDateTimeAsTicks, config.BlobSerializer, config.ContractResolver, config.OpenFlags);
        }
    }
}
