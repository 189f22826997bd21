namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers
{
    public partial class LoginProfileManager
    {
        /// <summary>
        /// The kinds of sign-in a profile's LoginType holds, as an enum: credentials (0), a web
        /// sign-in (1) or a cloud session (2).
        /// </summary>
        public enum LoginType
        {
            Credentials = 0,
            Default = Credentials,
            WebLogin = 1,
            CloudSession = 2
        }
    }
}
