// Stands in for Google Play services' Android.Gms.Auth.Api.SignIn (Xamarin.GooglePlayServices.Auth):
// the Google account sign-in. Plain stand-in: Google sign-in is not available, so no account is
// ever signed in.
using Android.Content;

namespace Android.Gms.Auth.Api.SignIn
{
    public sealed class GoogleSignInAccount : Java.Lang.Object
    {
        private GoogleSignInAccount ()
        {
        }

        public string Email { get; private set; }
    }

    public static class GoogleSignIn
    {
        /// <summary>Always null: no Google account can be signed in here.</summary>
        public static GoogleSignInAccount GetLastSignedInAccount (Context context)
        {
            return null;
        }
    }
}
