/*
 * Wraps a Java view class so managed code can create it and call its four parameterless methods,
 * two returning nothing and two returning a boolean, through JNI. Each call from C# is looked up
 * in the shared static _members table by name and JNI signature and forwarded to the Java object.
 * For each method a static handler getter builds a delegate to an n_ method once, and Java calls
 * reach the managed virtual method through it, so a managed subclass override can answer them. The
 * public constructor must create and attach the Java object before any method can be called.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Lormevik.Util
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.lormevik.util']/class[@name='RDBGView']"
	[global::Android.Runtime.Register ("com/lormevik/util/RDBGView", DoNotGenerateAcw=true)]
	public class RDBGView : global::Android.Views.View {

		/// <summary>
		/// Returns the JNI handle of the Java class that _members resolved from its name; new hides
		/// the class_ref inherited from View.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Together with ThresholdType, tells the base object machinery which Java class and
		/// managed type this wrapper stands for.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps a Java instance that already exists; transfer says whether this object takes over
		/// the given reference or leaves it with the caller.
		/// </summary>
		protected RDBGView (global::System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Shared by every member below: binds the Java class name to this managed type and looks
		/// up constructor and method IDs by name and signature.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/lormevik/util/RDBGView", typeof (RDBGView));

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.lormevik.util']/class[@name='RDBGView']/constructor[@name='RDBGView' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='android.util.AttributeSet']]"
		[Register (".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;)V", "")]
		public unsafe RDBGView (global::Android.Content.Context p0, global::Android.Util.IAttributeSet p1)
			: base (
				global::System.IntPtr.Zero,
				global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
		{
			// A handle is already set when the Java side built the object and is attaching this
			// managed peer, so no second Java object may be made.
			if (Handle != global::System.IntPtr.Zero)
				return;

			try {
				// Two slots match the (Context, AttributeSet) signature; a null argument reaches
				// Java as a null reference.
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue ((p0 == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue ((p1 == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
				// Starts creating the Java object for the runtime type from GetType(); SetHandle
				// then takes over the returned local reference and FinishCreateInstance completes
				// construction with the same arguments, so these three calls must keep this order.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;)V", GetType (), __args);
				SetHandle (__r.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;)V", this, __args);
			} finally {
				// Keeps both arguments reachable until the JNI calls using their raw handles are
				// done, even when construction throws.
				global::System.GC.KeepAlive (p0);
				global::System.GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Cached by GetRDHideHandler: made on the first request and returned unchanged afterwards.
		/// </summary>
		static Delegate cb_RDHide;
		#pragma warning disable 0169
		static Delegate GetRDHideHandler ()
		{
			if (cb_RDHide == null)
				cb_RDHide = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_RDHide);
			return cb_RDHide;
		}

		/// <summary>
		/// Runs when Java calls RDHide on an object with a managed peer: finds the existing peer
		/// for native__this without taking over the reference, then makes the virtual call so a
		/// subclass override answers.
		/// </summary>
		static void n_RDHide (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Lormevik.Util.RDBGView __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Util.RDBGView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.RDHide ();
		}
		#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='RDBGView']/method[@name='RDHide' and count(parameter)=0]"
		[Register ("RDHide", "()V", "GetRDHideHandler")]
		public virtual unsafe void RDHide ()
		{
			// Name plus JNI signature forms the key under which _members finds the Java method.
			const string __id = "RDHide.()V";

			try {
				// Passes a null argument list because the Java method takes no parameters.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
			} finally {
			}
		}

		static Delegate cb_RDIsHidding;
		#pragma warning disable 0169
		static Delegate GetRDIsHiddingHandler ()
		{
			if (cb_RDIsHidding == null)
				cb_RDIsHidding = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_RDIsHidding);
			return cb_RDIsHidding;
		}

		/// <summary>
		/// Same path as n_RDHide; the managed bool goes back to Java as the boolean (Z) result.
		/// </summary>
		static bool n_RDIsHidding (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Lormevik.Util.RDBGView __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Util.RDBGView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.RDIsHidding ();
		}
		#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='RDBGView']/method[@name='RDIsHidding' and count(parameter)=0]"
		[Register ("RDIsHidding", "()Z", "GetRDIsHiddingHandler")]
		public virtual unsafe bool RDIsHidding ()
		{
			const string __id = "RDIsHidding.()Z";

			try {
				// Returns the Java method's boolean as it comes back.
				var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
				return __rm;
			} finally {
			}
		}

		static Delegate cb_RDIsShowing;
		#pragma warning disable 0169
		static Delegate GetRDIsShowingHandler ()
		{
			if (cb_RDIsShowing == null)
				cb_RDIsShowing = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_RDIsShowing);
			return cb_RDIsShowing;
		}

		/// <summary>
		/// Reached from Java like n_RDIsHidding, forwarding to the overridable RDIsShowing.
		/// </summary>
		static bool n_RDIsShowing (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Lormevik.Util.RDBGView __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Util.RDBGView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.RDIsShowing ();
		}
		#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='RDBGView']/method[@name='RDIsShowing' and count(parameter)=0]"
		[Register ("RDIsShowing", "()Z", "GetRDIsShowingHandler")]
		public virtual unsafe bool RDIsShowing ()
		{
			const string __id = "RDIsShowing.()Z";

			try {
				var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
				return __rm;
			} finally {
			}
		}

		static Delegate cb_RDShow;
		#pragma warning disable 0169
		static Delegate GetRDShowHandler ()
		{
			if (cb_RDShow == null)
				cb_RDShow = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_RDShow);
			return cb_RDShow;
		}

		/// <summary>
		/// Reached from Java like n_RDHide, forwarding to the overridable RDShow.
		/// </summary>
		static void n_RDShow (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Lormevik.Util.RDBGView __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Util.RDBGView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.RDShow ();
		}
		#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='RDBGView']/method[@name='RDShow' and count(parameter)=0]"
		[Register ("RDShow", "()V", "GetRDShowHandler")]
		public virtual unsafe void RDShow ()
		{
			const string __id = "RDShow.()V";

			try {
				// Void call with no arguments, keyed by the RDShow signature.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
			} finally {
			}
		}

	}
}
