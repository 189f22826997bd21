/*
 * Builds a custom-scheme URL that points an Office plugin at the server's Office integration
 * service, then hands it to the device to open. Launch maps the file extension to an application
 * name, fills an OfficeLaunchRequest, and queues the operation. Start joins the fixed rooturl
 * prefix, the server URI, the service path and the query string, launches it through IDeviceUtil
 * and marks itself done right after the call.
 */
using System.Collections.Generic;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Util;
using MvvmCross;

namespace Obnevio.Mobile.Core.Operation.EdocOperation
{
    /// <summary>
    /// Field bag whose values ObjectToQuery turns into the query string.
    /// </summary>
    public class OfficeLaunchRequest
    {
        public string repository;
        public string docid;
        public string extension;
        public string lang;
        public string sharingKey;
        public string viewOnly;
        public string op;
    }
    
    [ConcurrentOperation.BuildOwnQueue(1)]
    public class LaunchOfficeIntegrationOperation : ConcurrentOperation
    {
        public OfficeLaunchRequest request;
        const string rooturl = "lfwa80://officeplugin/";
        
        public static LaunchOfficeIntegrationOperation Launch(string repository, string docid, string extension, string op, string sharekey)
        {
            var operation = new LaunchOfficeIntegrationOperation
            {
                request = new OfficeLaunchRequest
                {
    				repository = repository,
    				docid =  docid,
    				extension = getMSOfficeApplicationType(extension),
    				op = op,
    				sharingKey = sharekey,
    				lang = "",
                },
            };
            operation.AddToDefaultQueue();
            return operation;
        }
        
        protected override void Start()
        {
            // If ServerUri is null, the ?. yields null, which string concatenation treats as
            // empty, so the URL then starts at the service path.
            string urlrequest = Network.BaseWebService.ServerUri?.ToString() + "App_Services/OfficeIntegrationService.asmx" + "?" + ObjectToQuery(request);
            Mvx.IoCProvider.Resolve<IDeviceUtil>().LaunchOffice(rooturl + urlrequest);
            IsDone = true;
        }
        
        string ObjectToQuery(OfficeLaunchRequest request)
        {
            var urlQueryString = "";
            // For repository R, docid 12, extension word, op edit and key K, the result is
            // r=R&d=12&t=word&lang=&op=edit&k=K.
            return urlQueryString + string.Format("r={0}&d={1}&t={2}&lang={3}&op={4}&k={5}",
                request.repository, request.docid, request.extension, request.lang, request.op, request.sharingKey);
        }
        
        /// <summary>
        /// Maps each plugin application name to the lower-case extensions it opens; no extension
        /// appears in two lists.
        /// </summary>
        static Dictionary<string, List<string>> msOfficeExtensionsMap = new Dictionary<string, List<string>>(){
        	{ "word", new List<string>{ "doc", "docm", "docx", "dot", "dotm", "dotx" }},
        	{ "ppt", new List<string>{ "pot", "potm", "potx", "ppam", "pps", "ppsm", "ppsx", "ppt", "pptm", "pptx" }},
        	{ "excel", new List<string>{ "xl", "xla", "xlam", "xlc", "xls", "xlsb", "xlsm", "xlsx", "xlt", "xltm", "xltx", "xlw", "csv" }},
        	{ "outlook", new List<string>{ "msg" }},
        };

        // check if extension can be opened by the MS Office Plugin
        // if true, return the Mapped word for the extension in the corresponding map
        public static string getMSOfficeApplicationType(string ext)
        {
            // A null ext throws here. " DOCX " becomes "docx" and maps to word, while "pdf"
            // matches no list and gives an empty string.
            var extension = ext.ToLower().Trim();

            // Because the lists do not overlap, the order in which the dictionary is walked does
            // not change the result.
            foreach (var kvp in msOfficeExtensionsMap)
            {
                if (kvp.Value.Contains(extension)) return kvp.Key;
            }

            return "";
        }
    }
}
