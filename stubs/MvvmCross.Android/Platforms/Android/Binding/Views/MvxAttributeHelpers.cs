// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.Binding.Views.MvxAttributeHelpers (namespace MvvmCross.Platforms.Android.Binding.Views).
using System.Globalization;
using Android.Content;
using Android.Util;

namespace MvvmCross.Platforms.Android.Binding.Views
{
    public static class MvxAttributeHelpers
    {
        private const string AppNamespace = "http://schemas.android.com/apk/res-auto";

        /// <summary>
        /// The row layout a list names in its MvxItemTemplate attribute ("@layout/name" is looked
        /// up in the app's resources, a number is taken as the id); 0 when it names none.
        /// </summary>
        public static int ReadListItemTemplateId(Context context, IAttributeSet attrs)
        {
            var value = attrs?.GetAttributeValue(AppNamespace, "MvxItemTemplate");
            if (string.IsNullOrEmpty(value))
            {
                return 0;
            }
            if (int.TryParse(value.TrimStart('@'), NumberStyles.Integer, CultureInfo.InvariantCulture, out var id))
            {
                return id;
            }
            var name = value.TrimStart('@');
            var slash = name.IndexOf('/');
            if (slash > 0)
            {
                return context?.Resources?.GetIdentifier(name.Substring(slash + 1), name.Substring(0, slash), context.PackageName) ?? 0;
            }
            return 0;
        }
    }
}
