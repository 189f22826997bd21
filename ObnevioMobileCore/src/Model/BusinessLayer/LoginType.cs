namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Values of the sign-in type kept in LoginProfile.LoginType and LoginParameter.LoginType.
    /// Several names stand for the same kind: a sign-in with the user's own repository or forms
    /// credentials is 0, a web (directory server) sign-in 1, which an SSO repository uses too, a
    /// cloud (SAML) sign-in 2.
    /// </summary>
    public static class LoginType
    {
        public const int Normal = 0;

        public const int NORMAL_LOGINTYPE = Normal;

        public const int OnPremises = Normal;

        public const int ObnevioLogin = Normal;

        public const int LFDS = 1;

        public const int CloudLogin = 2;

        public const int SSO_LOGINTYPE = LFDS;

        /// <summary>
        /// 3 is a quick-launch sign-in (AuthenticationType.QuickLaunch).
        /// </summary>
        public const int Demo = 4;

        public const int EMAIL = 5;

        public const int CloudWithAdminCredentials = 6;
    }
}
