// Stands in for SQLite.Net-PCL's SQLite.Net.Async.SQLiteAsyncConnection. It hands on to
// sqlite-net-pcl's SQLite.SQLiteAsyncConnection (the Task-based Query, Insert, Table, ... come from
// there), opened with the path and settings of the given connection string.
namespace SQLite.Net.Async
{
    public class SQLiteAsyncConnection : SQLite.SQLiteAsyncConnection
    {
        public SQLiteAsyncConnection(SQLiteConnectionString connectionString)
            : base(new SQLite.SQLiteConnectionString(connectionString.DatabasePath, (SQLite.SQLiteOpenFlags)(int)connectionString.OpenFlags, connectionString.StoreDateTimeAsTicks))
        {
        }
    }
}
