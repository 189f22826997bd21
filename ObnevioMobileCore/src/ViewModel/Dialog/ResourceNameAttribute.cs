using System;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    /// <summary>
    /// Names the string resource that labels an enum member, for example a text box type or a
    /// toast kind.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class ResourceNameAttribute : Attribute
    {
        public ResourceNameAttribute(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Key of the string resource.
        /// </summary>
        public string Name { get; }
    }
}
