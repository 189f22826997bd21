using System;
using System.Reflection;

namespace Obnevio.Mobile.Core.Util
{
    /// <summary>
    /// Type checks that the framework's IsSubclassOf does not cover.
    /// </summary>
    public static class ReflectionUtil
    {
        /// <summary>
        /// Whether toCheck derives from some construction of the open generic type generic, e.g.
        /// MyDialog : BaseDialogView&lt;MyViewModel, MyResult&gt; against BaseDialogView&lt;,&gt;.
        /// The generic type itself, constructed or not, also counts. A null type gives false.
        /// </summary>
        public static bool IsSubclassOfRawGeneric(Type toCheck, Type generic)
        {
            while (toCheck != null && toCheck != typeof(object))
            {
                var current = toCheck.GetTypeInfo().IsGenericType ? toCheck.GetGenericTypeDefinition() : toCheck;
                if (current == generic)
                {
                    return true;
                }
                toCheck = toCheck.GetTypeInfo().BaseType;
            }
            return false;
        }
    }
}
