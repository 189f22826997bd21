// Stands in for Mono.Android's Android.Runtime.XAPeerMembers (the member table of a bound Java class).
using System;
using Java.Interop;

namespace Android.Runtime
{
    public class XAPeerMembers : JniPeerMembers
    {
        public XAPeerMembers (string jniPeerTypeName, Type managedPeerType)
            : base (jniPeerTypeName, managedPeerType)
        {
        }

        public XAPeerMembers (string jniPeerTypeName, Type managedPeerType, bool isInterface)
            : base (jniPeerTypeName, managedPeerType, isInterface)
        {
        }
    }
}
