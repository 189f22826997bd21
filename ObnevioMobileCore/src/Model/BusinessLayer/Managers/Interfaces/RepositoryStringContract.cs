using System.Collections.Generic;
using System.Linq;
using MvvmCross;
using MvvmCross.Base;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces
{
    /// <summary>
    /// A contract to hold either one repository, multiple repositories, a forms server or multiple forms servers. 
    /// </summary>
    public class RepositoryStringContract
    {
        public List<string> Repositories { get; set; }
        public List<string> FormServers { get; set; }

        /// <summary>
        /// Constructs a new RepositoryStringContract from an input string. 
        /// If the string is a repo, then gets the proper URL
        /// If the string is a Forms URI, then gets list of forms server repos
        /// </summary>
        /// <returns>The from repository string.</returns>
        /// <param name="repoString">Repo string.</param>
        public static RepositoryStringContract CreateFromRepositoryString(string repoString)
        {
            // Not existing
            if (string.IsNullOrWhiteSpace(repoString))
            {
                // Both lists stay null for an empty or whitespace string.
                return new RepositoryStringContract();
            }

            // Repo name
            if (!repoString.Contains("{"))
            {
                // Any string without a brace is taken as a single repository name.
                return new RepositoryStringContract
                {
                    Repositories = new List<string> { repoString }
                };
            }
            // Contract
            else
            {
                // A brace marks the JSON form written by ToRepositoryString.
                return Mvx.IoCProvider.Resolve<IMvxJsonConverter>().DeserializeObject<RepositoryStringContract>(repoString);                
            }

        }

        /// <summary>
        /// Serializes the string to a string that can be used as an EntryId to store this data
        /// </summary>
        /// <returns>The repository string.</returns>
        public string ToRepositoryString()
        {
            if (IsSingleRepository)
            {
                // A single repository is stored as its bare name, e.g. "Sales" reads back as
                // "Sales". This round trip holds only while the name has no brace. Every other
                // shape, including an empty contract, becomes JSON.
                return Repositories[0];
            }

            return Mvx.IoCProvider.Resolve<IMvxJsonConverter>().SerializeObject(this);
        }

        /// <summary>
        /// Gets a value indicating whether this instance is for a single Forms server
        /// </summary>
        public bool IsSingleFormsServer
        {
            get
            {
                // Requires exactly one forms server and no repositories. A contract holding both
                // kinds is neither single kind.
                return ((Repositories == null || Repositories.Count == 0) && (FormServers != null && FormServers.Count == 1));
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is for a single repository
        /// </summary>
        public bool IsSingleRepository
        {
            get
            {
                return Repositories != null && Repositories.Count == 1 && (FormServers == null || FormServers.Count == 0);
            }
        }

        /// <summary>
        /// Contains the absolute host for a forms server?
        /// </summary>
        /// <returns><c>true</c>, if forms server host was contained, <c>false</c> otherwise.</returns>
        /// <param name="host">Host.</param>
        public bool ContainsFormsServerHost(string host)
        {
            if (FormServers == null || FormServers.Count == 0)
            {
                return false;
            }

            // Only the host part is compared, ignoring case. new Uri throws for an entry that is
            // not an absolute URI.
            return FormServers.Any(server => new System.Uri(server).Host.Equals(host, System.StringComparison.OrdinalIgnoreCase));
        }


        /// <summary>
        /// Contains the repository
        /// </summary>
        /// <returns><c>true</c>, if repository was contained, <c>false</c> otherwise.</returns>
        /// <param name="repository">Repository.</param>
        public bool ContainsRepository(string repository)
        {
            if (Repositories == null || Repositories.Count == 0)
            {
                return false;
            }

            // Case-insensitive match on the whole repository string.
            return Repositories.Any(repo => repo.Equals(repository, System.StringComparison.OrdinalIgnoreCase));
        }
    }
}
