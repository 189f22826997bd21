// Stands in for Java.Interop's JavaTypeParametersAttribute and ExportAttribute (markers on bound and exported members).
using System;

namespace Java.Interop
{
    [AttributeUsage (AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method, AllowMultiple = false)]
    public sealed class JavaTypeParametersAttribute : Attribute
    {
        public JavaTypeParametersAttribute (string[] typeParameters)
        {
            TypeParameters = typeParameters;
        }

        public string[] TypeParameters { get; }
    }

    /// <summary>Marks a method that Java code may call by name (a web-view script bridge, a view's onClick).</summary>
    [AttributeUsage (AttributeTargets.Method | AttributeTargets.Constructor, AllowMultiple = false)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute ()
        {
        }

        public ExportAttribute (string name)
        {
            Name = name;
        }

        public string Name { get; }
        public Type[] Throws { get; set; }
        public string SuperArgumentsString { get; set; }
    }
}
