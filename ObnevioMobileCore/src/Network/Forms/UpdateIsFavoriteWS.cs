/*
 * Sets or clears a business process's favorite flag by sending true or false as a JSON body to a
 * path built from Id.
 */
using System;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Network.Rest;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
namespace Obnevio.Mobile.Core.Network.Forms
{
	public class UpdateIsFavoriteWS : StringWebService
	{
		public bool IsFavorite { get; set; }

		public int Id { get; set; }

		public override bool IsFormsApiCall => true;

		public override string ServiceRelativePath => string.Format("webapi/v1/businessprocess/{0}/favorite", Id);

		/// <summary>
		/// ToLower turns the bool's True or False into true or false, which are JSON literals.
		/// </summary>
		protected override string BodyString => IsFavorite.ToString().ToLower();

		public override RestRequest BuildRequest()
		{
			RestRequest obj = base.BuildRequest();
			// Sets the verb after base.BuildRequest returns, so the returned request uses PUT even
			// though CreateRequestObject builds it with POST.
			obj.Verb = "PUT";
			return obj;
		}

		protected override RestRequest CreateRequestObject(Uri url)
		{
			return new StringRestRequest(url, BodyString, "POST", "application/json", null)
			{
				ContentType = "application/json"
			};
		}
	}
}
