// Stands in for SQLite.Net-PCL's SQLite.Net.SQLiteConnection. It hands on to sqlite-net-pcl's
// SQLite.SQLiteConnection (Query, Execute, CreateCommand, Close, Dispose, ... come from there).
// The database path is passed on as given: a path carrying a ":ceAES:" or ":ceRC4:" prefix is
// only understood by an encryption build of the native SQLite library.
using SQLite.Net.Interop;

namespace SQLite.Net
{
    public class SQLiteConnection : SQLite.SQLiteConnection
    {
        public SQLiteConnection(ISQLitePlatform sqlitePlatform, string databasePath, bool storeDateTimeAsTicks = true, IBlobSerializer serializer = null)
            : this(sqlitePlatform, databasePath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create, storeDateTimeAsTicks, serializer)
        {
        }

        public SQLiteConnection(ISQLitePlatform sqlitePlatform, string databasePath, SQLiteOpenFlags openFlags, bool storeDateTimeAsTicks = true, IBlobSerializer serializer = null)
            : base(databasePath, (SQLite.SQLiteOpenFlags)(int)openFlags, storeDateTimeAsTicks)
        {
            Platform = sqlitePlatform;
            Serializer = serializer;
        }

        /// <summary>
        /// The platform the connection was opened through.
        /// </summary>
        public ISQLitePlatform Platform { get; private set; }

        public IBlobSerializer Serializer { get; private set; }
    }
}
