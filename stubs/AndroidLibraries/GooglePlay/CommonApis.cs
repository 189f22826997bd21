// Stands in for Google Play services' Android.Gms.Common.Apis (Xamarin.GooglePlayServices.Base): the
// API client, its builder and callbacks, APIs and status values. Plain stand-in: the client can never
// connect, since Google Play services are not available here; Connect reports ServiceMissing to the
// connection-failed listeners.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Gms.Common;
using Android.OS;
using Android.Runtime;

namespace Android.Gms.Common.Apis
{
    /// <summary>A Play services API a client can ask for.</summary>
    public sealed class Api : Java.Lang.Object
    {
        public Api (string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>The status of a Play services call (Status in Java).</summary>
    public sealed class Statuses : Java.Lang.Object
    {
        public Statuses (int statusCode, string statusMessage = null)
        {
            StatusCode = statusCode;
            StatusMessage = statusMessage;
        }

        public int StatusCode { get; }

        public string StatusMessage { get; }

        public bool IsSuccess => StatusCode <= 0;
    }

    /// <summary>A connection to Google Play services.</summary>
    public abstract class GoogleApiClient : Java.Lang.Object
    {
        public interface IConnectionCallbacks : IJavaObject
        {
            void OnConnected (Bundle connectionHint);

            void OnConnectionSuspended (int cause);
        }

        public interface IOnConnectionFailedListener : IJavaObject
        {
            void OnConnectionFailed (ConnectionResult result);
        }

        public abstract bool IsConnected { get; }

        public abstract bool IsConnecting { get; }

        public abstract void Connect ();

        public abstract void Disconnect ();

        public sealed class Builder : Java.Lang.Object
        {
            private readonly Context _context;
            private readonly List<Api> _apis = new List<Api> ();
            private readonly List<IConnectionCallbacks> _callbacks = new List<IConnectionCallbacks> ();
            private readonly List<IOnConnectionFailedListener> _failedListeners = new List<IOnConnectionFailedListener> ();

            public Builder (Context context)
            {
                _context = context ?? throw new ArgumentNullException (nameof (context));
            }

            public Builder AddApi (Api api)
            {
                _apis.Add (api ?? throw new ArgumentNullException (nameof (api)));
                return this;
            }

            public Builder AddConnectionCallbacks (IConnectionCallbacks callbacks)
            {
                _callbacks.Add (callbacks ?? throw new ArgumentNullException (nameof (callbacks)));
                return this;
            }

            public Builder AddOnConnectionFailedListener (IOnConnectionFailedListener listener)
            {
                _failedListeners.Add (listener ?? throw new ArgumentNullException (nameof (listener)));
                return this;
            }

            public GoogleApiClient Build ()
            {
                // The added APIs and connection callbacks are dropped here, so OnConnected is
                // never called; only the failed listeners are kept, copied at Build, so ones added
                // to the builder later are never told of a failure.
                return new UnavailableClient (_failedListeners.ToArray ());
            }
        }

        /// <summary>A client that never connects: each Connect reports ServiceMissing.</summary>
        private sealed class UnavailableClient : GoogleApiClient
        {
            private readonly IOnConnectionFailedListener[] _failedListeners;

            public UnavailableClient (IOnConnectionFailedListener[] failedListeners)
            {
                _failedListeners = failedListeners;
            }

            public override bool IsConnected => false;

            public override bool IsConnecting => false;

            public override void Connect ()
            {
                // Unlike Play services, whose Connect returns at once and reports later, this stub
                // calls each listener synchronously inside Connect, and it does so again on every
                // call.
                foreach (IOnConnectionFailedListener listener in _failedListeners)
                    listener.OnConnectionFailed (new ConnectionResult (ConnectionResult.ServiceMissing));
            }

            public override void Disconnect ()
            {
            }
        }
    }
}
