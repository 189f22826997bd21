/*
 * Exposes a Java page and its annotations to C# as thin wrappers. Every method or property packs
 * its arguments into JNI values, calls the Java method of the same name nonvirtually and converts
 * the result back. Nothing is cached on the managed side, so each read crosses into Java again and
 * sees the latest state. Arrays and strings sent to Java become local references that are freed in
 * finally blocks, and arrays are copied back so that changes Java makes reach the caller.
 * Annotations are reached through GetAnnotFromPoint and then read or changed through their own
 * members.
 */
#pragma warning disable 1591

using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Lormevik.Pdf {

	/// <summary>
	/// One page of a Document, handed out by Document.GetPage. Coordinates are PDF units with the
	/// origin at the lower left of the page.
	/// </summary>
	[global::Android.Runtime.Register ("com/lormevik/pdf/Page", DoNotGenerateAcw=true)]
	public class Page : global::Java.Lang.Object {
		/// <summary>
		/// Resolves the Java class and caches each method ID under its key string, a name plus a
		/// JNI signature; a key that does not match the Java method exactly fails when it is
		/// called, not when it is built.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/lormevik/pdf/Page", typeof (Page));

		internal static new IntPtr class_ref {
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
		/// Wraps a page that already exists in Java; transfer decides whether this wrapper owns and
		/// frees the reference.
		/// </summary>
		protected Page (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Page']/method[@name='GetAnnotFromPoint' and count(parameter)=2 and parameter[1][@type='float'] and parameter[2][@type='float']]"
		[Register ("GetAnnotFromPoint", "(FF)Lcom/lormevik/pdf/Page$Annotation;", "")]
		public unsafe global::Com.Lormevik.Pdf.Page.Annotation GetAnnotFromPoint (float p0, float p1)
		{
			try {
				// The point is in PDF coordinates. A point outside every annotation gives null.
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1);
				// Nonvirtual call: the method as declared on the Java Page class runs, even on an
				// instance of a Java subclass that overrides it.
				var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod ("GetAnnotFromPoint.(FF)Lcom/lormevik/pdf/Page$Annotation;", this, __args);
				// The wrapper takes over and frees the returned local reference; if the Java
				// annotation already has a managed peer, that peer is returned instead of a new
				// wrapper.
				return global::Java.Lang.Object.GetObject<global::Com.Lormevik.Pdf.Page.Annotation> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Page']/method[@name='GetMediaBox' and count(parameter)=0]"
		[Register ("GetMediaBox", "()[F", "")]
		public unsafe float[] GetMediaBox ()
		{
			try {
				// The box comes back as [left, bottom, right, top].
				var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod ("GetMediaBox.()[F", this, null);
				// GetArray copies the Java array into a new managed float[] and frees the local
				// reference; a box of [0, 0, 612, 792] gives a width of 612 - 0 = 612 and a height
				// of 792 - 0 = 792 units.
				return (float[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (float));
			} finally {
			}
		}

		/// <summary>
		/// An annotation or form field of a page. Rectangles are in PDF coordinates, [left, bottom, right,
		/// top] with y growing upward. The Set methods return false when the annotation cannot be changed.
		/// </summary>
		[global::Android.Runtime.Register ("com/lormevik/pdf/Page$Annotation", DoNotGenerateAcw=true)]
		public class Annotation : global::Java.Lang.Object {
			/// <summary>
			/// Kept apart from Page's table, since these method IDs belong to the nested Java class
			/// Page$Annotation.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/lormevik/pdf/Page$Annotation", typeof (Annotation));

			internal static new IntPtr class_ref {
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
			/// Only wraps an existing Java annotation, such as one returned by GetAnnotFromPoint.
			/// </summary>
			protected Annotation (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Page.Annotation']/method[@name='GetCheckStatus' and count(parameter)=0]"
			public unsafe int CheckStatus {
				[Register ("GetCheckStatus", "()I", "")]
				get {
					try {
						var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method ("GetCheckStatus.()I", this, null);
						return __rm;
					} finally {
					}
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Page.Annotation']/method[@name='GetComboItemCount' and count(parameter)=0]"
			public unsafe int ComboItemCount {
				[Register ("GetComboItemCount", "()I", "")]
				get {
					try {
						// Passed through as Java returns it; GetComboItem and SetComboItem do not
						// check their index against it.
						var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method ("GetComboItemCount.()I", this, null);
						return __rm;
					} finally {
					}
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Page.Annotation']/method[@name='GetDest' and count(parameter)=0]"
			public unsafe int Dest {
				[Register ("GetDest", "()I", "")]
				get {
					try {
						// A plain int passed straight through, read with the Int32 variant like
						// CheckStatus.
						var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method ("GetDest.()I", this, null);
						return __rm;
					} finally {
					}
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Page.Annotation']/method[@name='GetEditMaxlen' and count(parameter)=0]"
			public unsafe int EditMaxlen {
				[Register ("GetEditMaxlen", "()I", "")]
				get {
					try {
						// Returned as Java reports it; SetEditText does not compare the text
						// length with it before calling Java.
						var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method ("GetEditMaxlen.()I", this, null);
						return __rm;
					} finally {
					}
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Page.Annotation']/method[@name='GetEditText' and count(parameter)=0]"
			public unsafe string EditText {
				[Register ("GetEditText", "()Ljava/lang/String;", "")]
				get {
					try {
						var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod ("GetEditText.()Ljava/lang/String;", this, null);
						// GetString converts the Java string and frees the local reference; a
						// field with no Java string gives null, not an empty string.
						return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
					} finally {
					}
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Page.Annotation']/method[@name='GetEditTextSize' and count(parameter)=0]"
			public unsafe float EditTextSize {
				[Register ("GetEditTextSize", "()F", "")]
				get {
					try {
						// Single is the .NET 32-bit float, which matches the F in the signature.
						var __rm = _members.InstanceMethods.InvokeNonvirtualSingleMethod ("GetEditTextSize.()F", this, null);
						return __rm;
					} finally {
					}
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Page.Annotation']/method[@name='GetEditType' and count(parameter)=0]"
			public unsafe int EditType {
				[Register ("GetEditType", "()I", "")]
				get {
					try {
						var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method ("GetEditType.()I", this, null);
						return __rm;
					} finally {
					}
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Page.Annotation']/method[@name='IsListMultiSel' and count(parameter)=0]"
			public unsafe bool IsListMultiSel {
				[Register ("IsListMultiSel", "()Z", "")]
				get {
					try {
						// Z in the signature is a Java boolean, read directly as bool.
						var __rm = _members.InstanceMethods.InvokeNonvirtualBooleanMethod ("IsListMultiSel.()Z", this, null);
						return __rm;
					} finally {
					}
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Page.Annotation']/method[@name='GetListItemCount' and count(parameter)=0]"
			public unsafe int ListItemCount {
				[Register ("GetListItemCount", "()I", "")]
				get {
					try {
						// This count bounds nothing here: GetListItem and the indexes given to
						// SetListSels go to Java without being compared with it.
						var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method ("GetListItemCount.()I", this, null);
						return __rm;
					} finally {
					}
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Page.Annotation']/method[@name='GetReadOnly' and count(parameter)=0]"
			public unsafe bool ReadOnly {
				[Register ("GetReadOnly", "()Z", "")]
				get {
					try {
						// None of the Set methods here reads this flag before calling Java; their
						// own result reports whether a change was taken.
						var __rm = _members.InstanceMethods.InvokeNonvirtualBooleanMethod ("GetReadOnly.()Z", this, null);
						return __rm;
					} finally {
					}
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Page.Annotation']/method[@name='GetURI' and count(parameter)=0]"
			public unsafe string URI {
				[Register ("GetURI", "()Ljava/lang/String;", "")]
				get {
					try {
						var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod ("GetURI.()Ljava/lang/String;", this, null);
						// A null Java result comes back as null.
						return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
					} finally {
					}
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Page.Annotation']/method[@name='GetComboItem' and count(parameter)=1 and parameter[1][@type='int']]"
			[Register ("GetComboItem", "(I)Ljava/lang/String;", "")]
			public unsafe string GetComboItem (int p0)
			{
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// The index goes to Java unchecked; with ComboItemCount at 3, Java alone
					// decides what an index of 3 or -1 returns.
					__args [0] = new JniArgumentValue (p0);
					var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod ("GetComboItem.(I)Ljava/lang/String;", this, __args);
					return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Page.Annotation']/method[@name='GetListItem' and count(parameter)=1 and parameter[1][@type='int']]"
			[Register ("GetListItem", "(I)Ljava/lang/String;", "")]
			public unsafe string GetListItem (int p0)
			{
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (p0);
					var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod ("GetListItem.(I)Ljava/lang/String;", this, __args);
					// Converted like EditText: the local reference is freed and a null result
					// stays null.
					return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Page.Annotation']/method[@name='GetListSels' and count(parameter)=0]"
			[Register ("GetListSels", "()[I", "")]
			public unsafe int[] GetListSels ()
			{
				try {
					var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod ("GetListSels.()[I", this, null);
					// The managed copy is independent, so changing it does not touch the
					// annotation until it is passed to SetListSels.
					return (int[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (int));
				} finally {
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Page.Annotation']/method[@name='GetRect' and count(parameter)=0]"
			[Register ("GetRect", "()[F", "")]
			public unsafe float[] GetRect ()
			{
				try {
					// A new array of four values comes back on every call, so the caller may change
					// it freely.
					var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod ("GetRect.()[F", this, null);
					// GetArray copies the four values out and frees the local reference; for [100,
					// 200, 300, 250] the width is 300 - 100 = 200 and the height 250 - 200 = 50,
					// positive because y grows upward.
					return (float[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (float));
				} finally {
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Page.Annotation']/method[@name='MoveToPage' and count(parameter)=2 and parameter[1][@type='com.lormevik.pdf.Page'] and parameter[2][@type='float[]']]"
			[Register ("MoveToPage", "(Lcom/lormevik/pdf/Page;[F)Z", "")]
			public unsafe bool MoveToPage (global::Com.Lormevik.Pdf.Page p0, float[] p1)
			{
				// NewArray copies p1 into a new Java float array; the finally block copies it
				// back, so values Java writes into it reach the caller's array.
				IntPtr native_p1 = JNIEnv.NewArray (p1);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [2];
					// A null page is sent as a null Java reference; it is not rejected here.
					__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
					__args [1] = new JniArgumentValue (native_p1);
					var __rm = _members.InstanceMethods.InvokeNonvirtualBooleanMethod ("MoveToPage.(Lcom/lormevik/pdf/Page;[F)Z", this, __args);
					return __rm;
				} finally {
					// This runs even when the call throws, and it is skipped for a null p1.
					if (p1 != null) {
						JNIEnv.CopyArray (native_p1, p1);
						JNIEnv.DeleteLocalRef (native_p1);
					}
					// Keeps both managed arguments reachable until Java is done with them, so the
					// page wrapper cannot be finalized while its raw handle is in use.
					global::System.GC.KeepAlive (p0);
					global::System.GC.KeepAlive (p1);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Page.Annotation']/method[@name='SetCheckValue' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("SetCheckValue", "(Z)Z", "")]
			public unsafe bool SetCheckValue (bool p0)
			{
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// The bool goes to Java as a boolean (Z), and the returned bool is Java's
					// answer as is.
					__args [0] = new JniArgumentValue (p0);
					var __rm = _members.InstanceMethods.InvokeNonvirtualBooleanMethod ("SetCheckValue.(Z)Z", this, __args);
					return __rm;
				} finally {
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Page.Annotation']/method[@name='SetComboItem' and count(parameter)=1 and parameter[1][@type='int']]"
			[Register ("SetComboItem", "(I)Z", "")]
			public unsafe bool SetComboItem (int p0)
			{
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// As with GetComboItem, the index is not range-checked here.
					__args [0] = new JniArgumentValue (p0);
					var __rm = _members.InstanceMethods.InvokeNonvirtualBooleanMethod ("SetComboItem.(I)Z", this, __args);
					return __rm;
				} finally {
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Page.Annotation']/method[@name='SetEditText' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("SetEditText", "(Ljava/lang/String;)Z", "")]
			public unsafe bool SetEditText (string p0)
			{
				// NewString makes a Java copy of p0 as a local reference; the finally block
				// deletes it even when the call throws, so repeated edits do not fill the JNI
				// local reference table.
				IntPtr native_p0 = JNIEnv.NewString (p0);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_p0);
					var __rm = _members.InstanceMethods.InvokeNonvirtualBooleanMethod ("SetEditText.(Ljava/lang/String;)Z", this, __args);
					return __rm;
				} finally {
					JNIEnv.DeleteLocalRef (native_p0);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Page.Annotation']/method[@name='SetListSels' and count(parameter)=1 and parameter[1][@type='int[]']]"
			[Register ("SetListSels", "([I)Z", "")]
			public unsafe bool SetListSels (int[] p0)
			{
				// For p0 = {0, 2}, Java receives a two-element int array; after the call p0 holds
				// whatever Java left in it, because the array is copied back.
				IntPtr native_p0 = JNIEnv.NewArray (p0);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_p0);
					var __rm = _members.InstanceMethods.InvokeNonvirtualBooleanMethod ("SetListSels.([I)Z", this, __args);
					return __rm;
				} finally {
					// Copy-back and cleanup are skipped for a null array.
					if (p0 != null) {
						JNIEnv.CopyArray (native_p0, p0);
						JNIEnv.DeleteLocalRef (native_p0);
					}
					global::System.GC.KeepAlive (p0);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Page.Annotation']/method[@name='SetModifyDate' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("SetModifyDate", "(Ljava/lang/String;)Z", "")]
			public unsafe bool SetModifyDate (string p0)
			{
				// The string reaches Java unparsed; this wrapper imposes no date format.
				IntPtr native_p0 = JNIEnv.NewString (p0);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_p0);
					var __rm = _members.InstanceMethods.InvokeNonvirtualBooleanMethod ("SetModifyDate.(Ljava/lang/String;)Z", this, __args);
					return __rm;
				} finally {
					// Freed in finally so the local reference does not outlive this call.
					JNIEnv.DeleteLocalRef (native_p0);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Page.Annotation']/method[@name='SetRadio' and count(parameter)=0]"
			[Register ("SetRadio", "()Z", "")]
			public unsafe bool SetRadio ()
			{
				try {
					// There are no arguments, so a null argument pointer matches the ()Z
					// signature.
					var __rm = _members.InstanceMethods.InvokeNonvirtualBooleanMethod ("SetRadio.()Z", this, null);
					return __rm;
				} finally {
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Page.Annotation']/method[@name='SetRect' and count(parameter)=4 and parameter[1][@type='float'] and parameter[2][@type='float'] and parameter[3][@type='float'] and parameter[4][@type='float']]"
			[Register ("SetRect", "(FFFF)V", "")]
			public unsafe void SetRect (float p0, float p1, float p2, float p3)
			{
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [4];
					__args [0] = new JniArgumentValue (p0);
					__args [1] = new JniArgumentValue (p1);
					__args [2] = new JniArgumentValue (p2);
					__args [3] = new JniArgumentValue (p3);
					// The four floats go to Java in the order given; the method returns void, so
					// unlike the other setters there is no result to check here.
					_members.InstanceMethods.InvokeNonvirtualVoidMethod ("SetRect.(FFFF)V", this, __args);
				} finally {
				}
			}
		}
	}
}
