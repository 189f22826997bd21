// Stands in for Mono.Android's manifest attributes in Android.App: ActivityAttribute,
// ApplicationAttribute, ServiceAttribute, IntentFilterAttribute, MetaDataAttribute,
// UsesPermissionAttribute (they describe components for the manifest and carry no behaviour).
using System;
using Android.Content.PM;

namespace Android.App
{
    /// <summary>
    /// AndroidHost.ResolveActivities reads only MainLauncher here, to pick the activity for a MAIN
    /// intent with the LAUNCHER category; AndroidHost reads no other property of this attribute.
    /// </summary>
    [AttributeUsage (AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string RoundIcon { get; set; }
        public string Name { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool Exported { get; set; }
        public bool NoHistory { get; set; }
        public bool AlwaysRetainTaskState { get; set; }
        public bool ClearTaskOnLaunch { get; set; }
        public bool ExcludeFromRecents { get; set; }
        public bool HardwareAccelerated { get; set; }
        public bool ResizeableActivity { get; set; }
        public string TaskAffinity { get; set; }
        public string ParentActivity { get; set; }
        public Type ParentActivityType { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public Android.Views.SoftInput WindowSoftInputMode { get; set; }
    }

    [AttributeUsage (AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = false, Inherited = false)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Name { get; set; }
        public string Theme { get; set; }
        public bool AllowBackup { get; set; }
        public bool Debuggable { get; set; }
        public bool LargeHeap { get; set; }
        public bool HardwareAccelerated { get; set; }
        public bool UsesCleartextTraffic { get; set; }
        public string NetworkSecurityConfig { get; set; }
    }

    [AttributeUsage (AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Name { get; set; }
        public string Permission { get; set; }
        public string Process { get; set; }
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
        public bool IsolatedProcess { get; set; }
    }

    /// <summary>
    /// AndroidHost matches a filter only by Actions, DataScheme, DataHost and DataMimeType. It does
    /// not check Categories, the DataPath properties, DataSchemes or DataMimeTypes, so a filter
    /// that names its schemes only through DataSchemes accepts an intent with any data.
    /// </summary>
    [AttributeUsage (AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute (string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string DataHost { get; set; }
        public string DataPath { get; set; }
        public string DataPathPrefix { get; set; }
        public string DataPathPattern { get; set; }
        public string DataMimeType { get; set; }
        public string[] DataSchemes { get; set; }
        public string[] DataMimeTypes { get; set; }
        public string Label { get; set; }
        public string Icon { get; set; }
        public int Priority { get; set; }
        public bool AutoVerify { get; set; }
    }

    [AttributeUsage (AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true, Inherited = false)]
    public sealed class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute (string name)
        {
            Name = name;
        }

        public string Name { get; }
        public string Resource { get; set; }
        public string Value { get; set; }
    }

    [AttributeUsage (AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class UsesPermissionAttribute : Attribute
    {
        public UsesPermissionAttribute () { }
        public UsesPermissionAttribute (string name) { Name = name; }
        public string Name { get; set; }
        public int MaxSdkVersion { get; set; }
    }
}

namespace Android.Content
{
    /// <summary>
    /// AndroidHost.ResolveReceivers checks only that this attribute is present, not Enabled,
    /// Exported or Permission.
    /// </summary>
    [AttributeUsage (AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Name { get; set; }
        public string Permission { get; set; }
        public string Process { get; set; }
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
        public bool DirectBootAware { get; set; }
    }
}
