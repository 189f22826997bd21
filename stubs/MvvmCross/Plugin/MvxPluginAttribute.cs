// Stands in for MvvmCross 6.4: MvvmCross.Plugin.MvxPluginAttribute (namespace MvvmCross.Plugin).
using System;

namespace MvvmCross.Plugin
{
    /// <summary>
    /// Marks a plugin class that the setup finds and loads.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class MvxPluginAttribute : Attribute
    {
    }
}
