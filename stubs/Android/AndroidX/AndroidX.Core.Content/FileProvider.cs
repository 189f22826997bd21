// Stands in for AndroidX.Core.Content.FileProvider (Xamarin.AndroidX.Core): hands out content://
// URIs for the app's files. Here every file is shared under the "root" path of the provider's
// authority: content://{authority}/root{absolute path}.
using System;
using Android.Content;
using Android.Runtime;

namespace AndroidX.Core.Content
{
    [Register ("androidx/core/content/FileProvider", DoNotGenerateAcw = true)]
    public class FileProvider : Java.Lang.Object
    {
        public static Android.Net.Uri GetUriForFile (Context context, string authority, Java.IO.File file)
        {
            if (context == null)
                throw new ArgumentNullException (nameof (context));
            if (string.IsNullOrEmpty (authority))
                throw new Java.Lang.IllegalArgumentException ("Couldn't find meta-data for provider with authority " + authority);
            if (file == null)
                throw new ArgumentNullException (nameof (file));
            string path = file.AbsolutePath.Replace ('\\', '/');
            if (!path.StartsWith ("/"))
                path = "/" + path;
            var encoded = string.Join ("/", Array.ConvertAll (path.Split ('/'), Uri.EscapeDataString));
            return Android.Net.Uri.Parse ("content://" + authority + "/root" + encoded);
        }
    }
}
