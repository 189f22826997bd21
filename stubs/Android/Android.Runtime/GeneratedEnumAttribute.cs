// Stands in for Mono.Android's Android.Runtime.GeneratedEnumAttribute and PreserveAttribute (markers of bound members).
using System;

namespace Android.Runtime
{
    [AttributeUsage (AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    [AttributeUsage (AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
        public bool Conditional;
    }
}
