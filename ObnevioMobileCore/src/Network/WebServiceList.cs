/*
 * Defines the logout calls to the mobile server (for the whole session, for all form servers, for
 * one form server or for one repository) and the call that reports device details. Every logout
 * call skips session timeout handling and leaves message subscription empty, so it can still run
 * after a session has lapsed without reacting to shared messages.
 */
using Obnevio.Mobile.Core.Network.Rest;
using System.Net.Http.Headers;

namespace Obnevio.Mobile.Core.Network
{
	/// <summary>
	/// Logout calls skip session timeout handling so they still go out after the session has
	/// expired.
	/// </summary>
	[BaseWebService.IgnoreSessionTimeout]
	[BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Connection.ashx/LogOut")]
	[BaseWebService.RwsHandlerId(0x240002)]
	public class LogOutWS : JsonWebService<EmptyRequest>
	{
		/// <summary>
		/// Left empty so this call neither subscribes to nor reacts to shared service messages.
		/// </summary>
		protected override void SubscribeMessage ()
		{
		}

		/// <summary>
		/// Empty to match the empty subscribe, so there is nothing to release.
		/// </summary>
		protected override void UnsubscribeMessage ()
		{
		}
	}

	[BaseWebService.IgnoreSessionTimeout]
	[BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Connection.ashx/LogOutFromAllFormServers")]
	public class LogOutFromAllFormServersWS : JsonWebService<EmptyRequest>
	{
		protected override void SubscribeMessage ()
		{
		}

		protected override void UnsubscribeMessage ()
		{
		}
	}

	public class LogOutFromFormServerRequest
	{
		public string formServer { get; set; }
	}

	[BaseWebService.IgnoreSessionTimeout]
	[BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Connection.ashx/LogOutFromFormServer")]
	public class LogOutFromFormServerWS : JsonWebService<LogOutFromFormServerRequest>
	{
		protected override void SubscribeMessage ()
		{
		}

		protected override void UnsubscribeMessage ()
		{
		}
	}

	/// <summary>
	/// Names the single repository to log out of; the form server request above works the same way
	/// for one form server.
	/// </summary>
	public class LogOutFromRepositoryRequest
	{
		public string repository { get; set; }
	}

	[BaseWebService.IgnoreSessionTimeout]
	[BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Connection.ashx/LogOutFromRepository")]
	public class LogOutFromRepositoryWS : JsonWebService<LogOutFromRepositoryRequest>
	{
		protected override void SubscribeMessage ()
		{
		}

		protected override void UnsubscribeMessage ()
		{
		}
	}

	/// <summary>
	/// This call lacks the session timeout exemption that the logout calls carry, so it gets the
	/// usual session timeout handling, and its response is read as a bool.
	/// </summary>
	[BaseWebService.RelativePath ("WebAccessMobile/WebAccessMobileService/Connection.ashx/SendDeviceInfo")]
	public class SendDeviceInfoWS : JsonWebService<SendDeviceInfoRequest, bool> { }

	public class SendDeviceInfoRequest {
		public string name { get; set; }
		public string osVersion { get; set; }
		public string appVersion { get; set; }
	}
}
