// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.MvxAndroidResourceLoader (namespace MvvmCross.Platforms.Android).
using System;
using Android.Content;
using MvvmCross.Base;

namespace MvvmCross.Platforms.Android
{
    /// <summary>
    /// Resources are the app's assets.
    /// </summary>
    public class MvxAndroidResourceLoader : IMvxResourceLoader
    {
        private readonly Context _context;

        public MvxAndroidResourceLoader(Context context)
        {
            _context = context;
        }

        /// <summary>
        /// The stub has only this existence check, unlike MvvmCross's loader, which can also read
        /// an asset's text or stream.
        /// </summary>
        public bool ResourceExists(string resourcePath)
        {
            try
            {
                using (var stream = _context.Assets.Open(resourcePath))
                {
                    return stream != null;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
