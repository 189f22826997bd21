using System;
using System.IO;
using MvvmCross;
using MvvmCross.Base;
using Newtonsoft.Json;

namespace Obnevio.Mobile.Core.Network.Rest
{
	/// <summary>
	/// Sends Body serialized as JSON; a null Body sends no body at all.
	/// </summary>
	public class JsonRestRequest<T> : TextBasedRestRequest
	{
		public JsonRestRequest (Uri url, string verb = "POST", string contentType = "application/json", string accept = "application/json", string tag = null) : base (url, verb, accept, tag)
		{
			ContentType = contentType;
		}

		public JsonRestRequest (string url, string verb = "POST", string contentType = "application/json", string accept = "application/json", string tag = null) : base (url, verb, accept, tag)
		{
			ContentType = contentType;
		}

		/// <summary>
		/// The object sent as the JSON body.
		/// </summary>
		public T Body {
			get;
			set;
		}

		public override bool NeedsRequestStream {
			get {
				return Body != null;
			}
		}

		public override object GetRequestBody ()
		{
			return Body;
		}

		public override void ProcessRequestStream (Stream stream)
		{
			// The registered converter is used when there is one, so the body is written with the
			// same settings the replies are read with.
			var json = Mvx.IoCProvider != null && Mvx.IoCProvider.CanResolve<IMvxJsonConverter> ()
				? Mvx.IoCProvider.Resolve<IMvxJsonConverter> ().SerializeObject (Body)
				: JsonConvert.SerializeObject (Body);
			WriteTextToStream (stream, json);
		}
	}
}
