using System;
using System.Globalization;
using System.Linq;
using MvvmCross;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Login;
using SQLite;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    /// <summary>
    /// What is kept of one sign-in: the server, the repositories and forms servers (Repository,
    /// the serialized RepositoryStringContract), the user names and the encrypted passwords. There
    /// is one profile per server host and repository string; the passwords are encrypted with the
    /// profile's own IV string (GetIvString).
    /// </summary>
    public class LoginProfile : IEntity
    {
        /// <summary>
        /// The kinds of sign-in stored in LoginType.
        /// </summary>
        public enum RepositoryLoginType
        {
            Credentials = 0,
            ManualLoginFailed = 1,
            WebView = 2
        }

        public LoginProfile()
        {
        }

        /// <summary>
        /// A profile for the sign-in described by the parameter; no password is copied, since the
        /// profile keeps passwords only encrypted.
        /// </summary>
        public LoginProfile(LoginParameter parameter)
        {
            if (parameter == null)
            {
                return;
            }
            Server = parameter.ServerUrl;
            Repository = parameter.Repository;
            Username = parameter.Username;
            RepoUsername = parameter.RepoUsername;
            FormsUsername = parameter.FormsUsername;
            RememberMe = parameter.RememberMe;
            IsDemo = parameter.DemoMode;
            LoginType = parameter.LoginType;
            LoginWithBiometrics = parameter.LoginWithBiometrics;
            ShouldShowBiometricOptIn = parameter.ShouldShowBiometricOptIn;
            UpdateContractFromRepository();
        }

        [PrimaryKey]
        public int Id { get; set; }

        public string Server { get; set; }

        public string ServerHost { get; set; }

        /// <summary>
        /// The repositories and forms servers of the sign-in, as a repository string.
        /// </summary>
        public string Repository { get; set; }

        /// <summary>
        /// Repository parsed; not stored, rebuilt by UpdateContractFromRepository.
        /// </summary>
        [Ignore]
        public RepositoryStringContract Contract { get; set; }

        public string Username { get; set; }

        public byte[] Password { get; set; }

        public bool RememberMe { get; set; }

        /// <summary>
        /// Ticks of the last sign-in; 0 when never signed in.
        /// </summary>
        public long LoginTime { get; set; }

        public bool IsDemo { get; set; }

        /// <summary>
        /// A RepositoryLoginType value.
        /// </summary>
        public int LoginType { get; set; }

        public bool LoginWithBiometrics { get; set; }

        public bool ShouldShowBiometricOptIn { get; set; }

        public string RepoUsername { get; set; }

        public byte[] RepoPassword { get; set; }

        public string FormsUsername { get; set; }

        public byte[] FormsPassword { get; set; }

        public string WebViewUsername { get; set; }

        public byte[] WebViewPassword { get; set; }

        public string SSOProvider { get; set; }

        public string GlobalTrusteeId { get; set; }

        public string CustomerId { get; set; }

        public string CustomerEmail { get; set; }

        public string Region { get; set; }

        public string AcsEndPoint { get; set; }

        public string LFDSOrganization { get; set; }

        /// <summary>
        /// The repository list response of the last sign-in, as JSON.
        /// </summary>
        public string LoginRepoAndFormsInfo { get; set; }

        /// <summary>
        /// Password decrypted with the profile's IV; null when there is none or it cannot be
        /// decrypted.
        /// </summary>
        [Ignore]
        public string PasswordString
        {
            get
            {
                if (Password == null || Password.Length == 0 || !Mvx.IoCProvider.CanResolve<ISecurityUtil>())
                {
                    return null;
                }
                try
                {
                    return Mvx.IoCProvider.Resolve<ISecurityUtil>().Decrypt(Password, GetIvString());
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// The biometric sign-in data of this profile.
        /// </summary>
        [Ignore]
        public BiometricsProfile BiometricsProfile
        {
            get
            {
                return new BiometricsProfile
                {
                    LoginWithBiometrics = LoginWithBiometrics,
                    Username = Username,
                    Password = Password,
                    Repository = Repository,
                    ServerUrl = Server,
                    FormServer = Contract?.FormServers?.FirstOrDefault()
                };
            }
        }

        /// <summary>
        /// Gives a new profile its key from the server and the repository string, so that a
        /// profile saved again for the same server and repository replaces its row.
        /// </summary>
        public void UpdateId()
        {
            var key = string.Format("{0}|{1}", Server?.ToLowerInvariant(), Repository?.ToLowerInvariant());
            // FNV-1a, so the key is the same in every run of the app.
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in key)
                {
                    hash = (hash ^ c) * 16777619;
                }
                Id = hash == 0 ? 1 : hash;
            }
        }

        /// <summary>
        /// The IV string the passwords of this profile are encrypted with; it stays the same for
        /// the life of the profile. A new profile gets its key here when a password is encrypted
        /// before the profile is first saved.
        /// </summary>
        public string GetIvString()
        {
            if (Id == 0)
            {
                UpdateId();
            }
            return Id.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Rebuilds Contract from the Repository string.
        /// </summary>
        public void UpdateContractFromRepository()
        {
            Contract = RepositoryStringContract.CreateFromRepositoryString(Repository);
        }
    }
}
