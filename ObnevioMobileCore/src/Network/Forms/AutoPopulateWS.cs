/*
 * Forms API call that posts a form ID, unique ID and store number and reads back a list of
 * FieldPopulation values for that form.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Offline;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Forms
{
    public class AutoPopulateRequest
    {
        public int formId { get; set; }
        public string uniqueid { get; set; }
        public int storeNum { get; set; }
    }

    [RelativePath("form/autopopulate")]
    public class AutoPopulateWS
        : JsonWebService<AutoPopulateRequest, List<FieldPopulation>>
    {
        public override bool IsFormsApiCall => true;
    }
}
