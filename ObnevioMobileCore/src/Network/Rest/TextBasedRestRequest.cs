/*
 * Abstract base for requests whose body is text, giving subclasses a helper that writes a string
 * to the request stream as UTF-8.
 */
using System;
using System.IO;
using System.Text;

namespace Obnevio.Mobile.Core.Network.Rest
{
	public abstract class TextBasedRestRequest : RestRequest
	{
		protected TextBasedRestRequest (string url, string verb = "GET", string accept = "application/json", string tag = null) : base (url, verb, accept, tag)
		{
		}

		protected TextBasedRestRequest (Uri uri, string verb = "GET", string accept = "application/json", string tag = null) : base (uri, verb, accept, tag)
		{
		}

		protected static void WriteTextToStream (Stream stream, string text)
		{
			// Encoding.GetBytes adds no byte-order mark, and a null text throws
			// ArgumentNullException.
			var buffer = Encoding.UTF8.GetBytes (text);
			stream.Write (buffer, 0, buffer.Length);
			stream.Flush ();
		}
	}
}
