// Part of the repository server stand-in: an entry's geo point (kept as Entry.GeoPoint, which the
// map search reads) and its text, set by SetEntryGeometryPropertyAsGeoPoint or UpdateMetadata's
// property changes; and Entry.ashx/GetEntryAncestors for the properties screen.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Metadata;

namespace RepositoryServer
{
    public partial class Entry
    {
        /// <summary>The text of the geo point (an address); null for none.</summary>
        public string GeometryText { get; set; }
    }

    public class GeotagArea : IArea
    {
        public void Register(Server server)
        {
            server.Mobile("Metadata.ashx/SetEntryGeometryPropertyAsGeoPoint", call =>
            {
                // Read by name: the request class's repository default asks the app's container.
                var entry = call.Session.Repository.Get(call.Arg<int>("entryId"));
                if (entry.LockedBy != null && entry.LockedBy != call.Session.User.Name || entry.IsCheckedOut && entry.CheckoutOwner != call.Session.User.Name)
                    throw new ServerException("The entry is locked by " + (entry.LockedBy ?? entry.CheckoutOwner) + ". [9011]", 9011);
                SetPoint(entry, call.Arg<double>("y"), call.Arg<double>("x"));
                var text = call.Arg<string>("text");
                entry.GeometryText = string.IsNullOrWhiteSpace(text) ? null : text;
                return new SetEntryGeometryPropertyAsGeoPointResponse { Success = true };
            });
            server.Mobile("Entry.ashx/GetEntryAncestors", call =>
            {
                var repository = call.Session.Repository;
                var entry = repository.Get(call.Arg<int>("entryID"));
                var rows = repository.Ancestors(entry).Select(a =>
                {
                    var row = a.ToRow();
                    row["FullPath"] = repository.PathOf(a);
                    return row;
                }).ToList();
                return new { Ancestors = new GetListingPageResponse { Total = rows.Count, Rows = rows } };
            });
        }

        private static void SetPoint(Entry entry, double latitude, double longitude)
        {
            if (latitude < -90 || latitude > 90 || longitude < -180 || longitude > 180)
                throw new ServerException("The point is outside the earth's coordinates. [9040]", 9040);
            entry.GeoPoint = new GeoPoint { Latitude = latitude, Longitude = longitude };
        }

        /// <summary>Property changes: removeGeometry, or a point (pointX longitude, pointY latitude) and geometryText.</summary>
        public static void Apply(Entry entry, JObject changes)
        {
            if (changes == null)
                return;
            if ((bool?)changes["removeGeometry"] == true)
            {
                entry.GeoPoint = null;
                entry.GeometryText = null;
                return;
            }
            if (changes["pointX"] != null && changes["pointY"] != null)
                SetPoint(entry, (double)changes["pointY"], (double)changes["pointX"]);
            if (changes["geometryText"] != null)
                entry.GeometryText = (string)changes["geometryText"];
        }
    }
}
