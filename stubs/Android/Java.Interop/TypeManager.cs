// Stands in for Mono.Android's Java.Interop.TypeManager (the Java-to-managed type map).
using System;
using System.Collections.Generic;

namespace Java.Interop
{
    public static class TypeManager
    {
        static readonly List<string[]> packages = new List<string[]> ();

        public static void RegisterPackages (string[] packages, Converter<string, Type>[] lookups)
        {
            lock (TypeManager.packages)
                TypeManager.packages.Add (packages);
        }

        /// <summary>Finds "javaType:managedType" in the mappings and gives the managed type name.</summary>
        public static string LookupTypeMapping (string[] mappings, string javaType)
        {
            if (mappings == null)
                return null;
            foreach (var mapping in mappings) {
                int colon = mapping.IndexOf (':');
                if (colon > 0 && string.CompareOrdinal (mapping, 0, javaType, 0, colon) == 0 && javaType.Length == colon)
                    return mapping.Substring (colon + 1);
            }
            return null;
        }
    }
}
