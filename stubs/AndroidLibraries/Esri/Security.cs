// Stands in for Esri.ArcGISRuntime.Security (ArcGIS Runtime SDK for .NET): the authentication
// manager, credentials and OAuth settings. Plain stand-in: servers and credentials are kept in
// memory, but no sign-in is available, so asking for or generating a credential fails with
// ArcGISRuntimeException.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Esri.ArcGISRuntime.Security
{
    /// <summary>How a token is obtained from a server.</summary>
    public enum TokenAuthenticationType
    {
        ArcGISToken = 0,
        OAuthImplicit = 1,
        OAuthClientCredentials = 2,
        OAuthAuthorizationCode = 3,
    }

    /// <summary>Options for generating a token.</summary>
    public class GenerateTokenOptions
    {
        public TokenAuthenticationType TokenAuthenticationType { get; set; }
    }

    /// <summary>A credential for a secured server.</summary>
    public class Credential
    {
        public Uri ServiceUri { get; set; }
    }

    /// <summary>What the runtime knows when it asks for a credential.</summary>
    public class CredentialRequestInfo
    {
        public Uri ServiceUri { get; set; }

        public GenerateTokenOptions GenerateTokenOptions { get; set; }
    }

    /// <summary>OAuth client registration of an app.</summary>
    public class OAuthClientInfo
    {
        public string ClientId { get; set; }

        public Uri RedirectUri { get; set; }
    }

    /// <summary>How to sign in to one server.</summary>
    public class ServerInfo
    {
        public Uri ServerUri { get; set; }

        public OAuthClientInfo OAuthClientInfo { get; set; }

        public TokenAuthenticationType TokenAuthenticationType { get; set; }
    }

    /// <summary>Shows the OAuth authorize page and returns the redirect's parameters.</summary>
    public interface IOAuthAuthorizeHandler
    {
        Task<IDictionary<string, string>> AuthorizeAsync(Uri serviceUri, Uri authorizeUri, Uri callbackUri);
    }

    /// <summary>Wraps the function the runtime calls when it needs a credential.</summary>
    public class ChallengeHandler
    {
        public ChallengeHandler(Func<CredentialRequestInfo, Task<Credential>> createCredentialAsync)
        {
            CreateCredentialAsync = createCredentialAsync ?? throw new ArgumentNullException(nameof(createCredentialAsync));
        }

        internal Func<CredentialRequestInfo, Task<Credential>> CreateCredentialAsync { get; }
    }

    /// <summary>Keeps registered servers and credentials; signing in is not available.</summary>
    public class AuthenticationManager
    {
        private static readonly AuthenticationManager s_current = new AuthenticationManager();

        private readonly List<ServerInfo> _servers = new List<ServerInfo>();
        private readonly List<Credential> _credentials = new List<Credential>();

        private AuthenticationManager()
        {
        }

        public static AuthenticationManager Current => s_current;

        public ChallengeHandler ChallengeHandler { get; set; }

        public IOAuthAuthorizeHandler OAuthAuthorizeHandler { get; set; }

        public void RegisterServer(ServerInfo serverInfo)
        {
            if (serverInfo == null)
            {
                throw new ArgumentNullException(nameof(serverInfo));
            }
            lock (_servers)
            {
                _servers.RemoveAll(s => s.ServerUri == serverInfo.ServerUri);
                _servers.Add(serverInfo);
            }
        }

        /// <summary>Signing in is not available here: always fails.</summary>
        public Task<Credential> GenerateCredentialAsync(Uri serviceUri, GenerateTokenOptions generateTokenOptions)
        {
            return Task.FromException<Credential>(new ArcGISRuntimeException("ArcGIS sign-in is not available."));
        }

        /// <summary>Returns a credential already added for the service; otherwise fails, since no sign-in is available.</summary>
        public Task<Credential> GetCredentialAsync(CredentialRequestInfo requestInfo, bool retryForPreviousRequest)
        {
            if (requestInfo == null)
            {
                throw new ArgumentNullException(nameof(requestInfo));
            }
            Credential known = FindCredential(requestInfo.ServiceUri);
            if (known != null)
            {
                return Task.FromResult(known);
            }
            return Task.FromException<Credential>(new ArcGISRuntimeException("ArcGIS sign-in is not available."));
        }

        public void AddCredential(Credential credential)
        {
            if (credential == null)
            {
                throw new ArgumentNullException(nameof(credential));
            }
            lock (_credentials)
            {
                _credentials.Add(credential);
            }
        }

        public Credential FindCredential(Uri serviceUri)
        {
            lock (_credentials)
            {
                return _credentials.Find(c => c.ServiceUri != null && serviceUri != null
                    && serviceUri.AbsoluteUri.StartsWith(c.ServiceUri.AbsoluteUri, StringComparison.OrdinalIgnoreCase));
            }
        }

        public void RemoveCredential(Credential credential)
        {
            if (credential == null)
            {
                throw new ArgumentNullException(nameof(credential));
            }
            lock (_credentials)
            {
                _credentials.Remove(credential);
            }
        }
    }
}
