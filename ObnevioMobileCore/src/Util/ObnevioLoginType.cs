namespace Obnevio.Mobile.Core.Util
{
    /// <summary>
    /// Sign-in kinds a login profile's LoginType is compared against outside the values of
    /// Model.BusinessLayer.LoginType (0 to 6): a public access sign-in offers no repository
    /// change.
    /// </summary>
    public enum ObnevioLoginType
    {
        PublicAccess = 7,
    }
}
