/*
 * Adapts the library listing view model to the shared entry listing adapter, adding no behaviour
 * of its own.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Obnevio.Mobile.Core;
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Droid.Bindings.Views;
using Obnevio.Mobile.Droid.View.Base;
using Java.IO;
using System.Net.Http;
using Point = Android.Graphics.Point;

namespace Obnevio.Mobile.Droid.View.Listing
{
	public class LibraryListingAdapter : EntryListingAdapter<LibraryListingViewModel, LibraryListing>
	{
		/// <summary>
		/// Hands the view model to the base adapter, which builds every cell.
		/// </summary>
		public LibraryListingAdapter(LibraryListingViewModel vm) : base(vm)
		{
		}
	}
}
