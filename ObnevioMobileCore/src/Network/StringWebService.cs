/*
 * Web services that POST a text/plain body. Subclasses supply the body by overriding BodyString,
 * and without an override the body is the empty string.
 */
using System;
using Obnevio.Mobile.Core.Network.Rest;

namespace Obnevio.Mobile.Core.Network
{
	public class StringWebService : BaseWebService
	{
		protected virtual string BodyString { get { return ""; } }

		protected override RestRequest CreateRequestObject (Uri url)
		{
			return new StringRestRequest (url, BodyString, "POST") {ContentType = "text/plain"};
		}
	}

	public class StringWebService<T> : BaseWebService<T>
	{
		protected virtual string BodyString { get { return ""; } }

		protected override RestRequest CreateRequestObject (Uri url)
		{
			return new StringRestRequest (url, BodyString, "POST") {ContentType = "text/plain"};
		}
	}
}
