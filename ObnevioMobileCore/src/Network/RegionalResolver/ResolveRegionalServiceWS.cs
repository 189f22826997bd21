/*
 * Builds a GET request to the region resolver, with a query naming the service, a region and, when
 * non-blank, a resource id. A null or empty region falls back to the context's AWS region.
 * ResolveRegionalServiceServices holds the service names callers pass.
 */
using System;
using System.Collections.Generic;
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Network.Rest;
using NetUri = System.Uri;
using MvvmCross;

namespace Obnevio.Mobile.Core.Network.RegionalResolver
{
	internal class ResolveRegionalServiceWS : BaseRegionResolverWS
	{
		private const String _relativeUri = "regionresolver/";

		public override bool ExpectTextResponse {
			get {
				return true;
			}
		}

		public ResolveRegionalServiceWS (string service, string resourceId = "", string region = "") : base ()
		{
			var parameters = new Dictionary<string, object> {
				{ "region", !string.IsNullOrEmpty(region) ? region : Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.IContextManager> ().ServerContext.AWSRegion },
				{ "service", service },
			};

			// resourceId is an optional parameter with a default empty value ""
			// if our call has a non empty resource id packge it in
			if (!string.IsNullOrWhiteSpace (resourceId)) {
				parameters["resourceId"] = resourceId;
			}

			// The relative path has no leading slash, so Uri resolution keeps the base path only
			// up to its last slash before appending "regionresolver/" and the query.
			RealServerUri = new NetUri (RealServerUri, $"{_relativeUri}?{MakeQueryString (parameters)}");
		}

		public override RestRequest BuildRequest ()
		{
			var ret = base.BuildRequest ();
			ret.Verb = "GET";
			return ret;
		}

	}
	internal static class ResolveRegionalServiceServices
	{
		public static string Mobile = "mobile";
		public static string ACS = "acs";
		public static string LFS = "lfs";
	}
}
