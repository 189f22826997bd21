/*
 * Exposes the Java class com/lormevik/viewlib/BuildConfig. BuildType and LibraryPackageName are C#
 * constants, so their values are compiled into callers. Debug is read from the Java static field
 * DEBUG through the _members table on every access. The other members tie this wrapper to its Java
 * class and either create or wrap instances.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Lormevik.Viewlib {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.lormevik.viewlib']/class[@name='BuildConfig']"
	[global::Android.Runtime.Register ("com/lormevik/viewlib/BuildConfig", DoNotGenerateAcw=true)]
	public sealed class BuildConfig : global::Java.Lang.Object {
		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.viewlib']/class[@name='BuildConfig']/field[@name='BUILD_TYPE']"
		[Register ("BUILD_TYPE")]
		public const string BuildType = (string) "debug";

		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.viewlib']/class[@name='BuildConfig']/field[@name='DEBUG']"
		[Register ("DEBUG")]
		public static bool Debug {
			// Not cached: each read is a JNI field lookup keyed "DEBUG.Z", Z being the boolean
			// type code.
			get {
				const string __id = "DEBUG.Z";
			var __v = _members.StaticFields.GetBooleanValue (__id);
				return __v;
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.viewlib']/class[@name='BuildConfig']/field[@name='LIBRARY_PACKAGE_NAME']"
		[Register ("LIBRARY_PACKAGE_NAME")]
		public const string LibraryPackageName = (string) "com.lormevik.viewlib";

		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			// The same JNI class handle that class_ref returns.
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Table keyed by the JNI class name; Debug and the constructor both resolve through it.
		/// </summary>
		static readonly JniPeerMembers _members =  new XAPeerMembers ("com/lormevik/viewlib/BuildConfig", typeof (BuildConfig));

		/// <summary>
		/// Wraps an existing Java BuildConfig reference; it is internal, so only this assembly can
		/// create such wrappers.
		/// </summary>
		internal BuildConfig (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.lormevik.viewlib']/class[@name='BuildConfig']/constructor[@name='BuildConfig' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe BuildConfig ()
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Skips creating a Java object when a handle is already attached.
			if (((global::Java.Lang.Object) this).Handle != global::System.IntPtr.Zero)
				return;

			try {
				// ()V takes no arguments, so null is passed for them; the handle is set before
				// FinishCreateInstance runs the Java constructor.
				var __o = _members.InstanceMethods.StartCreateInstance ("()V", ((object) this).GetType (), null);
				SetHandle (__o.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}

	}
}
