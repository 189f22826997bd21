// Stands in for Mono.Android's Java.Lang.Class (the class of a Java object), here backed by the managed type.
using System;
using Android.Runtime;

namespace Java.Lang
{
    [Register ("java/lang/Class", DoNotGenerateAcw = true)]
    public sealed class Class : Object
    {
        readonly Type type;

        public Class (Type type)
        {
            this.type = type;
        }

        public string Name => type?.FullName;
        public string SimpleName => type?.Name;
        public string CanonicalName => type?.FullName;

        public static Class FromType (Type type) => new Class (type);
        public static Class ForName (string className) => new Class (Type.GetType (className));

        public override string ToString () => "class " + Name;
    }
}
