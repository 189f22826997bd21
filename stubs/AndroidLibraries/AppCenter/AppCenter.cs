// Stands in for Microsoft.AppCenter (Visual Studio App Center SDK): starting the SDK with its
// services. Plain stand-in: nothing is sent anywhere; Start only records which services were asked
// for.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        private static readonly List<Type> s_services = new List<Type>();

        /// <summary>True once Start has been called.</summary>
        public static bool Configured { get; private set; }

        /// <summary>Records the services; no crash report or analytics event leaves the device.</summary>
        public static void Start(string appSecret, params Type[] services)
        {
            lock (s_services)
            {
                Configured = true;
                if (services != null)
                {
                    s_services.AddRange(services);
                }
            }
        }
    }
}
