namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers
{
    /// <summary>
    /// Kinds of sign-in kept in LoginProfile.LoginType beside the credential (0), web (1) and
    /// SAML (2) sign-ins.
    /// </summary>
    public enum AuthenticationType
    {
        QuickLaunch = 3
    }
}
