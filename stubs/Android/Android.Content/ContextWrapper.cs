// Stands in for Mono.Android's Android.Content.ContextWrapper (a context that hands on to a base context).
using System;
using Android.Runtime;

namespace Android.Content
{
    [Register ("android/content/ContextWrapper", DoNotGenerateAcw = true)]
    public class ContextWrapper : Context
    {
        /// <summary>
        /// A wrapper does not pass calls on to this base context here: every member still answers
        /// from the host as Context does, while Android's ContextWrapper sends each call to the
        /// base context.
        /// </summary>
        Context baseContext;

        public ContextWrapper (Context @base)
        {
            baseContext = @base;
        }

        protected ContextWrapper (IntPtr javaReference, JniHandleOwnership transfer)
            : base (javaReference, transfer)
        {
        }

        public Context BaseContext => baseContext;

        protected virtual void AttachBaseContext (Context @base)
        {
            if (baseContext != null)
                throw new Java.Lang.IllegalStateException ("Base context already set");
            baseContext = @base;
        }

        internal void AttachBaseContextFromHost (Context @base)
        {
            if (baseContext == null)
                AttachBaseContext (@base);
        }
    }
}
