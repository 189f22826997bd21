/*
 * Works out the forms server version from the text of its Home/About page and replaces
 * ResponseData with just that version string. It first searches for a version number. If none is
 * found, it follows an "Object moved" page by fetching the redirect path under the first selected
 * form server's URL and searches again. If that also fails, it picks a fixed version depending on
 * whether "Version 10" appears.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross;
using System;
using System.Net;
using System.Text.RegularExpressions;

namespace Obnevio.Mobile.Core.Network.Forms
{
    [BaseWebService.RelativePath("Home/About")]
    public class GetFormsVersionWS : BaseWebService
    {
        public override bool IsFormsApiCall
        {
            get
            {
                return true;
            }
        }

        public override bool ExpectTextResponse
        {
            get
            {
                return true;
            }
        }

        protected override void HandleStream(Rest.RestResponse restResponse)
        {
            base.HandleStream(restResponse);
            Uri formsVersionUri;
            CookieContainer cookieContainer = new CookieContainer();
            HttpWebResponse response;
            string redirectionServer = Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SelectedFormServers?[0].Url;
            string formsVersion = "";

            Regex regex = new Regex(@"\s\d+\.\d+(?:\.\d+)+");   //matches forms version number
            Match match = regex.Match(ResponseData);
            if (match.Success)
            {
                formsVersion = match.Groups[0].Value;
            }

            if (string.IsNullOrEmpty(formsVersion))
            {
                //Forms server might not respond to "{ServerName}/About" properly (returns 302 redirect or null response). 
                regex = new Regex(@"Object moved");
                match = regex.Match(ResponseData);
                if (match.Success)
                {
                    // The greedy .* runs to the last "here" on the line, and the two Replace calls
                    // strip the anchor text around the path. For example, <a
                    // href="/Forms/Path">here leaves /Path to append to the server URL.
                    regex = new Regex(@"Object moved to <a.*here");
                    match = regex.Match(ResponseData);
                    if(match.Success)
                    {
                        string pathName = match.Value;
                        pathName = pathName.Replace("Object moved to <a href=\"/Forms", "");
                        pathName = pathName.Replace("\">here", "");

                        try
                        {
                            formsVersionUri = new Uri(redirectionServer.TrimEnd('/') + pathName);
                        }
                        catch
                        {
                            throw;
                        }

                        // The redirected page is fetched with a new cookie container and becomes
                        // ResponseData, so both the second search and the "Version 10" fallback
                        // read it instead of the first reply.
                        ResponseData = FormsLoginHelper.GetData(formsVersionUri, cookieContainer ?? new CookieContainer(), false, out response);

                        regex = new Regex(@"\s\d+\.\d+(?:\.\d+)+");  //matches forms version number
                        match = regex.Match(ResponseData);
                        if (match.Success)
                        {
                            formsVersion = match.Groups[0].Value;
                        }
                    }
                }

                // When no version was found after the redirect either, this check falls back to
                // "10.0" or "9.1".
                if (string.IsNullOrEmpty(formsVersion))
                {
                    regex = new Regex(@"Version 10");
                    match = regex.Match(ResponseData);
                    if (match.Success)
                    {
                        formsVersion = "10.0";
                    }
                    else
                    {
                        formsVersion = "9.1";
                    }
                }
            }
            // ResponseData always ends up as the version string, replacing the page text.
            ResponseData = formsVersion;
        }
    }
}
