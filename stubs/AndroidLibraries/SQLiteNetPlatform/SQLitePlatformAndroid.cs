// Stands in for SQLite.Net.Platform.XamarinAndroid's SQLitePlatformAndroid (SQLite.Net-PCL's
// platform for Xamarin.Android). Every SQLite.Net connection hands on to sqlite-net-pcl (see
// stubs/Libraries/SQLite.Net), so the platform only marks that the Android build's SQLite is meant.
using SQLite.Net.Interop;

namespace SQLite.Net.Platform.XamarinAndroid
{
    public class SQLitePlatformAndroid : ISQLitePlatform
    {
    }
}
