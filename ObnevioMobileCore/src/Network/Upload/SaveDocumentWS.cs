/*
 * Saves a document through the import context. When the reply flags a volume failure with a
 * non-blank volume string, it parses that string and resets the user's volume settings with it.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross;
using Newtonsoft.Json.Serialization;

namespace Obnevio.Mobile.Core.Network.Upload
{
    /// <summary>
    /// Web Service to create new doc or app new version
    /// </summary>
    [BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Document.ashx/SaveDocument"), BaseWebService.RwsHandlerId(3801090)]
    public class SaveDocumentWS : JsonWebService<ImportContextRequest, ImportContextResponse>
    {
        protected override void ParseResponseJsonData(string jsonString)
        {
            // Base parsing runs first; the check below reads ResponseData afterward.
            base.ParseResponseJsonData(jsonString);
            if (ResponseData.VolumeFailure && !string.IsNullOrWhiteSpace(ResponseData.VolumesString))
            {
                Mvx.IoCProvider.Resolve<IUserSettingsManager>().ResetVolumes(LoginCommon.ParseVolumesString(ResponseData.VolumesString));
            }
        }

    }
}
