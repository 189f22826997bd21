/*
 * Carries the values a login screen needs. A caller can fill them in one by one through the
 * parameterless constructor, or copy them from a saved LoginProfile. The profile constructor
 * copies the server, repository, the three user names, password, remember-me, demo mode, login
 * type and the biometric settings. It also marks the result as coming from a profile. The
 * repository and forms passwords, web access profile, offline flag, highlighted ids and HideForms
 * are never taken from the profile and keep their defaults.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Resources;
using System;

namespace Obnevio.Mobile.Core.ViewModel.Login
{
    /// <summary>
    /// the paramater needed when a profile is used to log in
    /// </summary>
    public class LoginParameter
    {
        public LoginParameter() { }
        public LoginParameter(LoginProfile profile)
        {
            // A null profile leaves every member at its default, so FromProfile stays false and
            // the object matches one built with the parameterless constructor.
            if (profile != null)
            {
                this.ServerUrl = profile.Server;
                this.Repository = profile.Repository;
                this.Username = profile.Username;
                this.RepoUsername = profile.RepoUsername;
                this.FormsUsername = profile.FormsUsername;
                this.RememberMe = profile.RememberMe;
                this.Password = profile.PasswordString;
                this.DemoMode = profile.IsDemo;
                this.LoginType = profile.LoginType;
                this.LoginWithBiometrics = profile.LoginWithBiometrics;
                this.ShouldShowBiometricOptIn = profile.ShouldShowBiometricOptIn;
                this.BiometricsProfile = profile.BiometricsProfile;

                // These two flags are set only on the profile path. FromShortCut is already false
                // on a new object, so this line just states it outright.
                this.FromProfile = true;
                this.FromShortCut = false;
            }
        }
        public String ServerUrl { get; set; }
        public String Repository { get; set; }
        public String Username { get; set; }
        public String Password { get; set; }
        public String RepoUsername { get; set; }
        public String RepoPassword { get; set; }
        public String FormsUsername { get; set; }
        public String FormsPassword { get; set; }
        public Boolean RememberMe { get; set; }
        public Boolean LoginWithBiometrics { get; set; }
        public Boolean ShouldShowBiometricOptIn { get; set; }
        public Boolean DemoMode { get; set; }
        public Boolean FromProfile { get; set; }
        public String WebAccessProfile { get; set; }
        public Boolean IsOfflineLoggingIn { get; set; }
        public BiometricsProfile BiometricsProfile;
        public int HighlightedGroupId { get; set; }
        public int HighlightedChildId { get; set; }

        public int LoginType { get; set; }
        /// <summary>
        /// is launch from short cut of ios
        /// </summary>
        public Boolean FromShortCut { get; set; }
        /// <summary>
        /// the forms manager login does not need to hide it
        /// but it does in the login scenario
        /// </summary>
        public Boolean HideForms { get; set; }
    }
}
