/*
 * Holds form-server login data. LoggedIn comes from IHasLoggedInDC, cookies appear both as a
 * FormServerCookieEntry list and as single strings, and SaveSettingForFormServer takes this type.
 */
namespace Obnevio.Mobile.Core.Network
{
    using System;
    using System.Collections.Generic;

    public interface IFormServerDC : IHasLoggedInDC
    {
        List<FormServerCookieEntry> Cookies { get; set; }

        string AuthCookie { get; set; }

        string GroupAuthCookie { get; set; }

        string Version { get; set; }

        string SessionCookie { get; set; }

        string DisplayName { get; set; }

        string Email { get; set; }

        string FullName { get; set; }

        string Sid { get; set; }
    }
}
