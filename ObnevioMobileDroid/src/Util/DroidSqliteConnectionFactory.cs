/*
 * Plugs the Android SQLite platform into the shared connection factory and resolves each database
 * name to a file in the Personal special folder; each read of CurrentPlattform creates a new
 * platform object.
 */
using Obnevio.Mobile.Core.Util;
using SQLite.Net.Interop;
using SQLite.Net.Platform.XamarinAndroid;
using System;
using System.IO;

namespace Obnevio.Mobile.Droid.Util
{
    public class DroidSqliteConnectionFactory : SqliteConnectionFactory
    {
        public override ISQLitePlatform CurrentPlattform => new SQLitePlatformAndroid();

        public override string GetPlattformDatabasePath(string databaseName)
        {
            return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), databaseName);
        }
    }
}
