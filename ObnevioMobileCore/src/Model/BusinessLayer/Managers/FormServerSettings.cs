/*
 * Holds one form server's connection values as plain settable string properties, plus two fixed
 * cookie-name constants; the class has no behavior, so callers set and read every value
 * themselves.
 */
using System.Diagnostics.CodeAnalysis;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers
{
    /// <summary>
    ///    Encapsulates Obnevio Form Server Settings.
    /// </summary>
    public class FormServerSettings
    {
        public const string AuthCookieName = ".LFFORMSAUTH";
        public const string GroupAuthCookieName = ".LFFORMSGROUP";

        /// <summary>
        /// Each property stays null until assigned, and nothing here checks or links the values.
        /// </summary>
        public string AuthCookie { get; set; }

        public string GroupAuthCookie { get; set; }

        public string ServerUrl { get; set; }

        public string Version { get; set; }

        public string DisplayName { get; set; }

        public string Email { get; set; }

        public string FullName { get; set; }

        public string Sid { get; set; }

        public string XsrfToken { get; set; }
    }
}
