// Stands in for SQLite.Net-PCL's SQLite.Net.Interop.SQLiteOpenFlags (the sqlite3_open_v2 flags);
// the values are SQLite's own and are handed on to sqlite-net-pcl's SQLite.SQLiteOpenFlags.
using System;

namespace SQLite.Net.Interop
{
    [Flags]
    public enum SQLiteOpenFlags
    {
        ReadOnly = 1,
        ReadWrite = 2,
        Create = 4,
        NoMutex = 0x8000,
        FullMutex = 0x10000,
        SharedCache = 0x20000,
        PrivateCache = 0x40000,
        ProtectionComplete = 0x00100000,
        ProtectionCompleteUnlessOpen = 0x00200000,
        ProtectionCompleteUntilFirstUserAuthentication = 0x00300000,
        ProtectionNone = 0x00400000
    }
}
