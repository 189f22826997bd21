/*
 * Derives the service base URI from the context's cloud server base URL, replacing every
 * "lfmobile" with "acs" and every "/Mobile" with "/acs".
 */
using System;
using Obnevio.Mobile.Core.Model;
using MvvmCross;

namespace Obnevio.Mobile.Core.Network.RegionalResolver
{
	internal class BaseRegionResolverWS : BaseWebService
	{
		public BaseRegionResolverWS ()
		{
			RealServerUri = new Uri (Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.IContextManager> ().ServerContext.CloudServerBaseUrl.Replace ("lfmobile", "acs").Replace ("/Mobile", "/acs"));
		}
	}
}
