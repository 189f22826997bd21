/*
 * Sets an entry's geometry property to one point given by x and y, with optional z and m values
 * and text, and reads back a success flag.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Rest;
using Obnevio.Mobile.Core.Util;
using MvvmCross.Base;
using MvvmCross.Navigation;

namespace Obnevio.Mobile.Core.Network.Metadata
{
    public class SetEntryGeometryPropertyAsGeoPointRequest : BaseRepositoryRequest
    {
        public int entryId { get; set; }

        public double x { get; set; }

        public double y { get; set; }

        /// <summary>
        /// Nullable, so a plain two-dimensional point can be sent without z or m.
        /// </summary>
        public double? z { get; set; }

        public double? m { get; set; }

        public string text { get; set; }
	}

    public class SetEntryGeometryPropertyAsGeoPointResponse
    {
        public bool Success { get; set; }
	}
	[RelativePath("WebAccessMobile/WebAccessMobileService/Metadata.ashx/SetEntryGeometryPropertyAsGeoPoint")]
    [RwsHandlerId(2424871)]
	public class SetEntryGeometryPropertyAsGeoPointWS : JsonWebService<SetEntryGeometryPropertyAsGeoPointRequest, SetEntryGeometryPropertyAsGeoPointResponse>
    {
    }
}
