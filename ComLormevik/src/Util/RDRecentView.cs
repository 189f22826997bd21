/*
 * Wraps the Java widget com.lormevik.util.RDRecentView, a ListView subclass, so C# can construct
 * it and call its IsEmpty, Clear, Close, OpenRecent, Remove and Update methods over JNI; each
 * public member finds its Java method by a "Name.(signature)" key in the shared static _members
 * table. Calls also run the other way: for each method, a static n_ callback turns incoming JNI
 * handles into managed peers and calls the virtual member, which lets Java calls reach an override
 * in a managed subclass. The callback is built lazily by the Get...Handler named in its Register
 * attribute. For the listener interface, IOnRecentListenerInvoker forwards C# calls to a Java
 * listener, and IOnRecentListenerImplementor turns Java callbacks into .NET event-handler calls.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;

namespace Com.Lormevik.Util
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.lormevik.util']/class[@name='RDRecentView']"
	[global::Android.Runtime.Register ("com/lormevik/util/RDRecentView", DoNotGenerateAcw=true)]
	public class RDRecentView : global::Android.Widget.ListView {
		// Metadata.xml XPath interface reference: path="/api/package[@name='com.lormevik.util']/class[@name='RDRecentView']/interface[@name='OnRecentListener']"
		[global::Android.Runtime.Register ("com/lormevik/util/RDRecentView$OnRecentListener", "", "Com.Lormevik.Util.RDRecentView/IOnRecentListenerInvoker")]
		public interface IOnRecentListener : IJavaObject, IJavaPeerable {

			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='RDRecentView']/interface[@name='OnRecentListener']/method[@name='OnItemClick' and count(parameter)=2 and parameter[1][@type='com.lormevik.util.RDRecentItem'] and parameter[2][@type='int']]"
			[global::Android.Runtime.Register ("OnItemClick", "(Lcom/lormevik/util/RDRecentItem;I)V", "GetOnItemClick_Lcom_lormevik_util_RDRecentItem_IHandler:Com.Lormevik.Util.RDRecentView/IOnRecentListenerInvoker, SelmeRia-Xamarin")]
			void OnItemClick (global::Com.Lormevik.Util.RDRecentItem p0, int p1);

			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='RDRecentView']/interface[@name='OnRecentListener']/method[@name='OnItemMore' and count(parameter)=2 and parameter[1][@type='com.lormevik.util.RDRecentItem'] and parameter[2][@type='int']]"
			[global::Android.Runtime.Register ("OnItemMore", "(Lcom/lormevik/util/RDRecentItem;I)V", "GetOnItemMore_Lcom_lormevik_util_RDRecentItem_IHandler:Com.Lormevik.Util.RDRecentView/IOnRecentListenerInvoker, SelmeRia-Xamarin")]
			void OnItemMore (global::Com.Lormevik.Util.RDRecentItem p0, int p1);

		}

		/// <summary>
		/// Adapter that lets a Java object implementing OnRecentListener be used as
		/// IOnRecentListener from C#, forwarding each call to the Java method on that object.
		/// </summary>
		[global::Android.Runtime.Register ("com/lormevik/util/RDRecentView$OnRecentListener", DoNotGenerateAcw=true)]
		internal class IOnRecentListenerInvoker : global::Java.Lang.Object, IOnRecentListener {

			/// <summary>
			/// Peer table for the interface type itself; java_class_ref reads its class handle,
			/// which Validate uses for the instance check.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/lormevik/util/RDRecentView$OnRecentListener", typeof (IOnRecentListenerInvoker));

			static IntPtr java_class_ref {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// Returns the per-instance class_ref, which is the wrapped object's own runtime class,
			/// not the interface's class.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Global reference to the wrapped object's class. It is created in the constructor,
			/// released in Dispose, and is zero afterwards.
			/// </summary>
			IntPtr class_ref;

			/// <summary>
			/// Returns the managed peer for a Java handle; transfer states whether ownership of
			/// that handle passes to the peer.
			/// </summary>
			public static global::Com.Lormevik.Util.RDRecentView.IOnRecentListener GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<global::Com.Lormevik.Util.RDRecentView.IOnRecentListener> (handle, transfer);
			}

			/// <summary>
			/// Runs before the base constructor takes the handle, so an object that does not
			/// implement OnRecentListener is rejected with InvalidCastException naming its real
			/// Java class.
			/// </summary>
			static IntPtr Validate (IntPtr handle)
			{
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle), "com.lormevik.util.RDRecentView.OnRecentListener"));
				return handle;
			}

			/// <summary>
			/// The zero check skips DeleteGlobalRef when nothing is held. Zeroing the field
			/// afterwards means a second Dispose frees nothing twice.
			/// </summary>
			protected override void Dispose (bool disposing)
			{
				if (this.class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			/// <summary>
			/// Validate runs inside the base-call argument, before this body. The body gets a local
			/// class reference and promotes it to a global one that outlives the current JNI frame,
			/// then deletes the local one so it does not stay held.
			/// </summary>
			public IOnRecentListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
				this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				JNIEnv.DeleteLocalRef (local_ref);
			}

			/// <summary>
			/// Delegate for Java-to-C# OnItemClick calls, built on first request and reused
			/// afterwards.
			/// </summary>
			static Delegate cb_OnItemClick_Lcom_lormevik_util_RDRecentItem_I;
#pragma warning disable 0169
			/// <summary>
			/// Named in the interface's Register attribute for OnItemClick, this supplies the
			/// native callback. The delegate type matches the JNI shape: environment, receiver,
			/// object reference and int, returning void.
			/// </summary>
			static Delegate GetOnItemClick_Lcom_lormevik_util_RDRecentItem_IHandler ()
			{
				if (cb_OnItemClick_Lcom_lormevik_util_RDRecentItem_I == null)
					cb_OnItemClick_Lcom_lormevik_util_RDRecentItem_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLI_V) n_OnItemClick_Lcom_lormevik_util_RDRecentItem_I);
				return cb_OnItemClick_Lcom_lormevik_util_RDRecentItem_I;
			}

			/// <summary>
			/// Maps the receiver and item handles to managed peers without taking ownership
			/// (DoNotTransfer), then forwards the int unchanged.
			/// </summary>
			static void n_OnItemClick_Lcom_lormevik_util_RDRecentItem_I (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1)
			{
				global::Com.Lormevik.Util.RDRecentView.IOnRecentListener __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Util.RDRecentView.IOnRecentListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::Com.Lormevik.Util.RDRecentItem p0 = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Util.RDRecentItem> (native_p0, JniHandleOwnership.DoNotTransfer);
				__this.OnItemClick (p0, p1);
			}
#pragma warning restore 0169

			/// <summary>
			/// Method ID cached per invoker; zero means it has not been looked up yet.
			/// </summary>
			IntPtr id_OnItemClick_Lcom_lormevik_util_RDRecentItem_I;
			/// <summary>
			/// On first use, looks up the method ID on class_ref. It then packs the item handle
			/// (zero for null, which Java receives as null) and the int into a two-slot stack array
			/// and calls the Java method on Handle.
			/// </summary>
			public unsafe void OnItemClick (global::Com.Lormevik.Util.RDRecentItem p0, int p1)
			{
				if (id_OnItemClick_Lcom_lormevik_util_RDRecentItem_I == IntPtr.Zero)
					id_OnItemClick_Lcom_lormevik_util_RDRecentItem_I = JNIEnv.GetMethodID (class_ref, "OnItemClick", "(Lcom/lormevik/util/RDRecentItem;I)V");
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JValue (p1);
				JNIEnv.CallVoidMethod  (Handle, id_OnItemClick_Lcom_lormevik_util_RDRecentItem_I, __args);
			}

			/// <summary>
			/// Delegate cache for OnItemMore, filled in the same lazy way as the OnItemClick one.
			/// </summary>
			static Delegate cb_OnItemMore_Lcom_lormevik_util_RDRecentItem_I;
#pragma warning disable 0169
			static Delegate GetOnItemMore_Lcom_lormevik_util_RDRecentItem_IHandler ()
			{
				if (cb_OnItemMore_Lcom_lormevik_util_RDRecentItem_I == null)
					cb_OnItemMore_Lcom_lormevik_util_RDRecentItem_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLI_V) n_OnItemMore_Lcom_lormevik_util_RDRecentItem_I);
				return cb_OnItemMore_Lcom_lormevik_util_RDRecentItem_I;
			}

			/// <summary>
			/// Mirrors the OnItemClick callback, forwarding to OnItemMore.
			/// </summary>
			static void n_OnItemMore_Lcom_lormevik_util_RDRecentItem_I (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1)
			{
				global::Com.Lormevik.Util.RDRecentView.IOnRecentListener __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Util.RDRecentView.IOnRecentListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::Com.Lormevik.Util.RDRecentItem p0 = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Util.RDRecentItem> (native_p0, JniHandleOwnership.DoNotTransfer);
				__this.OnItemMore (p0, p1);
			}
#pragma warning restore 0169

			IntPtr id_OnItemMore_Lcom_lormevik_util_RDRecentItem_I;
			/// <summary>
			/// Same lookup-once, pack-two-arguments, call-on-Handle sequence as OnItemClick, with
			/// the OnItemMore signature.
			/// </summary>
			public unsafe void OnItemMore (global::Com.Lormevik.Util.RDRecentItem p0, int p1)
			{
				if (id_OnItemMore_Lcom_lormevik_util_RDRecentItem_I == IntPtr.Zero)
					id_OnItemMore_Lcom_lormevik_util_RDRecentItem_I = JNIEnv.GetMethodID (class_ref, "OnItemMore", "(Lcom/lormevik/util/RDRecentItem;I)V");
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JValue (p1);
				JNIEnv.CallVoidMethod  (Handle, id_OnItemMore_Lcom_lormevik_util_RDRecentItem_I, __args);
			}

		}

		/// <summary>
		/// Holds the Java class reference and the method lookups for every Java call made by the
		/// outer class.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/lormevik/util/RDRecentView", typeof (RDRecentView));

		/// <summary>
		/// Carries the two OnItemClick arguments, unchanged, to event subscribers.
		/// </summary>
		public class ItemClickEventArgs : global::System.EventArgs
		{
			public ItemClickEventArgs (global::Com.Lormevik.Util.RDRecentItem p0, int p1)
			{
				this.p0 = p0;
				this.p1 = p1;
			}
			global::Com.Lormevik.Util.RDRecentItem p0;
			public global::Com.Lormevik.Util.RDRecentItem P0 {
				get { return p0; }
			}
			int p1;
			public int P1 {
				get { return p1; }
			}
		}

		/// <summary>
		/// Carries the two OnItemMore arguments, unchanged, to event subscribers.
		/// </summary>
		public class ItemMoreEventArgs : global::System.EventArgs
		{
			public ItemMoreEventArgs (global::Com.Lormevik.Util.RDRecentItem p0, int p1)
			{
				this.p0 = p0;
				this.p1 = p1;
			}
			global::Com.Lormevik.Util.RDRecentItem p0;
			public global::Com.Lormevik.Util.RDRecentItem P0 {
				get { return p0; }
			}
			int p1;
			public int P1 {
				get { return p1; }
			}
		}

		/// <summary>
		/// Java-visible listener registered under a mono/ class name. Java calls its
		/// OnRecentListener methods, and it passes them on to whichever handler delegates are set,
		/// using the stored sender.
		/// </summary>
		[global::Android.Runtime.Register ("mono/com/lormevik/util/RDRecentView_OnRecentListenerImplementor")]
		internal sealed class IOnRecentListenerImplementor : global::Java.Lang.Object, IOnRecentListener {
			object sender;

			/// <summary>
			/// Starts a Java instance through the no-argument constructor and takes over its local
			/// reference. FinishCreateInstance then completes construction with this object as the
			/// peer.
			/// </summary>
			public IOnRecentListenerImplementor (object sender) : base (
					global::Android.Runtime.JNIEnv.StartCreateInstance ("mono/com/lormevik/util/RDRecentView_OnRecentListenerImplementor", "()V"),
					JniHandleOwnership.TransferLocalRef) {
				global::Android.Runtime.JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle, "()V");
				this.sender = sender;
			}

			public EventHandler<ItemClickEventArgs> OnItemClickHandler;

			public void OnItemClick (global::Com.Lormevik.Util.RDRecentItem p0, int p1)
			{
				// Copying the delegate into a local first means that removing the handler between
				// the null check and the call cannot lead to invoking null.
				EventHandler<ItemClickEventArgs> __h = OnItemClickHandler;
				if (__h != null)
					__h (sender, new ItemClickEventArgs (p0, p1));
			}

			public EventHandler<ItemMoreEventArgs> OnItemMoreHandler;

			public void OnItemMore (global::Com.Lormevik.Util.RDRecentItem p0, int p1)
			{
				// Same copy-then-check pattern as OnItemClick.
				EventHandler<ItemMoreEventArgs> __h = OnItemMoreHandler;
				if (__h != null)
					__h (sender, new ItemMoreEventArgs (p0, p1));
			}

			/// <summary>
			/// True only when both handler fields are null. With one handler still set, for example
			/// OnItemMoreHandler, it returns false.
			/// </summary>
			internal static bool __IsEmpty (IOnRecentListenerImplementor value)
			{
				return value.OnItemClickHandler == null && value.OnItemMoreHandler == null;
			}
		}


		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Handle of the Java RDRecentView class, taken from _members.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java object instead of creating one; transfer decides who owns
		/// javaReference.
		/// </summary>
		protected RDRecentView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// The base call passes a zero handle, so no Java object exists yet when the body starts.
		/// </summary>
		[Register (".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;)V", "")]
		public unsafe RDRecentView (global::Android.Content.Context p0, global::Android.Util.IAttributeSet p1) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero Handle means a Java instance is already attached, so a second one must
			// not be created.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// Null arguments become zero handles, which Java sees as null.
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (p1 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
				// Passes the runtime type of this, so a managed subclass is not built as the base
				// Java class. SetHandle adopts the new local reference before FinishCreateInstance
				// runs the Java constructor.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;)V", ((object) this).GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;)V", this, __args);
			} finally {
				// __args holds only raw handles. KeepAlive keeps p0 and p1 reachable until the
				// Java call returns, so they cannot be collected and their handles freed mid-call.
				GC.KeepAlive (p0);
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Delegate cache for the Java-to-C# IsEmpty callback.
		/// </summary>
		static Delegate cb_IsEmpty;
#pragma warning disable 0169
		static Delegate GetIsEmptyHandler ()
		{
			if (cb_IsEmpty == null)
				cb_IsEmpty = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsEmpty);
			return cb_IsEmpty;
		}

		/// <summary>
		/// Resolves the receiver's managed peer and returns its IsEmpty value to Java as the
		/// boolean result.
		/// </summary>
		static bool n_IsEmpty (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Lormevik.Util.RDRecentView __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Util.RDRecentView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.IsEmpty;
		}
#pragma warning restore 0169

		/// <summary>
		/// Virtual so a managed subclass can override it. The base getter calls the Java method
		/// with no arguments, hence the null argument pointer.
		/// </summary>
		public virtual unsafe bool IsEmpty {
			[Register ("IsEmpty", "()Z", "GetIsEmptyHandler")]
			get {
				const string __id = "IsEmpty.()Z";
				try {
					bool __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
					return __rm;
				} finally {
				}
			}
		}

		/// <summary>
		/// Delegate cache for the Clear callback.
		/// </summary>
		static Delegate cb_Clear;
#pragma warning disable 0169
		static Delegate GetClearHandler ()
		{
			if (cb_Clear == null)
				cb_Clear = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_Clear);
			return cb_Clear;
		}

		/// <summary>
		/// Forwards a Java Clear call to the managed virtual Clear.
		/// </summary>
		static void n_Clear (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Lormevik.Util.RDRecentView __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Util.RDRecentView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.Clear ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Calls the Java Clear() with no arguments.
		/// </summary>
		[Register ("Clear", "()V", "GetClearHandler")]
		public virtual unsafe void Clear ()
		{
			const string __id = "Clear.()V";
			try {
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
			} finally {
			}
		}

		/// <summary>
		/// Delegate cache for the Close callback.
		/// </summary>
		static Delegate cb_Close;
#pragma warning disable 0169
		static Delegate GetCloseHandler ()
		{
			if (cb_Close == null)
				cb_Close = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_Close);
			return cb_Close;
		}

		static void n_Close (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Lormevik.Util.RDRecentView __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Util.RDRecentView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.Close ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Calls the Java Close() with no arguments.
		/// </summary>
		[Register ("Close", "()V", "GetCloseHandler")]
		public virtual unsafe void Close ()
		{
			const string __id = "Close.()V";
			try {
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
			} finally {
			}
		}

		/// <summary>
		/// Delegate cache for the two-argument OpenRecent callback.
		/// </summary>
		static Delegate cb_OpenRecent_Lcom_lormevik_util_RDLockerSet_Lcom_lormevik_util_RDRecentView_OnRecentListener_;
#pragma warning disable 0169
		static Delegate GetOpenRecent_Lcom_lormevik_util_RDLockerSet_Lcom_lormevik_util_RDRecentView_OnRecentListener_Handler ()
		{
			if (cb_OpenRecent_Lcom_lormevik_util_RDLockerSet_Lcom_lormevik_util_RDRecentView_OnRecentListener_ == null)
				cb_OpenRecent_Lcom_lormevik_util_RDLockerSet_Lcom_lormevik_util_RDRecentView_OnRecentListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_OpenRecent_Lcom_lormevik_util_RDLockerSet_Lcom_lormevik_util_RDRecentView_OnRecentListener_);
			return cb_OpenRecent_Lcom_lormevik_util_RDLockerSet_Lcom_lormevik_util_RDRecentView_OnRecentListener_;
		}

		/// <summary>
		/// Turns both incoming handles into managed peers without taking ownership. The listener
		/// comes back as an IOnRecentListener peer.
		/// </summary>
		static void n_OpenRecent_Lcom_lormevik_util_RDLockerSet_Lcom_lormevik_util_RDRecentView_OnRecentListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			global::Com.Lormevik.Util.RDRecentView __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Util.RDRecentView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Lormevik.Util.RDLockerSet p0 = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Util.RDLockerSet> (native_p0, JniHandleOwnership.DoNotTransfer);
			global::Com.Lormevik.Util.RDRecentView.IOnRecentListener p1 = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Util.RDRecentView.IOnRecentListener> (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.OpenRecent (p0, p1);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='RDRecentView']/method[@name='OpenRecent' and count(parameter)=2 and parameter[1][@type='com.lormevik.util.RDLockerSet'] and parameter[2][@type='com.lormevik.util.RDRecentView.OnRecentListener']]"
		[Register ("OpenRecent", "(Lcom/lormevik/util/RDLockerSet;Lcom/lormevik/util/RDRecentView$OnRecentListener;)V", "GetOpenRecent_Lcom_lormevik_util_RDLockerSet_Lcom_lormevik_util_RDRecentView_OnRecentListener_Handler")]
		public virtual unsafe void OpenRecent (global::Com.Lormevik.Util.RDLockerSet p0, global::Com.Lormevik.Util.RDRecentView.IOnRecentListener p1)
		{
			// The listener is cast to Java.Lang.Object to get its handle. An implementation that
			// does not derive from Java.Lang.Object therefore throws InvalidCastException.
			const string __id = "OpenRecent.(Lcom/lormevik/util/RDLockerSet;Lcom/lormevik/util/RDRecentView$OnRecentListener;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (p1 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Keeps both arguments alive until the Java call has finished using their handles.
				GC.KeepAlive (p0);
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Delegate cache for the Remove callback.
		/// </summary>
		static Delegate cb_Remove_Lcom_lormevik_util_RDRecentItem_;
#pragma warning disable 0169
		static Delegate GetRemove_Lcom_lormevik_util_RDRecentItem_Handler ()
		{
			if (cb_Remove_Lcom_lormevik_util_RDRecentItem_ == null)
				cb_Remove_Lcom_lormevik_util_RDRecentItem_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_Remove_Lcom_lormevik_util_RDRecentItem_);
			return cb_Remove_Lcom_lormevik_util_RDRecentItem_;
		}

		static void n_Remove_Lcom_lormevik_util_RDRecentItem_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Lormevik.Util.RDRecentView __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Util.RDRecentView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Lormevik.Util.RDRecentItem p0 = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Util.RDRecentItem> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.Remove (p0);
		}
#pragma warning restore 0169

		[Register ("Remove", "(Lcom/lormevik/util/RDRecentItem;)V", "GetRemove_Lcom_lormevik_util_RDRecentItem_Handler")]
		public virtual unsafe void Remove (global::Com.Lormevik.Util.RDRecentItem p0)
		{
			// Passes the item's handle, or zero for null, as the single argument.
			const string __id = "Remove.(Lcom/lormevik/util/RDRecentItem;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Delegate cache for the Update callback.
		/// </summary>
		static Delegate cb_Update;
#pragma warning disable 0169
		static Delegate GetUpdateHandler ()
		{
			if (cb_Update == null)
				cb_Update = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_Update);
			return cb_Update;
		}

		static void n_Update (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Lormevik.Util.RDRecentView __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Util.RDRecentView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.Update ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Calls the Java Update() with no arguments.
		/// </summary>
		[Register ("Update", "()V", "GetUpdateHandler")]
		public virtual unsafe void Update ()
		{
			const string __id = "Update.()V";
			try {
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
			} finally {
			}
		}

	}
}
