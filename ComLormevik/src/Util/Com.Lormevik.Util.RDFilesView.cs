/*
 * Exposes a Java ListView subclass to C#. Each managed member packs its arguments as JNI values
 * and calls the Java method of the same name through _members. Static n_ methods, whose delegates
 * are built once and cached, let Java calls on those members reach a C# override. The
 * OnFilesListener interface crosses the boundary in both directions: IOnFilesListenerInvoker wraps
 * a Java implementation so that C# calls reach it, and IOnFilesListenerImplementor is a Java
 * object whose callbacks raise C# delegate fields, packing the item and int into
 * ItemClickEventArgs or ItemMoreEventArgs. Managed arguments are kept alive until each JNI call
 * returns, and the string reference made by SetListener is freed in a finally block.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Android.Runtime;
using Java.Interop;

namespace Com.Lormevik.Util
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.lormevik.util']/class[@name='RDFilesView']"
	[Register ("com/lormevik/util/RDFilesView", DoNotGenerateAcw=true)]
	public class RDFilesView : global::Android.Widget.ListView {
		/// <summary>
		/// JNI handle of the Java class com/lormevik/util/RDFilesView, resolved once through
		/// _members; it hides the ListView class_ref so lookups here use this class.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Points the base Java.Lang.Object machinery at this class's member cache, so lookups use
		/// com/lormevik/util/RDFilesView rather than ListView.
		/// </summary>
		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			[EditorBrowsable (EditorBrowsableState.Advanced)]
			get { return _members; }
		}

		/// <summary>
		/// Together with ThresholdType, tells the runtime which Java class and managed type this
		/// wrapper binds, so that a managed subclass can be told apart from this class itself.
		/// </summary>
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

		/// <summary>
		/// Used when an existing Java object is wrapped; transfer states whether this peer takes
		/// ownership of the reference it is given.
		/// </summary>
		protected RDFilesView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// The base gets a zero handle, so no Java object exists yet; the body creates one through
		/// the Java (Context, AttributeSet) constructor, and a null context or attribute set is
		/// passed to Java as null.
		/// </summary>
		[Register (".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;)V", "")]
		public unsafe RDFilesView (global::Android.Content.Context p0, global::Android.Util.IAttributeSet p1) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero Handle means the Java instance already exists and this peer is only being
			// attached to it, so a second object must not be created.
			if (Handle != IntPtr.Zero)
				return;

			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue ((p1 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
				// Passing the runtime type lets a managed subclass get its own Java class
				// allocated instead of RDFilesView itself.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;)V", ((object) this).GetType (), __args);
				// The handle is set before the Java constructor runs, so callbacks made by that
				// constructor into overridden members can already find this managed object;
				// TransferLocalRef hands the local reference to the peer, which releases it.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				// Runs the Java constructor on the object allocated above.
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;)V", this, __args);
			} finally {
				// Keeps the argument wrappers alive until the JNI calls have returned, because
				// __args holds only their raw handles.
				GC.KeepAlive (p0);
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Delegate for Java calls to IsEmpty, built on first use by GetIsEmptyHandler, the method
		/// named in the Register attribute.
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
		/// Java entry point: maps the native this reference to its managed peer without taking
		/// ownership, since the reference belongs to the caller, then returns the managed IsEmpty,
		/// so a C# override answers the Java call.
		/// </summary>
		static bool n_IsEmpty (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Lormevik.Util.RDFilesView __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Util.RDFilesView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.IsEmpty;
		}
#pragma warning restore 0169

		/// <summary>
		/// The value comes from calling the Java method IsEmpty with signature ()Z on this object;
		/// __id joins name and signature, which is the key _members uses to find the method ID.
		/// </summary>
		public virtual unsafe bool IsEmpty {
			[Register ("IsEmpty", "()Z", "GetIsEmptyHandler")]
			get {
				const string __id = "IsEmpty.()Z";
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
					return __rm;
				} finally {
				}
			}
		}

		static Delegate cb_Remove_Lcom_lormevik_util_RDFilesItem_;
#pragma warning disable 0169
		static Delegate GetRemove_Lcom_lormevik_util_RDFilesItem_Handler ()
		{
			if (cb_Remove_Lcom_lormevik_util_RDFilesItem_ == null)
				cb_Remove_Lcom_lormevik_util_RDFilesItem_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_Remove_Lcom_lormevik_util_RDFilesItem_);
			return cb_Remove_Lcom_lormevik_util_RDFilesItem_;
		}

		/// <summary>
		/// Wraps both Java references without taking ownership and forwards them to the managed
		/// Remove.
		/// </summary>
		static void n_Remove_Lcom_lormevik_util_RDFilesItem_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Lormevik.Util.RDFilesView __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Util.RDFilesView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Lormevik.Util.RDFilesItem p0 = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Util.RDFilesItem> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.Remove (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Passes the item's handle to the Java Remove; a null item becomes a Java null.
		/// </summary>
		[Register ("Remove", "(Lcom/lormevik/util/RDFilesItem;)V", "GetRemove_Lcom_lormevik_util_RDFilesItem_Handler")]
		public virtual unsafe void Remove (global::Com.Lormevik.Util.RDFilesItem p0)
		{
			const string __id = "Remove.(Lcom/lormevik/util/RDFilesItem;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				GC.KeepAlive (p0);
			}
		}

		static Delegate cb_SetListener_Lcom_lormevik_util_RDLockerSet_Ljava_lang_String_Lcom_lormevik_util_RDFilesView_OnFilesListener_;
#pragma warning disable 0169
		static Delegate GetSetListener_Lcom_lormevik_util_RDLockerSet_Ljava_lang_String_Lcom_lormevik_util_RDFilesView_OnFilesListener_Handler ()
		{
			if (cb_SetListener_Lcom_lormevik_util_RDLockerSet_Ljava_lang_String_Lcom_lormevik_util_RDFilesView_OnFilesListener_ == null)
				cb_SetListener_Lcom_lormevik_util_RDLockerSet_Ljava_lang_String_Lcom_lormevik_util_RDFilesView_OnFilesListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLL_V) n_SetListener_Lcom_lormevik_util_RDLockerSet_Ljava_lang_String_Lcom_lormevik_util_RDFilesView_OnFilesListener_);
			return cb_SetListener_Lcom_lormevik_util_RDLockerSet_Ljava_lang_String_Lcom_lormevik_util_RDFilesView_OnFilesListener_;
		}

		/// <summary>
		/// Turns the Java string into a C# string and the two object references into their managed
		/// peers, then calls the managed SetListener, so a C# override sees the arguments Java
		/// sent.
		/// </summary>
		static void n_SetListener_Lcom_lormevik_util_RDLockerSet_Ljava_lang_String_Lcom_lormevik_util_RDFilesView_OnFilesListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, IntPtr native_p2)
		{
			global::Com.Lormevik.Util.RDFilesView __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Util.RDFilesView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Lormevik.Util.RDLockerSet p0 = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Util.RDLockerSet> (native_p0, JniHandleOwnership.DoNotTransfer);
			string p1 = JNIEnv.GetString (native_p1, JniHandleOwnership.DoNotTransfer);
			global::Com.Lormevik.Util.RDFilesView.IOnFilesListener p2 = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Util.RDFilesView.IOnFilesListener> (native_p2, JniHandleOwnership.DoNotTransfer);
			__this.SetListener (p0, p1, p2);
		}
#pragma warning restore 0169

		/// <summary>
		/// Hands the locker set, the string and the listener to the Java SetListener. The listener
		/// is cast to Java.Lang.Object, so it has to be a Java-backed object; any other
		/// IOnFilesListener makes the cast throw InvalidCastException.
		/// </summary>
		[Register ("SetListener", "(Lcom/lormevik/util/RDLockerSet;Ljava/lang/String;Lcom/lormevik/util/RDFilesView$OnFilesListener;)V", "GetSetListener_Lcom_lormevik_util_RDLockerSet_Ljava_lang_String_Lcom_lormevik_util_RDFilesView_OnFilesListener_Handler")]
		public virtual unsafe void SetListener (global::Com.Lormevik.Util.RDLockerSet p0, string p1, global::Com.Lormevik.Util.RDFilesView.IOnFilesListener p2)
		{
			// The Java string is created before the try, so the finally only deletes a reference
			// that was actually made.
			IntPtr native_p1 = JNIEnv.NewString (p1);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (native_p1);
				__args [2] = new JniArgumentValue ((p2 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p2).Handle);
				const string __id = "SetListener.(Lcom/lormevik/util/RDLockerSet;Ljava/lang/String;Lcom/lormevik/util/RDFilesView$OnFilesListener;)V";
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Local references are limited per native frame, so the string's reference is
				// freed as soon as the call returns.
				JNIEnv.DeleteLocalRef (native_p1);
				GC.KeepAlive (p0);
				GC.KeepAlive (p2);
			}
		}

		static Delegate cb_Update;
#pragma warning disable 0169
		static Delegate GetUpdateHandler ()
		{
			if (cb_Update == null)
				cb_Update = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_Update);
			return cb_Update;
		}

		/// <summary>
		/// Forwards a Java Update call to the managed Update, which a C# subclass can override.
		/// </summary>
		static void n_Update (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Lormevik.Util.RDFilesView __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Util.RDFilesView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.Update ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Calls the Java Update method with no arguments.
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

		/// <summary>
		/// Holds the class reference and the method ID cache for com/lormevik/util/RDFilesView,
		/// which every member above uses to reach Java; typeof(RDFilesView) lets the runtime tell
		/// this type apart from managed subclasses.
		/// </summary>
		private static readonly Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/lormevik/util/RDFilesView", typeof (RDFilesView));

		/// <summary>
		/// Managed view of a Java object that implements OnFilesListener but has no C# peer; the
		/// interface's Register attribute names this class as its invoker. Calls go to Java through
		/// method IDs looked up on the object's own class.
		/// </summary>
		[Register ("com/lormevik/util/RDFilesView$OnFilesListener", DoNotGenerateAcw=true)]
		internal class IOnFilesListenerInvoker : global::Java.Lang.Object, IOnFilesListener {
			/// <summary>
			/// Global reference to the runtime class of the wrapped object, taken in the
			/// constructor and freed in Dispose; it is held per instance because different Java
			/// implementations have different classes.
			/// </summary>
			IntPtr class_ref;

			/// <summary>
			/// The OnFilesListener interface class, which Validate uses for its instance check.
			/// </summary>
			static IntPtr java_class_ref {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			[DebuggerBrowsable (DebuggerBrowsableState.Never)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				[EditorBrowsable (EditorBrowsableState.Advanced)]
				get { return _members; }
			}

			/// <summary>
			/// Returns the concrete class of the wrapped object, not the interface.
			/// </summary>
			[DebuggerBrowsable (DebuggerBrowsableState.Never)]
			protected override IntPtr ThresholdClass {
				[EditorBrowsable (EditorBrowsableState.Advanced)]
				get { return class_ref; }
			}

			[DebuggerBrowsable (DebuggerBrowsableState.Never)]
			protected override global::System.Type ThresholdType {
				[EditorBrowsable (EditorBrowsableState.Advanced)]
				get { return _members.ManagedPeerType; }
			}

			public static new IOnFilesListener GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<IOnFilesListener> (handle, transfer);
			}

			/// <summary>
			/// Runs before the base constructor stores the handle, so a Java object that does not
			/// implement OnFilesListener is refused with an InvalidCastException naming its class
			/// instead of being wrapped.
			/// </summary>
			static IntPtr Validate (IntPtr handle)
			{
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle), "com.lormevik.util.RDFilesView.OnFilesListener"));
				return handle;
			}

			/// <summary>
			/// Frees the global class reference and zeroes it, so a second Dispose does not free it
			/// again, then lets the base release the object handle.
			/// </summary>
			protected override void Dispose (bool disposing)
			{
				if (this.class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			/// <summary>
			/// The object's class is fetched as a local reference, promoted to a global one that
			/// outlives this call, and the local one is freed at once.
			/// </summary>
			public IOnFilesListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
				this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				JNIEnv.DeleteLocalRef (local_ref);
			}

			static Delegate cb_OnItemAdded;
#pragma warning disable 0169
			static Delegate GetOnItemAddedHandler ()
			{
				if (cb_OnItemAdded == null)
					cb_OnItemAdded = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_OnItemAdded);
				return cb_OnItemAdded;
			}

			/// <summary>
			/// Lets a Java call to OnItemAdded reach the managed implementation, which is found
			/// through GetObject without taking ownership.
			/// </summary>
			static void n_OnItemAdded (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Lormevik.Util.RDFilesView.IOnFilesListener __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Util.RDFilesView.IOnFilesListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.OnItemAdded ();
			}
#pragma warning restore 0169

			/// <summary>
			/// Method ID cache per instance, filled on the first call because it depends on
			/// class_ref.
			/// </summary>
			IntPtr id_OnItemAdded;
			/// <summary>
			/// Looks up OnItemAdded()V on the wrapped object's class once, then calls it on Handle.
			/// </summary>
			public void OnItemAdded ()
			{
				if (id_OnItemAdded == IntPtr.Zero)
					id_OnItemAdded = JNIEnv.GetMethodID (class_ref, "OnItemAdded", "()V");
				JNIEnv.CallVoidMethod  (Handle, id_OnItemAdded);
			}

			static Delegate cb_OnItemClick_Lcom_lormevik_util_RDFilesItem_I;
#pragma warning disable 0169
			static Delegate GetOnItemClick_Lcom_lormevik_util_RDFilesItem_IHandler ()
			{
				if (cb_OnItemClick_Lcom_lormevik_util_RDFilesItem_I == null)
					cb_OnItemClick_Lcom_lormevik_util_RDFilesItem_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLI_V) n_OnItemClick_Lcom_lormevik_util_RDFilesItem_I);
				return cb_OnItemClick_Lcom_lormevik_util_RDFilesItem_I;
			}

			/// <summary>
			/// Like n_OnItemAdded, but also wraps the item reference and passes the int through
			/// unchanged.
			/// </summary>
			static void n_OnItemClick_Lcom_lormevik_util_RDFilesItem_I (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1)
			{
				global::Com.Lormevik.Util.RDFilesView.IOnFilesListener __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Util.RDFilesView.IOnFilesListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::Com.Lormevik.Util.RDFilesItem p0 = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Util.RDFilesItem> (native_p0, JniHandleOwnership.DoNotTransfer);
				__this.OnItemClick (p0, p1);
			}
#pragma warning restore 0169

			IntPtr id_OnItemClick_Lcom_lormevik_util_RDFilesItem_I;
			/// <summary>
			/// Same lookup-and-call steps as OnItemAdded, with two JValue slots filled in signature
			/// order: the item first, then the int.
			/// </summary>
			public unsafe void OnItemClick (global::Com.Lormevik.Util.RDFilesItem p0, int p1)
			{
				if (id_OnItemClick_Lcom_lormevik_util_RDFilesItem_I == IntPtr.Zero)
					id_OnItemClick_Lcom_lormevik_util_RDFilesItem_I = JNIEnv.GetMethodID (class_ref, "OnItemClick", "(Lcom/lormevik/util/RDFilesItem;I)V");
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (p0);
				__args [1] = new JValue (p1);
				JNIEnv.CallVoidMethod  (Handle, id_OnItemClick_Lcom_lormevik_util_RDFilesItem_I, __args);
			}

			static Delegate cb_OnItemMore_Lcom_lormevik_util_RDFilesItem_I;
#pragma warning disable 0169
			static Delegate GetOnItemMore_Lcom_lormevik_util_RDFilesItem_IHandler ()
			{
				if (cb_OnItemMore_Lcom_lormevik_util_RDFilesItem_I == null)
					cb_OnItemMore_Lcom_lormevik_util_RDFilesItem_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLI_V) n_OnItemMore_Lcom_lormevik_util_RDFilesItem_I);
				return cb_OnItemMore_Lcom_lormevik_util_RDFilesItem_I;
			}

			/// <summary>
			/// Same as n_OnItemClick, but forwards to OnItemMore.
			/// </summary>
			static void n_OnItemMore_Lcom_lormevik_util_RDFilesItem_I (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1)
			{
				global::Com.Lormevik.Util.RDFilesView.IOnFilesListener __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Util.RDFilesView.IOnFilesListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::Com.Lormevik.Util.RDFilesItem p0 = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Util.RDFilesItem> (native_p0, JniHandleOwnership.DoNotTransfer);
				__this.OnItemMore (p0, p1);
			}
#pragma warning restore 0169

			IntPtr id_OnItemMore_Lcom_lormevik_util_RDFilesItem_I;
			/// <summary>
			/// Mirrors OnItemClick, but targets the Java OnItemMore method with the same
			/// (RDFilesItem, int) signature.
			/// </summary>
			public unsafe void OnItemMore (global::Com.Lormevik.Util.RDFilesItem p0, int p1)
			{
				if (id_OnItemMore_Lcom_lormevik_util_RDFilesItem_I == IntPtr.Zero)
					id_OnItemMore_Lcom_lormevik_util_RDFilesItem_I = JNIEnv.GetMethodID (class_ref, "OnItemMore", "(Lcom/lormevik/util/RDFilesItem;I)V");
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (p0);
				__args [1] = new JValue (p1);
				JNIEnv.CallVoidMethod  (Handle, id_OnItemMore_Lcom_lormevik_util_RDFilesItem_I, __args);
			}

			/// <summary>
			/// Member cache for the OnFilesListener interface class; java_class_ref and
			/// JniPeerMembers read from it.
			/// </summary>
			private static readonly Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/lormevik/util/RDFilesView$OnFilesListener", typeof (IOnFilesListenerInvoker));
		}

		// Metadata.xml XPath interface reference: path="/api/package[@name='com.lormevik.util']/class[@name='RDFilesView']/interface[@name='RDFilesView.OnFilesListener']"
		[Register ("com/lormevik/util/RDFilesView$OnFilesListener", "", "Com.Lormevik.Util.RDFilesView/IOnFilesListenerInvoker")]
		public interface IOnFilesListener : IJavaObject {

			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='RDFilesView']/interface[@name='RDFilesView.OnFilesListener']/method[@name='OnItemAdded' and count(parameter)=0]"
			[Register ("OnItemAdded", "()V", "GetOnItemAddedHandler:Com.Lormevik.Util.RDFilesView/IOnFilesListenerInvoker, SelmeRia-Xamarin")]
			void OnItemAdded ();

			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='RDFilesView']/interface[@name='RDFilesView.OnFilesListener']/method[@name='OnItemClick' and count(parameter)=2 and parameter[1][@type='com.lormevik.util.RDFilesItem'] and parameter[2][@type='int']]"
			[Register ("OnItemClick", "(Lcom/lormevik/util/RDFilesItem;I)V", "GetOnItemClick_Lcom_lormevik_util_RDFilesItem_IHandler:Com.Lormevik.Util.RDFilesView/IOnFilesListenerInvoker, SelmeRia-Xamarin")]
			void OnItemClick (global::Com.Lormevik.Util.RDFilesItem p0, int p1);

			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='RDFilesView']/interface[@name='RDFilesView.OnFilesListener']/method[@name='OnItemMore' and count(parameter)=2 and parameter[1][@type='com.lormevik.util.RDFilesItem'] and parameter[2][@type='int']]"
			[Register ("OnItemMore", "(Lcom/lormevik/util/RDFilesItem;I)V", "GetOnItemMore_Lcom_lormevik_util_RDFilesItem_IHandler:Com.Lormevik.Util.RDFilesView/IOnFilesListenerInvoker, SelmeRia-Xamarin")]
			void OnItemMore (global::Com.Lormevik.Util.RDFilesItem p0, int p1);
		}

		/// <summary>
		/// Java object of class mono/com/lormevik/util/RDFilesView_OnFilesListenerImplementor whose
		/// three callbacks invoke C# delegates, so C# code can listen with delegates instead of
		/// implementing the interface. It can be passed wherever an OnFilesListener is expected,
		/// for example as the third argument of SetListener.
		/// </summary>
		[global::Android.Runtime.Register ("mono/com/lormevik/util/RDFilesView_OnFilesListenerImplementor")]
		internal sealed class IOnFilesListenerImplementor : global::Java.Lang.Object, IOnFilesListener {

			/// <summary>
			/// Reported as the sender to every handler; it is set once in the constructor.
			/// </summary>
			object sender;

			/// <summary>
			/// The Java object is allocated before the body runs, and its no-argument constructor
			/// is completed before sender is stored.
			/// </summary>
			public IOnFilesListenerImplementor (object sender) : base (
				global::Android.Runtime.JNIEnv.StartCreateInstance ("mono/com/lormevik/util/RDFilesView_OnFilesListenerImplementor", "()V"),
				JniHandleOwnership.TransferLocalRef)
			{
				global::Android.Runtime.JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle, "()V");
				this.sender = sender;
			}

#pragma warning disable 0649
			/// <summary>
			/// A public delegate field rather than an event, so callers combine or remove delegates
			/// on it directly; null means there is nothing to call.
			/// </summary>
			public EventHandler OnItemAddedHandler;
#pragma warning restore 0649

			public void OnItemAdded ()
			{
				// The delegate is copied to a local first, so a handler removed by another thread
				// between the check and the call cannot cause a NullReferenceException.
				EventHandler handler = this.OnItemAddedHandler;
				if (handler != null)
					handler (this.sender, new System.EventArgs ());
			}

#pragma warning disable 0649
			public EventHandler<ItemClickEventArgs> OnItemClickHandler;
#pragma warning restore 0649

			/// <summary>
			/// Each call builds a new ItemClickEventArgs holding the item and the int as given;
			/// nothing happens when no handler is set.
			/// </summary>
			public void OnItemClick (global::Com.Lormevik.Util.RDFilesItem p0, int p1)
			{
				EventHandler<ItemClickEventArgs> handler = this.OnItemClickHandler;
				if (handler != null)
					handler (this.sender, new ItemClickEventArgs (p0, p1));
			}

#pragma warning disable 0649
			public EventHandler<ItemMoreEventArgs> OnItemMoreHandler;
#pragma warning restore 0649

			/// <summary>
			/// Same as OnItemClick, but raises OnItemMoreHandler with ItemMoreEventArgs.
			/// </summary>
			public void OnItemMore (global::Com.Lormevik.Util.RDFilesItem p0, int p1)
			{
				EventHandler<ItemMoreEventArgs> handler = this.OnItemMoreHandler;
				if (handler != null)
					handler (this.sender, new ItemMoreEventArgs (p0, p1));
			}

			/// <summary>
			/// True only when all three handler fields are null; a listener with any one handler
			/// set counts as non-empty.
			/// </summary>
			internal static bool __IsEmpty (IOnFilesListenerImplementor value)
			{
				return value.OnItemAddedHandler == null && value.OnItemClickHandler == null && value.OnItemMoreHandler == null;
			}
		}

		/// <summary>
		/// Read-only carrier for the OnItemClick arguments: P0 is the item and P1 the int, both
		/// exactly as Java passed them.
		/// </summary>
		public class ItemClickEventArgs : global::System.EventArgs {

			public ItemClickEventArgs (global::Com.Lormevik.Util.RDFilesItem p0, int p1)
			{
				this.p0 = p0;
				this.p1 = p1;
			}

			global::Com.Lormevik.Util.RDFilesItem p0;
			public global::Com.Lormevik.Util.RDFilesItem P0 {
				get { return p0; }
			}

			int p1;
			public int P1 {
				get { return p1; }
			}
		}

		/// <summary>
		/// Read-only carrier for the OnItemMore arguments, laid out like ItemClickEventArgs.
		/// </summary>
		public class ItemMoreEventArgs : global::System.EventArgs {

			public ItemMoreEventArgs (global::Com.Lormevik.Util.RDFilesItem p0, int p1)
			{
				this.p0 = p0;
				this.p1 = p1;
			}

			global::Com.Lormevik.Util.RDFilesItem p0;
			public global::Com.Lormevik.Util.RDFilesItem P0 {
				get { return p0; }
			}

			int p1;
			public int P1 {
				get { return p1; }
			}
		}
	}
}
