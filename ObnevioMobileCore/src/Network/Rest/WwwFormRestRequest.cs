/*
 * Sends form parameters as an application/x-www-form-urlencoded body, using POST by default. Both
 * constructors create an empty parameter collection and set the content type. The body is written
 * only once at least one parameter has been added.
 */
using System;
using System.IO;
using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Core.Network.Rest
{
	public class WwwFormRestRequest : TextBasedRestRequest
	{
		public override bool NeedsRequestStream {
			get {
				// The null check covers callers that set Parameters to null after construction.
				return (Parameters != null) && (Parameters.Count > 0);
			}
		}

		/// <summary>
		/// The dictionary containing all the paramters.
		/// </summary>
		public HttpValueCollection Parameters {
			get; set;
		}

		public override void ProcessRequestStream (Stream stream)
		{
			WriteTextToStream (stream, Parameters.ToString (true));
		}

		public WwwFormRestRequest (string url, string verb = "POST", string accept = "application/json", string tag = null) : base (url, verb, accept, tag)
		{
			InitializeCommon ();
		}

		public WwwFormRestRequest (Uri url, string verb = "POST", string accept = "application/json", string tag = null) : base (url, verb, accept, tag)
		{
			InitializeCommon ();
		}

		void InitializeCommon ()
		{
			Parameters = new HttpValueCollection ();
			ContentType = "application/x-www-form-urlencoded";
		}
	}
}
