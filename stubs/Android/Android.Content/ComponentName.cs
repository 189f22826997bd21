// Stands in for Mono.Android's Android.Content.ComponentName (names an activity, service or receiver class).
using System;
using Android.Runtime;

namespace Android.Content
{
    [Register ("android/content/ComponentName", DoNotGenerateAcw = true)]
    public sealed class ComponentName : Java.Lang.Object
    {
        public ComponentName (string pkg, string cls)
        {
            PackageName = pkg;
            ClassName = cls;
        }

        public ComponentName (Context pkg, string cls)
            : this (pkg?.PackageName, cls)
        {
        }

        public ComponentName (Context pkg, Type cls)
            : this (pkg?.PackageName, cls?.FullName)
        {
            ComponentType = cls;
        }

        public string PackageName { get; }
        public string ClassName { get; }
        /// <summary>
        /// This gives the full class name, while Android shortens a class name that starts with the
        /// package name to a leading dot and the rest.
        /// </summary>
        public string ShortClassName => ClassName;
        internal Type ComponentType { get; }

        public string FlattenToString () => PackageName + "/" + ClassName;
        public override string ToString () => "ComponentInfo{" + FlattenToString () + "}";
    }
}
