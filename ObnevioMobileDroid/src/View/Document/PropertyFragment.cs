/*
 * Shows the properties held by a PropertyViewModel in a panel tagged with the "property"
 * identifier, and lets a tap on the map link open the view model's GeoLocation in an app that
 * handles geo URIs. OnCreateView inflates the bound layout; the click handler is attached later,
 * in OnActivityCreated, once View is available.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.ViewModel.Document;
using Obnevio.Mobile.Droid.View.Base;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Obnevio.Mobile.Droid.View.Document
{
	[BaseFragment.Panel(Identifier)]
	public class PropertyFragment : BaseFragment<PropertyViewModel>
    {
		public const string Identifier = "property";
		public override string StackId { get { return Identifier; } }

		TextView _openMapLink;

		public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
			// A null container passed in is replaced by the fragment's own Container.
			base.OnCreateView(inflater, container ?? Container, savedInstanceState);
			return this.BindingInflate(Resource.Layout.property_fragment, null);
		}

		public override void OnActivityCreated(Bundle savedInstanceState)
		{
			base.OnActivityCreated(savedInstanceState);

			_openMapLink = View.FindViewById<TextView>(Resource.Id.map_url);
			_openMapLink.Click += (sender, args) =>
			{
				// Open the Google Maps app or browser, with the address.
				var googleMapsUri = Android.Net.Uri.Parse(string.Format("geo:{0}?q={0}", ViewModel.GeoLocation));
				var mapIntent = new Intent(Intent.ActionView, googleMapsUri);
				// With no app able to handle a geo URI, StartActivity throws and the tap does nothing.
				try
				{
					StartActivity(mapIntent);
				}
				catch (ActivityNotFoundException)
				{
				}
			};
		}
	}
}
