/*
 * Plain settings holder for a host, a repository server, its port (80 unless set), a TLS flag and
 * an extension list.
 */
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers
{
    public class WOPISetting
    {
        public string WOPIHost { get; set; }
        public string RepoServer { get; set; }
        public int RepoPort { get; set; } = 80;
        public bool RepoUseTls { get; set; }
        public List<string> ExtList { get; set; } = new List<string>();
    }
}
