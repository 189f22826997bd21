// Stands in for SQLite.Net-PCL's SQLite.Net.SQLiteConnectionString: the path and settings a
// connection is opened with.
using SQLite.Net.Interop;

namespace SQLite.Net
{
    public class SQLiteConnectionString
    {
        public SQLiteConnectionString(string databasePath, bool storeDateTimeAsTicks, IBlobSerializer serializer = null, IContractResolver resolver = null, SQLiteOpenFlags? openFlags = null)
        {
            ConnectionString = databasePath;
            DatabasePath = databasePath;
            StoreDateTimeAsTicks = storeDateTimeAsTicks;
            Serializer = serializer;
            Resolver = resolver;
            OpenFlags = openFlags ?? (SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create);
        }

        public string ConnectionString { get; private set; }

        public string DatabasePath { get; private set; }

        public bool StoreDateTimeAsTicks { get; private set; }

        public IBlobSerializer Serializer { get; private set; }

        public IContractResolver Resolver { get; private set; }

        public SQLiteOpenFlags OpenFlags { get; private set; }
    }
}
