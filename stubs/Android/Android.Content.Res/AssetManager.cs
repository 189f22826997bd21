// Stands in for Mono.Android's Android.Content.Res.AssetManager (files shipped in the app's assets
// folder). Assets are read from an "Assets" folder beside the program, or from "assets" in the
// app's data folder.
using System.Collections.Generic;
using System.IO;
using Android.Runtime;

namespace Android.Content.Res
{
    [Register ("android/content/res/AssetManager", DoNotGenerateAcw = true)]
    public sealed class AssetManager : Java.Lang.Object
    {
        internal AssetManager ()
        {
        }

        static IEnumerable<string> Roots ()
        {
            yield return Path.Combine (System.AppContext.BaseDirectory, "Assets");
            yield return Path.Combine (Android.App.AndroidHost.DataFolder, "assets");
        }

        public Stream Open (string fileName)
        {
            foreach (var root in Roots ()) {
                string path = Path.Combine (root, fileName ?? string.Empty);
                if (File.Exists (path))
                    return File.OpenRead (path);
            }
            throw new Java.IO.FileNotFoundException (fileName);
        }

        public Stream Open (string fileName, Access accessMode) => Open (fileName);

        public string[] List (string path)
        {
            var names = new List<string> ();
            // The entries of both roots are appended one after the other, so a name present under
            // both is listed twice, unlike Android, which lists each name once.
            foreach (var root in Roots ()) {
                string folder = Path.Combine (root, path ?? string.Empty);
                if (Directory.Exists (folder))
                    foreach (var entry in Directory.EnumerateFileSystemEntries (folder))
                        names.Add (Path.GetFileName (entry));
            }
            return names.ToArray ();
        }

        public enum Access
        {
            Unknown = 0,
            Random = 1,
            Streaming = 2,
            Buffer = 3,
        }
    }
}
