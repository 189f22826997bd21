/*
 * Defines the body of a form lookup request, holding rule, form, store and event values plus a
 * data string. It also defines the lookup service at form/lookup, whose reply type is a list of
 * FieldPopulation entries.
 */
using System.Collections.Generic;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Network.Rest;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Offline;
namespace Obnevio.Mobile.Core.Network.Forms
{
	public class LookupRequest
	{
		public string data { get; set; }

		public int ruleId { get; set; }

		public int formId { get; set; }

		public string uniqueid { get; set; }

		public int storeNum { get; set; }

		public bool startEvent { get; set; }
	}

	[BaseWebService.RelativePath("form/lookup")]
	public class LookupWS : JsonWebService<LookupRequest, List<FieldPopulation>>
	{
		public override bool IsFormsApiCall => true;
	}
}
