/*
 * GeoLocationSearchAttribute turns a location search into string pairs and reads them back.
 * GetAttributes adds its keys on top of the base pairs, and SetAttributesAsync reads the same key
 * names on a thread-pool task. Numbers go out and come back in invariant culture, so a saved value
 * reads the same under any device culture. GeoPoint carries the coordinate pair.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Plugin.Location;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Search
{
	/// <summary>
	/// Holds one coordinate pair with no range checks, so any double is kept as given.
	/// </summary>
	public class GeoPoint
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }
	}

	/// <summary>
	/// Saves a search distance, a point, the current-location flag and free text. Only values that
	/// are set get written.
	/// </summary>
	public class GeoLocationSearchAttribute : SearchAttribute
	{
		public override SearchType Type
		{
			get { return SearchType.GeoLocation; }
		}
        
        public double? Distance { get; set; }

        public GeoPoint Point { get; set; }
        
        public bool UseCurrentLocation { get; set; }

		public string GeoText { get; set; }

		public override Dictionary<string, string> GetAttributes()
		{
			Dictionary<string, string> attributes = base.GetAttributes();

			if (Distance.HasValue)
				attributes["Distance"] = Distance.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
			if (Point != null)
			{
				attributes["PointLatitude"] = Point.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture);
				attributes["PointLongitude"] = Point.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture);
			}
			// False writes no key, so a missing key means off.
			if (UseCurrentLocation)
			{
				attributes["UseCurrentLocation"] = "1";
			}
			if (!string.IsNullOrEmpty(GeoText))
				attributes["GeoText"] = GeoText;

			return attributes;
		}

		/// <summary>
		/// A key that is missing or fails to parse leaves the current property value as it is.
		/// </summary>
		public override async Task SetAttributesAsync(Dictionary<string, string> attributes)
		{
			await Task.Run(() =>
			{
				double distance;
				// NumberStyles.Float accepts a sign, decimal point and exponent, but no thousands
				// separators.
				if (attributes.ContainsKey("Distance") && double.TryParse(attributes["Distance"], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out distance))
					Distance = distance;

				// The point is restored only when both coordinates are present and both parse.
				if (attributes.ContainsKey("PointLatitude") && attributes.ContainsKey("PointLongitude"))
				{
					double latitude = 0.0;
					double longitude = 0.0;
					if (System.Double.TryParse(attributes["PointLatitude"], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out latitude) && System.Double.TryParse(attributes["PointLongitude"], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out longitude))
					{
						Point = new GeoPoint
						{
							Latitude = latitude,
							Longitude = longitude
						};
					}
				}
				// The flag is only ever turned on here, never cleared.
				if (attributes.ContainsKey("UseCurrentLocation") && attributes["UseCurrentLocation"] == "1")
				{
					UseCurrentLocation = true;
				}
				// GeoText is taken as stored, with no check for empty.
				if (attributes.ContainsKey("GeoText"))
					GeoText = attributes["GeoText"];
			});
		}
	}
}
