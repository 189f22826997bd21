/*
 * Wraps a Java ImageView subclass for C#, adding no members of its own beyond the peer plumbing
 * and the (Context, AttributeSet) constructor. That constructor creates the Java object in the
 * same order as RDFilesView: allocate it, attach the handle to this peer, then run the Java
 * constructor. All of this is skipped when the peer is already attached to an existing Java
 * object.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Android.Runtime;
using Java.Interop;

namespace Com.Lormevik.Util
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.lormevik.util']/class[@name='RDImgView']"
	[Register ("com/lormevik/util/RDImgView", DoNotGenerateAcw=true)]
	public class RDImgView : global::Android.Widget.ImageView {
		/// <summary>
		/// Same peer plumbing as RDFilesView: class_ref, the threshold members and _members all
		/// resolve com/lormevik/util/RDImgView.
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

		/// <summary>
		/// Wraps an existing Java RDImgView; transfer states who owns the reference.
		/// </summary>
		protected RDImgView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		[Register (".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;)V", "")]
		public unsafe RDImgView (global::Android.Content.Context p0, global::Android.Util.IAttributeSet p1) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Non-zero only when this peer is being attached to an already created Java instance.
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
		/// Class reference and member cache for com/lormevik/util/RDImgView, used by the
		/// constructor and the overrides above.
		/// </summary>
		private static readonly Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/lormevik/util/RDImgView", typeof (RDImgView));
	}
}
