/*
 * Exposes a Java view class to managed code with the same layout as RDBGView: a shared _members
 * table, a constructor that wraps an existing Java instance and one that creates a new one from a
 * Context and attribute set, and two parameterless methods. RDIsExp returns the Java method's
 * boolean and RDSwap returns nothing; both forward by name and JNI signature. Calls arriving from
 * Java go through the n_ methods, whose delegates the handler getters create on first request, and
 * reach the managed virtual methods so overrides can take part.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Lormevik.Util
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.lormevik.util']/class[@name='RDExpView']"
	[global::Android.Runtime.Register ("com/lormevik/util/RDExpView", DoNotGenerateAcw=true)]
	public class RDExpView : global::Android.Views.View {

		/// <summary>
		/// Handle of the Java class resolved by _members; hides the inherited class_ref.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used for an existing Java instance; transfer decides ownership of javaReference.
		/// </summary>
		protected RDExpView (global::System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Binds this managed type to its own Java class name, separate from the table in RDBGView.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/lormevik/util/RDExpView", typeof (RDExpView));

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.lormevik.util']/class[@name='RDExpView']/constructor[@name='RDExpView' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='android.util.AttributeSet']]"
		[Register (".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;)V", "")]
		public unsafe RDExpView (global::Android.Content.Context p0, global::Android.Util.IAttributeSet p1)
			: base (
				global::System.IntPtr.Zero,
				global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
		{
			// Set already when Java is activating this peer, so creating another Java object is
			// skipped.
			if (Handle != global::System.IntPtr.Zero)
				return;

			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue ((p0 == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue ((p1 == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
				// SetHandle must run between start and finish so the new reference belongs to this
				// object before construction completes.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;)V", GetType (), __args);
				SetHandle (__r.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;)V", this, __args);
			} finally {
				// Holds the arguments alive until the raw handles are no longer used.
				global::System.GC.KeepAlive (p0);
				global::System.GC.KeepAlive (p1);
			}
		}

		static Delegate cb_RDIsExp;
		#pragma warning disable 0169
		/// <summary>
		/// Lazily builds the Java-to-managed delegate once and reuses it; referenced only through
		/// the Register attribute.
		/// </summary>
		static Delegate GetRDIsExpHandler ()
		{
			if (cb_RDIsExp == null)
				cb_RDIsExp = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_RDIsExp);
			return cb_RDIsExp;
		}

		/// <summary>
		/// Looks up the managed peer without owning the reference and returns its answer as a Java
		/// boolean.
		/// </summary>
		static bool n_RDIsExp (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Lormevik.Util.RDExpView __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Util.RDExpView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.RDIsExp ();
		}
		#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='RDExpView']/method[@name='RDIsExp' and count(parameter)=0]"
		[Register ("RDIsExp", "()Z", "GetRDIsExpHandler")]
		public virtual unsafe bool RDIsExp ()
		{
			// Key combining name and the ()Z signature.
			const string __id = "RDIsExp.()Z";

			try {
				var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
				return __rm;
			} finally {
			}
		}

		static Delegate cb_RDSwap;
		#pragma warning disable 0169
		static Delegate GetRDSwapHandler ()
		{
			if (cb_RDSwap == null)
				cb_RDSwap = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_RDSwap);
			return cb_RDSwap;
		}

		/// <summary>
		/// Java entry point that reaches the virtual RDSwap on the existing peer.
		/// </summary>
		static void n_RDSwap (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Lormevik.Util.RDExpView __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Util.RDExpView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.RDSwap ();
		}
		#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='RDExpView']/method[@name='RDSwap' and count(parameter)=0]"
		[Register ("RDSwap", "()V", "GetRDSwapHandler")]
		public virtual unsafe void RDSwap ()
		{
			const string __id = "RDSwap.()V";

			try {
				// No parameters, so the argument list is null.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
			} finally {
			}
		}

	}
}
