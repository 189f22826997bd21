#pragma warning disable 1591

using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Lormevik.View {

	/// <summary>
	/// The place of one page in a PDFView layout. GetVX and GetVY give the page's left and top in the
	/// hosting view for the view's scroll position; ToDIB* map PDF coordinates to pixels within the page
	/// and ToPDF* map view pixels back to PDF coordinates.
	/// </summary>
	[global::Android.Runtime.Register ("com/lormevik/view/PDFVPage", DoNotGenerateAcw=true)]
	public class PDFVPage : global::Java.Lang.Object {
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/lormevik/view/PDFVPage", typeof (PDFVPage));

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

		protected PDFVPage (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='PDFVPage']/method[@name='GetPage' and count(parameter)=0]"
		public unsafe global::Com.Lormevik.Pdf.Page Page {
			[Register ("GetPage", "()Lcom/lormevik/pdf/Page;", "")]
			get {
				try {
					var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod ("GetPage.()Lcom/lormevik/pdf/Page;", this, null);
					return global::Java.Lang.Object.GetObject<global::Com.Lormevik.Pdf.Page> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='PDFVPage']/method[@name='GetPageNo' and count(parameter)=0]"
		public unsafe int PageNo {
			[Register ("GetPageNo", "()I", "")]
			get {
				try {
					var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method ("GetPageNo.()I", this, null);
					return __rm;
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='PDFVPage']/method[@name='GetScale' and count(parameter)=0]"
		public unsafe float Scale {
			[Register ("GetScale", "()F", "")]
			get {
				try {
					var __rm = _members.InstanceMethods.InvokeNonvirtualSingleMethod ("GetScale.()F", this, null);
					return __rm;
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='PDFVPage']/method[@name='GetVX' and count(parameter)=1 and parameter[1][@type='float']]"
		[Register ("GetVX", "(F)I", "")]
		public unsafe int GetVX (float p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method ("GetVX.(F)I", this, __args);
				return __rm;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='PDFVPage']/method[@name='GetVY' and count(parameter)=1 and parameter[1][@type='float']]"
		[Register ("GetVY", "(F)I", "")]
		public unsafe int GetVY (float p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method ("GetVY.(F)I", this, __args);
				return __rm;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='PDFVPage']/method[@name='ToDIBX' and count(parameter)=1 and parameter[1][@type='float']]"
		[Register ("ToDIBX", "(F)F", "")]
		public unsafe float ToDIBX (float p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				var __rm = _members.InstanceMethods.InvokeNonvirtualSingleMethod ("ToDIBX.(F)F", this, __args);
				return __rm;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='PDFVPage']/method[@name='ToDIBY' and count(parameter)=1 and parameter[1][@type='float']]"
		[Register ("ToDIBY", "(F)F", "")]
		public unsafe float ToDIBY (float p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				var __rm = _members.InstanceMethods.InvokeNonvirtualSingleMethod ("ToDIBY.(F)F", this, __args);
				return __rm;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='PDFVPage']/method[@name='ToPDFX' and count(parameter)=2 and parameter[1][@type='float'] and parameter[2][@type='float']]"
		[Register ("ToPDFX", "(FF)F", "")]
		public unsafe float ToPDFX (float p0, float p1)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1);
				var __rm = _members.InstanceMethods.InvokeNonvirtualSingleMethod ("ToPDFX.(FF)F", this, __args);
				return __rm;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='PDFVPage']/method[@name='ToPDFY' and count(parameter)=2 and parameter[1][@type='float'] and parameter[2][@type='float']]"
		[Register ("ToPDFY", "(FF)F", "")]
		public unsafe float ToPDFY (float p0, float p1)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1);
				var __rm = _members.InstanceMethods.InvokeNonvirtualSingleMethod ("ToPDFY.(FF)F", this, __args);
				return __rm;
			} finally {
			}
		}
	}
}
