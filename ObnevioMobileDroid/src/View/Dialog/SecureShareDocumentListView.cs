/*
 * MvvmCross list view typed to Entry items, so layouts can declare it by class name. The
 * constructor taking a context and an attribute set is the one Android calls during layout
 * inflation.
 */
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Util;
using Android.Webkit;
using Obnevio.Mobile.Core;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Droid.Bindings.Views;
using Obnevio.Mobile.Droid.Util;
using Microsoft.AppCenter.Crashes;
using MvvmCross;

namespace Obnevio.Mobile.Droid.View.Dialog
{
    using Context = Android.Content.Context;
    public class SecureShareDocumentListView : MvxListView<Entry>
    {
        public SecureShareDocumentListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}
