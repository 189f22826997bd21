/*
 * Fetches the landing-page button structure with an empty request; each button has an id, search
 * type and label, and may nest child buttons.
 */
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Customize
{
	[RelativePath("WebAccessMobile/WebAccessMobileService/AppLandingPageHandler.ashx/GetButtonStructure")]
	public class GetCustomizedButtonsWS : JsonWebService<EmptyRequest, List<CustomizedButton>>
	{
	}

	public class CustomizedButton
	{
		public string Id { get; set; }
		public string SearchType { get; set; }
		public string Label { get; set; }
		public List<CustomizedButton> ButtonList { get; set; }
	}
}
