// Stands in for Firebase (Xamarin.Firebase.Common): FirebaseApp and FirebaseOptions. Plain
// stand-in: initialising keeps the options in memory and connects to nothing.
using System;
using Android.Content;

namespace Firebase
{
    public sealed class FirebaseOptions
    {
        private FirebaseOptions (string applicationId, string apiKey)
        {
            ApplicationId = applicationId;
            ApiKey = apiKey;
        }

        public string ApplicationId { get; }

        public string ApiKey { get; }

        public sealed class Builder
        {
            private string _applicationId;
            private string _apiKey;

            public Builder SetApplicationId (string applicationId)
            {
                _applicationId = applicationId;
                return this;
            }

            public Builder SetApiKey (string apiKey)
            {
                _apiKey = apiKey;
                return this;
            }

            public FirebaseOptions Build ()
            {
                if (string.IsNullOrEmpty (_applicationId))
                    throw new Java.Lang.IllegalArgumentException ("ApplicationId must be set.");
                return new FirebaseOptions (_applicationId, _apiKey);
            }
        }
    }

    public sealed class FirebaseApp : Java.Lang.Object
    {
        private static readonly object s_lock = new object ();
        private static FirebaseApp s_default;

        private FirebaseApp (Context context, FirebaseOptions options)
        {
            ApplicationContext = context;
            Options = options;
        }

        public Context ApplicationContext { get; }

        public FirebaseOptions Options { get; }

        /// <summary>The default app; null until InitializeApp has run.</summary>
        public static FirebaseApp Instance
        {
            get {
                // Gives null before initialisation, unlike Firebase, which throws
                // IllegalStateException.
                lock (s_lock)
                    return s_default;
            }
        }

        /// <summary>Sets up the default app once; later calls hand back the same app.</summary>
        public static FirebaseApp InitializeApp (Context context, FirebaseOptions options)
        {
            if (options == null)
                throw new ArgumentNullException (nameof (options));
            lock (s_lock) {
                // A second call keeps the first options and returns the same app, whereas Firebase
                // throws IllegalStateException when the default app already exists.
                if (s_default == null)
                    s_default = new FirebaseApp (context, options);
                return s_default;
            }
        }
    }
}
