using SQLite.Net.Platform.XamarinAndroid;

namespace Obnevio.Mobile.Droid.Util
{
    /// <summary>
    /// The SQLite platform of the encrypted (CEROD) databases: the app's own libsqlite3 build, the
    /// one Setup activates CEROD on, rather than the system SQLite. The ":ceAES:" and ":ceRC4:"
    /// database paths that SecureDroidSqliteConnectionFactory builds are understood only by it.
    /// </summary>
    public class SQlitePlatformDroid : SQLitePlatformAndroid
    {
    }
}
