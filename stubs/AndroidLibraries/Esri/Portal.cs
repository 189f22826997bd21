// Stands in for Esri.ArcGISRuntime.Portal (ArcGIS Runtime SDK for .NET): portals, their users,
// items and queries. Plain stand-in: no portal is reachable, so ArcGISPortal.CreateAsync fails with
// ArcGISRuntimeException; the query helpers build their query strings.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Esri.ArcGISRuntime.Security;

namespace Esri.ArcGISRuntime.Portal
{
    public enum PortalItemType
    {
        Unknown = 0,
        WebMap = 1,
    }

    public enum PortalAccess
    {
        Unknown = 0,
        Private = 1,
        Shared = 2,
        Organization = 3,
        Public = 4,
    }

    public class PortalItem
    {
        public string Title { get; set; }

        public Uri Url { get; set; }

        public PortalAccess Access { get; set; }

        public DateTimeOffset Modified { get; set; }
    }

    public class PortalPrivilege
    {
        public string Name { get; set; }
    }

    public class PortalUser
    {
        public string UserName { get; set; }

        public string FavoritesGroupId { get; set; }

        public IReadOnlyList<PortalPrivilege> Privileges { get; set; } = Array.Empty<PortalPrivilege>();
    }

    public class PortalInfo
    {
        /// <summary>The licence the portal hands out; none here.</summary>
        public LicenseInfo LicenseInfo { get; set; }
    }

    public class PortalQueryParameters
    {
        public PortalQueryParameters(string query, int limit)
        {
            Query = query;
            Limit = limit;
        }

        public string Query { get; set; }

        public int Limit { get; set; }

        public string SortField { get; set; }

        public static PortalQueryParameters CreateForItemsOfTypeInGroup(PortalItemType type, string groupId)
        {
            return new PortalQueryParameters($"type:\"{TypeName(type)}\" AND group:\"{groupId}\"", 10);
        }

        public static PortalQueryParameters CreateForItemsOfTypeWithOwner(PortalItemType type, string owner)
        {
            return new PortalQueryParameters($"type:\"{TypeName(type)}\" AND owner:\"{owner}\"", 10);
        }

        private static string TypeName(PortalItemType type)
        {
            return type == PortalItemType.WebMap ? "Web Map" : type.ToString();
        }
    }

    public class PortalQueryResultSet<T>
    {
        public PortalQueryResultSet(PortalQueryParameters query, IEnumerable<T> results)
        {
            Query = query;
            Results = results ?? Array.Empty<T>();
        }

        public PortalQueryParameters Query { get; }

        public IEnumerable<T> Results { get; }
    }

    /// <summary>A connection to an ArcGIS portal; none can be made here.</summary>
    public class ArcGISPortal
    {
        private ArcGISPortal()
        {
        }

        public PortalUser User { get; private set; }

        public PortalInfo PortalInfo { get; private set; }

        public static Task<ArcGISPortal> CreateAsync(Uri portalUri)
        {
            return CreateAsync(portalUri, null);
        }

        public static Task<ArcGISPortal> CreateAsync(Uri portalUri, Credential credential)
        {
            return Task.FromException<ArcGISPortal>(new ArcGISRuntimeException("ArcGIS portals are not available."));
        }

        /// <summary>
        /// Returns no items, where the real portal runs the query; because CreateAsync always fails
        /// and the constructor is private, no instance exists to call this on.
        /// </summary>
        public Task<PortalQueryResultSet<PortalItem>> FindItemsAsync(PortalQueryParameters queryParameters)
        {
            return Task.FromResult(new PortalQueryResultSet<PortalItem>(queryParameters, Array.Empty<PortalItem>()));
        }
    }
}
