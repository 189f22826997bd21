/*
 * Holds two JavaScript snippets that call the page's getSessionKey, getServiceEndpoints and
 * getSamlToken functions and return their values under three keys, plus a class with one property
 * per key.
 */
using Newtonsoft.Json;

namespace Obnevio.Mobile.Core.Util
{
public static class ACSWindowExtractionUtil
{
    public static string ExtractWindowVariablesJS =
            @"
        (function() 
            {return {
	            'sessionKey' : getSessionKey(),
	            'serviceEndpoints' : getServiceEndpoints(),
	            'samlToken' : getSamlToken()
            }})();";
    /// <summary>
    /// This is the same script as ExtractWindowVariablesJS, but the object is passed through
    /// JSON.stringify, so the script's result is a JSON string rather than an object.
    /// </summary>
    public static string ExtractWindowVariablesJSiOS =
            @"
        (function() 
            {return JSON.stringify({
	            'sessionKey' : getSessionKey(),
	            'serviceEndpoints' : getServiceEndpoints(),
	            'samlToken' : getSamlToken()
            })})();";
    public class WindowToJsonResponse
    {
        public string SessionKey { get; set; }
        public string ServiceEndpoints { get; set; }
        public string SamlToken { get; set; }
    }
}
}
