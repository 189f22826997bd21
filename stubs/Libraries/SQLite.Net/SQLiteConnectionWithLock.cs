// Stands in for SQLite.Net-PCL's SQLite.Net.SQLiteConnectionWithLock: a connection shared across
// threads, whose users hold Lock() while they use it.
using System;
using System.Threading;
using SQLite.Net.Interop;

namespace SQLite.Net
{
    public class SQLiteConnectionWithLock : SQLiteConnection
    {
        private readonly object _lockPoint = new object();

        public SQLiteConnectionWithLock(ISQLitePlatform sqlitePlatform, SQLiteConnectionString connectionString)
            : base(sqlitePlatform, connectionString.DatabasePath, connectionString.OpenFlags, connectionString.StoreDateTimeAsTicks, connectionString.Serializer)
        {
        }

        /// <summary>
        /// Takes the connection's lock until the returned object is disposed.
        /// </summary>
        public IDisposable Lock()
        {
            return new LockWrapper(_lockPoint);
        }

        private class LockWrapper : IDisposable
        {
            private object _lockPoint;

            public LockWrapper(object lockPoint)
            {
                _lockPoint = lockPoint;
                Monitor.Enter(_lockPoint);
            }

            public void Dispose()
            {
                var lockPoint = Interlocked.Exchange(ref _lockPoint, null);
                if (lockPoint != null)
                {
                    Monitor.Exit(lockPoint);
                }
            }
        }
    }
}
