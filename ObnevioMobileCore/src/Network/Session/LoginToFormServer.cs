/*
 * Defines the request and response for logging in to a single form server, and the service that
 * sends them. After the response is parsed, it is handed to ParseFormServerDC together with the
 * requested server address, and the base post-parse step runs only after that.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Rest;
using MvvmCross;
using MvvmCross.Exceptions;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using WebServiceHelpers = MvvmCross.Mvx;
using Resources = Obnevio.Mobile.Core.Resources;

namespace Obnevio.Mobile.Core.Network.Session
{
    /// <summary>
    /// Holds one form server address and the credentials used to log in to it.
    /// </summary>
    public class LoginToFormsRequest : LoginCommonRequest
    {
        /// <summary>
        /// "FormServerURL"
        /// </summary>
        public String formServer {
            get;
            set;
        }

        public String username
        {
            get;
            set;
        }

        public String password
        {
            get;
            set;
        }
        public bool isAutoLogin
        {
            get;
            set;
        }

    }

    /// <summary>
    /// Implementing IFormServerDC and IHasLoggedInDC lets this response go straight to
    /// ParseFormServerDC, the same helper LoginToServersWS uses for each form server entry.
    /// </summary>
    public class LoginToFormsResponse : LoginCommonResponse, IFormServerDC, IHasLoggedInDC
    {
        public bool LoggedIn { get; set; }
        public string AuthCookie { get; set; }
        public string GroupAuthCookie { get; set; }
        public string Version { get; set; }
        public string SessionCookie { get; set; }
        public string DisplayName { get; set; }
        public string Email { get; set; }
        public string FullName { get; set; }
        public string Sid { get; set; }
        public List<FormServerCookieEntry> Cookies { get; set; }

    }

    [BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Connection.ashx/LoginToFormServer")]
    public class LoginToFormServerWS : LoginCommon<LoginToFormsRequest, LoginToFormsResponse>
    {
        /// <summary>
        /// Because the method is async void, its caller regains control at the first await that
        /// does not finish at once. base.ResponseParsed may therefore run after the caller has
        /// moved on.
        /// </summary>
        protected async override void ResponseParsed()
        {
            await ParseFormServerDC(this.RequestData.formServer, this.ResponseData);
            base.ResponseParsed();
        }

    }
}
