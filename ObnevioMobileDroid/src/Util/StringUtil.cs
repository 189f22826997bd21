/*
 * Android implementation of the core IStringUtil that delegates URL encoding and decoding to
 * Android.Net.Uri.
 */
using Android.Net;
using System;
using System.IO;

namespace Obnevio.Mobile.Droid.Util
{
    using Uri = Android.Net.Uri;
    public class StringUtil : Core.Util.IStringUtil
    {
        public string UrlDecode(string str)
        {
            return Uri.Decode(str);
        }

        public string UrlEncode(string str)
        {
            return Uri.Encode(str);
        }

        public string GetExtension(string path)
        {
            // Strips the leading dot, so "photo.jpg" gives "jpg"; a null result from
            // Path.GetExtension stays null through the conditional operator.
            return Path.GetExtension(path)?.TrimStart('.');
        }
    }
}
