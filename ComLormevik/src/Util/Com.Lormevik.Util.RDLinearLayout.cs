/*
 * Binds a Java LinearLayout subclass to C#, adding two parameterless calls, RDCollapse and
 * RDExpand, on top of the constructors. Each call goes to the Java method of the same name through
 * _members. Each also has a static n_ entry point with a delegate that is built once and cached,
 * so a C# subclass that overrides it receives Java calls too. Construction follows the same
 * allocate, attach handle, run constructor order as RDFilesView.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Android.Runtime;
using Java.Interop;

namespace Com.Lormevik.Util
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.lormevik.util']/class[@name='RDLinearLayout']"
	[Register ("com/lormevik/util/RDLinearLayout", DoNotGenerateAcw=true)]
	public class RDLinearLayout : global::Android.Widget.LinearLayout {
		/// <summary>
		/// Resolves com/lormevik/util/RDLinearLayout through _members, the same way as in
		/// RDFilesView.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			[EditorBrowsable (EditorBrowsableState.Advanced)]
			get { return _members; }
		}

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			[EditorBrowsable (EditorBrowsableState.Advanced)]
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			[EditorBrowsable (EditorBrowsableState.Advanced)]
			get { return _members.ManagedPeerType; }
		}

		protected RDLinearLayout (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		[Register (".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;)V", "")]
		public unsafe RDLinearLayout (global::Android.Content.Context p0, global::Android.Util.IAttributeSet p1) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Non-zero when the Java instance already exists and this peer is only being attached,
			// so no second object is created.
			if (Handle != IntPtr.Zero)
				return;

			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue ((p1 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
				var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;)V", ((object) this).GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;)V", this, __args);
			} finally {
				GC.KeepAlive (p0);
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Built once by GetRDCollapseHandler, the method named in RDCollapse's Register attribute.
		/// </summary>
		static Delegate cb_RDCollapse;
#pragma warning disable 0169
		static Delegate GetRDCollapseHandler ()
		{
			if (cb_RDCollapse == null)
				cb_RDCollapse = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_RDCollapse);
			return cb_RDCollapse;
		}

		/// <summary>
		/// Lets Java calls to RDCollapse reach the managed peer, so a C# override runs.
		/// </summary>
		static void n_RDCollapse (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Lormevik.Util.RDLinearLayout __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Util.RDLinearLayout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.RDCollapse ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Invokes the Java RDCollapse()V on this view; it takes no arguments, so nothing needs to
		/// be kept alive.
		/// </summary>
		[Register ("RDCollapse", "()V", "GetRDCollapseHandler")]
		public virtual unsafe void RDCollapse ()
		{
			const string __id = "RDCollapse.()V";
			try {
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
			} finally {
			}
		}

		/// <summary>
		/// Built once by GetRDExpandHandler, the method named in RDExpand's Register attribute.
		/// </summary>
		static Delegate cb_RDExpand;
#pragma warning disable 0169
		static Delegate GetRDExpandHandler ()
		{
			if (cb_RDExpand == null)
				cb_RDExpand = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_RDExpand);
			return cb_RDExpand;
		}

		/// <summary>
		/// Like n_RDCollapse, but forwards a Java RDExpand call to the managed peer.
		/// </summary>
		static void n_RDExpand (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Lormevik.Util.RDLinearLayout __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Util.RDLinearLayout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.RDExpand ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Invokes the Java RDExpand()V on this view.
		/// </summary>
		[Register ("RDExpand", "()V", "GetRDExpandHandler")]
		public virtual unsafe void RDExpand ()
		{
			const string __id = "RDExpand.()V";
			try {
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
			} finally {
			}
		}

		/// <summary>
		/// Class reference and method ID cache for com/lormevik/util/RDLinearLayout, through which
		/// the constructor and both calls reach Java.
		/// </summary>
		private static readonly Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/lormevik/util/RDLinearLayout", typeof (RDLinearLayout));
	}
}
