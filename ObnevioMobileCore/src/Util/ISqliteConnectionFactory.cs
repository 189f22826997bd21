/*
 * Hands out SQLite.Net connections in three forms, plain, with a lock, and async, each opened
 * either from a database name or from an SqLiteConfig.
 */
using SQLite.Net;
using SQLite.Net.Async;
using SQLite.Net.Interop;

namespace Obnevio.Mobile.Core.Util
{
    public interface ISqliteConnectionFactory
    {
        ISQLitePlatform CurrentPlattform { get; }
        /// <summary>
        /// Every overload here gives appendPlatformPath a default of true, so omitting it always
        /// means true.
        /// </summary>
        SQLiteConnection GetConnection(string databaseName, bool appendPlatformPath = true);
        SQLiteConnection GetConnection(SqLiteConfig config, bool appendPlatformPath = true);
        SQLiteConnectionWithLock GetConnectionWithLock(string databaseName, bool appendPlatformPath = true);
        SQLiteConnectionWithLock GetConnectionWithLock(SqLiteConfig config, bool appendPlatformPath = true);
        SQLiteAsyncConnection GetAsyncConnection(string databaseName, bool appendPlatformPath = true);
        SQLiteAsyncConnection GetAsyncConnection(SqLiteConfig config, bool appendPlatformPath = true);
    }
}
