/*
 * Base classes for demo services that check each reply for a dispatch. A reply flagged Dispatched
 * sets ServerUri to the named server and calls Retry, skipping normal parsing. Any other reply,
 * including one that fails to deserialize as DispatchedResponse, goes through the base parser.
 */
using System;

namespace Obnevio.Mobile.Core.Network.Demo
{
    public class DispatchedResponse
    {
        public bool Dispatched { get; set; }
        public string DispatchedServer { get; set; }
        public string DispatchedRepository { get; set; }
    }
	public abstract class BaseDemoWS<TRequest, TResponse>
		: WwwFormWebService<TRequest, TResponse>
	{
		protected override void ParseResponseJsonData(string jsonString)
		{
			try
			{
				var response = JsonConverter.DeserializeObject<DispatchedResponse>(jsonString);

				// A null deserialized response, or a missing or malformed DispatchedServer that
				// makes new Uri throw, is caught so the reply parses normally.
				if (response.Dispatched)
				{
					ServerUri = new Uri(response.DispatchedServer);
					Retry();
					return;
				}
			}
			catch (Exception)
			{
				// ignored
			}

			base.ParseResponseJsonData(jsonString);
		}
	}

	public abstract class BaseDemoWS<TResponse>
		: BaseWebService<TResponse>
	{
		protected override void ParseResponseJsonData(string jsonString)
		{
			try
			{
				var response = JsonConverter.DeserializeObject<DispatchedResponse>(jsonString);

				if (response.Dispatched)
				{
					ServerUri = new Uri(response.DispatchedServer);
					Retry();
					return;
				}
			}
			catch (Exception)
			{
				// ignored
			}

			base.ParseResponseJsonData(jsonString);
		}
	}
}
