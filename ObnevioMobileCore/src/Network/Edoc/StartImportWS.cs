using Obnevio.Mobile.Core.Network.Document;

namespace Obnevio.Mobile.Core.Network.Edoc
{
    /// <summary>
    /// Web Service to call edoc/RESTful Services/V1/Import/StartImport endpoint.
    /// </summary>
    [RelativePath("Import/StartImport")]
    public class StartImportWS : JsonWebService<StartImportItems, string>
    {
        /// <inheritdoc/>
        public override bool IsRwsApiCall => true;

        /// <summary>
        /// Constructor of <see cref="StartImportWS"/>.
        /// </summary>
        public StartImportWS() { }
    }
}
