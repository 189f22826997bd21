/*
 * Wraps a Java dialog builder, a subclass of AlertDialog.Builder, so managed code can create it
 * and read or write three of its protected Java fields. Every member goes through the shared
 * _members instance, which resolves the Java class by its JNI name and finds the constructor and
 * fields by signature strings. The constructor first creates the Java object and then binds its
 * handle to this wrapper. Each field property crosses JNI on every access; nothing is cached on
 * the managed side.
 */
using System;
using Java.Interop;
using Android.App;
using Android.Runtime;
using Android.Views;

namespace Com.Lormevik.Annotui
{
    [global::Android.Runtime.Register ("com/lormevik/annotui/UIAnnotDlg", DoNotGenerateAcw=true)]
    public class UIAnnotDlg : global::Android.App.AlertDialog.Builder {
        /// <summary>
        /// This name must match the Java class exactly, because the constructor and every field
        /// lookup below are resolved through it.
        /// </summary>
        static readonly JniPeerMembers _members = new XAPeerMembers ("com/lormevik/annotui/UIAnnotDlg", typeof (UIAnnotDlg));

        internal static IntPtr class_ref {
            get { return _members.JniPeerType.PeerReference.Handle; }
        }

        [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
        public override global::Java.Interop.JniPeerMembers JniPeerMembers {
            get { return _members; }
        }

        [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
        protected override IntPtr ThresholdClass {
            get { return _members.JniPeerType.PeerReference.Handle; }
        }

        [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
        protected override global::System.Type ThresholdType {
            get { return _members.ManagedPeerType; }
        }

        /// <summary>
        /// The runtime uses this to wrap an existing Java object; transfer decides whether this
        /// wrapper takes over the given reference.
        /// </summary>
        protected UIAnnotDlg (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

        [global::Android.Runtime.Register (".ctor", "(Landroid/widget/RelativeLayout;)V", "")]
        public unsafe UIAnnotDlg (global::Android.Widget.RelativeLayout? p0)
            : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // If a Java instance is already bound to this wrapper, no second one is created.
            if (Handle != IntPtr.Zero)
                return;

            try {
                // There is one argument slot, because the constructor signature takes a single
                // RelativeLayout.
                JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                // A null layout is passed to Java as a null reference.
                __args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
                var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/widget/RelativeLayout;)V", GetType (), __args);
                // SetHandle has to run between the two calls so the wrapper is already bound when
                // FinishCreateInstance runs the Java constructor with the same arguments.
                // TransferLocalRef gives the returned local reference to this wrapper.
                SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
                _members.InstanceMethods.FinishCreateInstance ("(Landroid/widget/RelativeLayout;)V", this, __args);
            } finally {
                // Keeps p0 reachable until the native calls finish, since only its raw handle was
                // passed.
                GC.KeepAlive (p0);
            }
        }

        [Register ("m_annot")]
        protected global::Com.Lormevik.Pdf.Page.Annotation? MAnnot {
            // Each read fetches the field again and wraps it; a null Java field gives null.
            get { return global::Java.Lang.Object.GetObject<global::Com.Lormevik.Pdf.Page.Annotation> (_members.InstanceFields.GetObjectValue ("m_annot.Lcom/lormevik/pdf/Page$Annotation;", this).Handle, JniHandleOwnership.TransferLocalRef); }
            set {
                // The local reference lives only for the set call. It is deleted in finally, even
                // if the set throws, so references don't pile up when this is called often.
                IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
                try {
                    _members.InstanceFields.SetValue ("m_annot.Lcom/lormevik/pdf/Page$Annotation;", this, new JniObjectReference (native_value));
                } finally {
                    JNIEnv.DeleteLocalRef (native_value);
                }
            }
        }

        [Register ("m_callback")]
        protected global::Com.Lormevik.Annotui.UIAnnotMenu.IMemnuCallback? MCallback {
            // Read the same way as MAnnot, typed by the callback interface in the field signature.
            get { return global::Java.Lang.Object.GetObject<global::Com.Lormevik.Annotui.UIAnnotMenu.IMemnuCallback> (_members.InstanceFields.GetObjectValue ("m_callback.Lcom/lormevik/annotui/UIAnnotMenu$IMemnuCallback;", this).Handle, JniHandleOwnership.TransferLocalRef); }
            set {
                IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
                try {
                    _members.InstanceFields.SetValue ("m_callback.Lcom/lormevik/annotui/UIAnnotMenu$IMemnuCallback;", this, new JniObjectReference (native_value));
                } finally {
                    JNIEnv.DeleteLocalRef (native_value);
                }
            }
        }

        [Register ("m_layout")]
        protected global::Android.Widget.RelativeLayout? MLayout {
            get { return global::Java.Lang.Object.GetObject<global::Android.Widget.RelativeLayout> (_members.InstanceFields.GetObjectValue ("m_layout.Landroid/widget/RelativeLayout;", this).Handle, JniHandleOwnership.TransferLocalRef); }
            set {
                // A null value becomes a zero handle, which clears the Java field.
                IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
                try {
                    _members.InstanceFields.SetValue ("m_layout.Landroid/widget/RelativeLayout;", this, new JniObjectReference (native_value));
                } finally {
                    JNIEnv.DeleteLocalRef (native_value);
                }
            }
        }
    }
}
