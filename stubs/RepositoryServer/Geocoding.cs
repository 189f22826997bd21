// Part of the repository server stand-in: stands in for the Google web services the app's map
// and address searches ask (001 Network/Google: geocode/json and place/details/json under
// https://maps.googleapis.com/maps/api/), on the same listener, so
// that they run when the device's ANDROID_HOSTS maps maps.googleapis.com here. They answer from
// the places of the --definitions section "places" (name, address lines, latitude, longitude);
// the app asks them with the key of --maps-key, which the sign-in gives it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Obnevio.Mobile.Core.Network.Google;

namespace RepositoryServer
{
    public class GeocodingArea : IArea
    {
        /// <summary>A place of the definitions; its id is "place-N", N counted from 1 in order.</summary>
        private class Place
        {
            public string Id;
            public string Name;
            public string Address;
            public GeoPoint Point;
        }

        public void Register(Server server)
        {
            // A text search (address, the bounds' centre putting the nearest first) or a reverse
            // look-up (latlng: the nearest place).
            server.Map("GET", "/maps/api/geocode/json", call => Answer(call, "results", () =>
            {
                var latlng = Point(call.Query("latlng"));
                if (latlng != null)
                    return Nearest(call, latlng).Take(1).Select(Result).ToArray();
                var bounds = (call.Query("bounds") ?? "").Split('|').Select(Point).ToArray();
                var centre = bounds.Length == 2 && bounds[0] != null && bounds[1] != null ? new GeoPoint { Latitude = (bounds[0].Latitude + bounds[1].Latitude) / 2, Longitude = (bounds[0].Longitude + bounds[1].Longitude) / 2 } : null;
                return Matching(call, call.Query("address"), centre).Select(Result).ToArray();
            }));
            server.Map("GET", "/maps/api/place/details/json", call =>
            {
                var place = Places(call).FirstOrDefault(p => p.Id == call.Query("placeid"));
                Answer(call, "result", () => place == null ? null : new { name = place.Name }, "NOT_FOUND");
            });
        }

        /// <summary>
        /// Replies {"status", name: value}: OK with the value, ZERO_RESULTS (none found; the
        /// details' NOT_FOUND) without one.
        /// </summary>
        private static void Answer(Call call, string name, Func<object> value, string none = "ZERO_RESULTS")
        {
            var found = value();
            var empty = found == null || found is Array array && array.Length == 0;
            call.ReplyJson(new Dictionary<string, object> { ["status"] = empty ? none : "OK", [name] = found });
        }

        private static List<Place> Places(Call call)
        {
            return (call.State.Definitions["places"]?.Children() ?? Enumerable.Empty<Newtonsoft.Json.Linq.JToken>()).Select((p, i) => new Place
            {
                Id = "place-" + (i + 1),
                Name = (string)p["name"],
                Address = string.Join(", ", p["address"]?.Values<string>() ?? Enumerable.Empty<string>()),
                Point = new GeoPoint { Latitude = (double)p["latitude"], Longitude = (double)p["longitude"] },
            }).ToList();
        }

        /// <summary>The places whose name or address holds the text, the nearest to the centre first.</summary>
        private static IEnumerable<Place> Matching(Call call, string text, GeoPoint centre)
        {
            var found = Places(call).Where(p => !string.IsNullOrWhiteSpace(text) && ((p.Name ?? "").Contains(text.Trim(), StringComparison.OrdinalIgnoreCase) || p.Address.Contains(text.Trim(), StringComparison.OrdinalIgnoreCase)));
            return centre == null ? found : found.OrderBy(p => p.Point.MetresTo(centre.Latitude, centre.Longitude));
        }

        private static IEnumerable<Place> Nearest(Call call, GeoPoint point)
        {
            return Places(call).OrderBy(p => p.Point.MetresTo(point.Latitude, point.Longitude));
        }

        private static GoogleAddress Result(Place place)
        {
            return new GoogleAddress
            {
                FormattedAddress = place.Address,
                PlaceId = place.Id,
                Geometry = new GoogleGeometry { Location = new GoogleLocation { Latitude = place.Point.Latitude, Longitude = place.Point.Longitude } },
            };
        }

        /// <summary>"latitude,longitude" (spaces allowed); null for anything else.</summary>
        private static GeoPoint Point(string text)
        {
            var parts = (text ?? "").Split(',');
            if (parts.Length == 2 && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude) && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude))
                return new GeoPoint { Latitude = latitude, Longitude = longitude };
            return null;
        }
    }
}
