/*
 * Loads a modern form's draft as text from a path built from FormId, and can add a Referer header.
 */
using System;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Network.Rest;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
namespace Obnevio.Mobile.Core.Network.Forms
{
	public class ModernFormLoadWS : BaseWebService
	{
		public int? FormId { get; set; }

		/// <summary>
		/// The query string is part of the path itself. A null FormId formats as empty, which gives
		/// webapi/v1/modernform//DraftJson?IsTriggerPublic=True.
		/// </summary>
		public override string ServiceRelativePath => string.Format("webapi/v1/modernform/{0}/DraftJson?IsTriggerPublic=True", FormId);

		public override bool ExpectTextResponse => true;

		public override bool IsFormsApiCall => true;

		public string Referer { get; set; }

		protected override RestRequest CreateRequestObject(Uri url)
		{
			RestRequest restRequest = base.CreateRequestObject(url);
			if (!string.IsNullOrWhiteSpace(Referer))
			{
				restRequest.Headers.Add("Referer", Referer);
			}
			return restRequest;
		}
	}
}
