/*
 * Plain holder for a repository's name, its remember-me and single sign-on flags, and a boolean
 * Domain flag.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers
{
    public class Repository
    {
        public string Name { get; set; }

        public bool DisableRememberMe { get; set; }

        public bool UseSSO { get; set; }

        public bool Domain { get; set; }
    }
}
