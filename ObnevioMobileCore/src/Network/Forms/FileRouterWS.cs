using System;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.Mobile.Core.Network.Forms
{
    /// <summary>
    /// FileDownload web service used to download a file downloaded from a device onto a server, converted into PDF on the server, and returned
    /// to the device.
    /// </summary>
    [BaseWebService.RelativePath("Handlers/FileRouter.ashx")]
    public class FileRouterWS : BaseWebService
    {
        public string Guid { get; set; }

        public override bool IsFormsApiCall => true;

        /// <summary>
        /// The file is looked up by its guid alone; a null Guid is still added to the dictionary
        /// under "guid".
        /// </summary>
        public override Dictionary<string, object> GetQueryParameters()
        {
            return new Dictionary<string, object>() { { "guid", Guid } };
        }
    }
}
