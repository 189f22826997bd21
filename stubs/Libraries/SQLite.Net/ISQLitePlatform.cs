// Stands in for SQLite.Net-PCL's SQLite.Net.Interop.ISQLitePlatform (the platform's native SQLite
// access). Here every connection hands on to sqlite-net-pcl, which reaches SQLite through
// SQLitePCLRaw, so a platform only marks which native build a connection belongs to.
namespace SQLite.Net.Interop
{
    /// <summary>
    /// The platform a connection opens its database through.
    /// </summary>
    public interface ISQLitePlatform
    {
    }
}
