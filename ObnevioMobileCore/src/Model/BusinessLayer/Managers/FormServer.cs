/*
 * Holds one form server's settings, rewriting "/forms" to "/Forms" in the URL when it is set, and
 * showing the URL as the display name whenever no name is set.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using System;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers
{
    public class FormServer
    {
        public string Url
        {
            get
            {
                return _url;
            }
            set
            {
                // Replace is ordinal and case-sensitive, so "a/forms/b" is stored as "a/Forms/b".
                // A null value throws here.
                _url = value.Replace("/forms", "/Forms");
            }
        }

        private string _url;

        public string Name { get; set; }

        public string DisplayName
        {
            get
            {
                // A name made only of whitespace counts as missing.
                if (!string.IsNullOrWhiteSpace(Name))
                {
                    return Name;
                }
                return Url;
            }
        }

        public bool UseSSO { get; set; }

        public bool DisableRememberMe { get; set; }
    }
}
