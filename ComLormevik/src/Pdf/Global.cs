/*
 * Exposes the static fields of a Java class as C# static properties and its static methods as C#
 * static methods, passing every access across JNI. All members share the one `_members` table and
 * find their Java counterpart by an id made of the Java name, a dot and the JNI type signature.
 * Properties hold no managed copy: each get reads the Java static field and each set writes it, so
 * the state lives on the Java side and is shared with any Java code that uses the same fields.
 * Strings cross as short-lived Java local references. Float arrays are copied into new Java arrays
 * and copied back after each call.
 */
#pragma warning disable 1591

using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Lormevik.Pdf {
	/// <summary>
	/// DoNotGenerateAcw = true means no Java callable wrapper is produced for this type, so the
	/// Java class named here must already exist in the app. The same JNI name is passed to
	/// `_members` below, and the two must match for any member lookup to succeed.
	/// </summary>
	[Register ("com/lormevik/pdf/Global", DoNotGenerateAcw = true)]
	public class Global : global::Java.Lang.Object {
		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='debug_mode']"
		[Register ("debug_mode")]
		public static bool DebugMode {
			// Each read goes to the Java static field and nothing is cached in managed code. A
			// value changed by Java code shows on the next read, and two reads in a row can differ
			// if another thread writes between them; no lock is taken here.
			get {
				// The id is the Java field name, a dot, then its JNI type code; Z is the JNI code
				// for boolean. The getter and setter must carry identical ids, and a typo is
				// caught only at run time when the field lookup fails, not by the compiler.
				const string __id = "debug_mode.Z";

			// GetBooleanValue turns the JNI jboolean stored in the field into a C# bool.
			var __v = _members.StaticFields.GetBooleanValue (__id);
				return __v;
			}
			// Writing the field runs no Java code. Any work the Java side would do in a setter
			// method does not happen; Java readers simply see the new value the next time they
			// read the field.
			set {
				const string __id = "debug_mode.Z";
				try {
					// The SetValue overload is chosen by the C# type of value at compile time, so
					// value must stay a bool to agree with the Z in the id.
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='fling_dis']"
		[Register ("fling_dis")]
		public static float FlingDis {
			// Float field: the F in the id is the JNI code for a Java float.
			get {
				const string __id = "fling_dis.F";

			// Java float and C# float are both 32-bit IEEE 754 values, so nothing is rounded on
			// the way; 0.5f written from either side reads back as exactly 0.5f.
			var __v = _members.StaticFields.GetSingleValue (__id);
				return __v;
			}
			set {
				const string __id = "fling_dis.F";
				try {
					// value is a C# float, so the float overload of SetValue is picked to match F.
					// Passing a double expression here would select the double overload, which no
					// longer matches the signature in the id.
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='fling_speed']"
		[Register ("fling_speed")]
		public static float FlingSpeed {
			// Same float pattern as FlingDis, but a separate Java field; nothing in this code
			// keeps the two in step.
			get {
				const string __id = "fling_speed.F";

			var __v = _members.StaticFields.GetSingleValue (__id);
				return __v;
			}
			set {
				const string __id = "fling_speed.F";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_annot_def_author']"
		[Register ("g_annot_def_author")]
		public static string GAnnotDefAuthor {
			// String field: `Ljava/lang/String;` is the JNI signature of an object field whose
			// type is java.lang.String.
			get {
				const string __id = "g_annot_def_author.Ljava/lang/String;";

				// GetObjectValue returns a JNI local reference to the Java string object held in
				// the field, not a copy of its characters.
				var __v = _members.StaticFields.GetObjectValue (__id);
				// GetString copies the characters into a new .NET string. TransferLocalRef tells
				// it to delete the local reference afterwards, so repeated reads in a loop do not
				// fill the JNI local reference table. Each read yields a fresh managed string.
				return JNIEnv.GetString (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
			// The setter builds a new Java string from the managed one and stores a reference to
			// it in the static field.
			set {
				const string __id = "g_annot_def_author.Ljava/lang/String;";

				// NewString creates the Java string and returns a local reference that this setter
				// owns and must release.
				IntPtr native_value = global::Android.Runtime.JNIEnv.NewString (value);
				try {
					// JniObjectReference wraps the raw handle so SetValue can store it. Once
					// stored, the static field holds its own reference to the Java string,
					// independent of the local one.
					_members.StaticFields.SetValue (__id, new JniObjectReference (native_value));
				} finally {
					// Deleting the local reference frees only this setter's handle, while the
					// field keeps the string alive. Because the delete sits in finally, it also
					// runs when SetValue throws.
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_annot_highlight_clr']"
		[Register ("g_annot_highlight_clr")]
		public static int GAnnotHighlightClr {
			get {
				const string __id = "g_annot_highlight_clr.I";

			// Java int and C# int are both signed 32-bit values, so the bits pass unchanged. A
			// value with the high bit set, such as 0xFF000000, reads back as -16777216.
			var __v = _members.StaticFields.GetInt32Value (__id);
				return __v;
			}
			set {
				const string __id = "g_annot_highlight_clr.I";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_annot_lock']"
		[Register ("g_annot_lock")]
		public static bool GAnnotLock {
			// Separate boolean field from GAnnotReadonly below; setting one leaves the other
			// untouched in this code.
			get {
				const string __id = "g_annot_lock.Z";

			var __v = _members.StaticFields.GetBooleanValue (__id);
				return __v;
			}
			set {
				const string __id = "g_annot_lock.Z";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_annot_readonly']"
		[Register ("g_annot_readonly")]
		public static bool GAnnotReadonly {
			// Uses the same boolean field pattern as DebugMode and keeps its own id, so a mismatch
			// in either the getter or the setter id affects only this property.
			get {
				const string __id = "g_annot_readonly.Z";

			var __v = _members.StaticFields.GetBooleanValue (__id);
				return __v;
			}
			set {
				const string __id = "g_annot_readonly.Z";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_annot_squiggle_clr']"
		[Register ("g_annot_squiggle_clr")]
		public static int GAnnotSquiggleClr {
			get {
				const string __id = "g_annot_squiggle_clr.I";

			var __v = _members.StaticFields.GetInt32Value (__id);
				return __v;
			}
			set {
				const string __id = "g_annot_squiggle_clr.I";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_annot_strikeout_clr']"
		[Register ("g_annot_strikeout_clr")]
		public static int GAnnotStrikeoutClr {
			get {
				const string __id = "g_annot_strikeout_clr.I";

			var __v = _members.StaticFields.GetInt32Value (__id);
				return __v;
			}
			set {
				const string __id = "g_annot_strikeout_clr.I";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_annot_transparency']"
		[Register ("g_annot_transparency")]
		public static int GAnnotTransparency {
			// This setter only writes the int field. SetAnnotTransparency further down is a
			// separate Java method call, and nothing in this code makes one trigger the other.
			get {
				const string __id = "g_annot_transparency.I";

			var __v = _members.StaticFields.GetInt32Value (__id);
				return __v;
			}
			set {
				// No range check is applied, so any int, negative ones included, reaches the Java
				// field as written.
				const string __id = "g_annot_transparency.I";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_annot_underline_clr']"
		[Register ("g_annot_underline_clr")]
		public static int GAnnotUnderlineClr {
			get {
				const string __id = "g_annot_underline_clr.I";

			var __v = _members.StaticFields.GetInt32Value (__id);
				return __v;
			}
			set {
				const string __id = "g_annot_underline_clr.I";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_auto_launch_link']"
		[Register ("g_auto_launch_link")]
		public static bool GAutoLaunchLink {
			// Plain boolean field: the managed value is written straight to Java, with no event or
			// callback raised on either side.
			get {
				const string __id = "g_auto_launch_link.Z";

			var __v = _members.StaticFields.GetBooleanValue (__id);
				return __v;
			}
			set {
				const string __id = "g_auto_launch_link.Z";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_auto_save_doc']"
		[Register ("g_auto_save_doc")]
		public static bool GAutoSaveDoc {
			get {
				const string __id = "g_auto_save_doc.Z";

			var __v = _members.StaticFields.GetBooleanValue (__id);
				return __v;
			}
			set {
				const string __id = "g_auto_save_doc.Z";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_auto_scale']"
		[Register ("g_auto_scale")]
		public static bool GAutoScale {
			get {
				const string __id = "g_auto_scale.Z";

			var __v = _members.StaticFields.GetBooleanValue (__id);
				return __v;
			}
			set {
				const string __id = "g_auto_scale.Z";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_cache_enable']"
		[Register ("g_cache_enable")]
		public static bool GCacheEnable {
			get {
				const string __id = "g_cache_enable.Z";

			var __v = _members.StaticFields.GetBooleanValue (__id);
				return __v;
			}
			set {
				const string __id = "g_cache_enable.Z";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_case_sensitive']"
		[Register ("g_case_sensitive")]
		public static bool GCaseSensitive {
			get {
				const string __id = "g_case_sensitive.Z";

			var __v = _members.StaticFields.GetBooleanValue (__id);
				return __v;
			}
			set {
				const string __id = "g_case_sensitive.Z";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_dark_mode']"
		[Register ("g_dark_mode")]
		public static bool GDarkMode {
			// Boolean field read fresh on every access. Code that toggles it must not assume other
			// managed readers were told; they only see the change on their next read.
			get {
				const string __id = "g_dark_mode.Z";

			var __v = _members.StaticFields.GetBooleanValue (__id);
				return __v;
			}
			set {
				const string __id = "g_dark_mode.Z";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_display_pageno_on_thumbnail']"
		[Register ("g_display_pageno_on_thumbnail")]
		public static bool GDisplayPagenoOnThumbnail {
			get {
				const string __id = "g_display_pageno_on_thumbnail.Z";

			var __v = _members.StaticFields.GetBooleanValue (__id);
				return __v;
			}
			set {
				const string __id = "g_display_pageno_on_thumbnail.Z";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_exec_js']"
		[Register ("g_exec_js")]
		public static bool GExecJs {
			// Same boolean field pattern; the Java field name in the id keeps its underscores even
			// though the managed name is in Pascal case.
			get {
				const string __id = "g_exec_js.Z";

			var __v = _members.StaticFields.GetBooleanValue (__id);
				return __v;
			}
			set {
				const string __id = "g_exec_js.Z";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_fake_sign']"
		[Register ("g_fake_sign")]
		public static bool GFakeSign {
			get {
				const string __id = "g_fake_sign.Z";

			var __v = _members.StaticFields.GetBooleanValue (__id);
				return __v;
			}
			set {
				const string __id = "g_fake_sign.Z";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_find_primary_color']"
		[Register ("g_find_primary_color")]
		public static int GFindPrimaryColor {
			// Int field read straight from Java, with no conversion to an Android.Graphics.Color
			// value.
			get {
				const string __id = "g_find_primary_color.I";

			var __v = _members.StaticFields.GetInt32Value (__id);
				return __v;
			}
			set {
				const string __id = "g_find_primary_color.I";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_find_secondary_color']"
		[Register ("g_find_secondary_color")]
		public static int GFindSecondaryColor {
			get {
				const string __id = "g_find_secondary_color.I";

			var __v = _members.StaticFields.GetInt32Value (__id);
				return __v;
			}
			set {
				const string __id = "g_find_secondary_color.I";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_hand_signature']"
		[Register ("g_hand_signature")]
		public static bool GHandSignature {
			get {
				const string __id = "g_hand_signature.Z";

			var __v = _members.StaticFields.GetBooleanValue (__id);
				return __v;
			}
			set {
				const string __id = "g_hand_signature.Z";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_highlight_annotation']"
		[Register ("g_highlight_annotation")]
		public static bool GHighlightAnnotation {
			get {
				const string __id = "g_highlight_annotation.Z";

			var __v = _members.StaticFields.GetBooleanValue (__id);
				return __v;
			}
			set {
				const string __id = "g_highlight_annotation.Z";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_ink_color']"
		[Register ("g_ink_color")]
		public static int GInkColor {
			get {
				const string __id = "g_ink_color.I";

			var __v = _members.StaticFields.GetInt32Value (__id);
				return __v;
			}
			set {
				const string __id = "g_ink_color.I";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_ink_width']"
		[Register ("g_ink_width")]
		public static float GInkWidth {
			// Float field; like every float property here, the setter writes any value, including
			// 0, negative numbers or NaN.
			get {
				const string __id = "g_ink_width.F";

			var __v = _members.StaticFields.GetSingleValue (__id);
				return __v;
			}
			set {
				const string __id = "g_ink_width.F";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_layout_rtol']"
		[Register ("g_layout_rtol")]
		public static bool GLayoutRtol {
			// Boolean field with the same read-through and write-through behaviour as the other
			// flags.
			get {
				const string __id = "g_layout_rtol.Z";

			var __v = _members.StaticFields.GetBooleanValue (__id);
				return __v;
			}
			set {
				const string __id = "g_layout_rtol.Z";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_layout_zoom_clip']"
		[Register ("g_layout_zoom_clip")]
		public static float GLayoutZoomClip {
			// Float field; the managed code links it to no other property.
			get {
				const string __id = "g_layout_zoom_clip.F";

			var __v = _members.StaticFields.GetSingleValue (__id);
				return __v;
			}
			// No validation is done before the write: a value outside whatever range the Java side
			// uses is stored unchanged.
			set {
				const string __id = "g_layout_zoom_clip.F";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_layout_zoom_level']"
		[Register ("g_layout_zoom_level")]
		public static float GLayoutZoomLevel {
			// Separate Java field from GViewZoomLevel and GLayoutZoomClip; writing one does not
			// change the others here.
			get {
				const string __id = "g_layout_zoom_level.F";

			var __v = _members.StaticFields.GetSingleValue (__id);
				return __v;
			}
			set {
				const string __id = "g_layout_zoom_level.F";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_line_annot_color']"
		[Register ("g_line_annot_color")]
		public static int GLineAnnotColor {
			get {
				const string __id = "g_line_annot_color.I";

			var __v = _members.StaticFields.GetInt32Value (__id);
				return __v;
			}
			set {
				const string __id = "g_line_annot_color.I";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_line_annot_fill_color']"
		[Register ("g_line_annot_fill_color")]
		public static int GLineAnnotFillColor {
			get {
				const string __id = "g_line_annot_fill_color.I";

			var __v = _members.StaticFields.GetInt32Value (__id);
				return __v;
			}
			set {
				const string __id = "g_line_annot_fill_color.I";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_line_annot_style1']"
		[Register ("g_line_annot_style1")]
		public static int GLineAnnotStyle1 {
			// Int field used as a raw number. No managed enum exists for it in this code, so
			// callers must pass the numeric values the Java side expects.
			get {
				const string __id = "g_line_annot_style1.I";

			var __v = _members.StaticFields.GetInt32Value (__id);
				return __v;
			}
			set {
				const string __id = "g_line_annot_style1.I";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_line_annot_style2']"
		[Register ("g_line_annot_style2")]
		public static int GLineAnnotStyle2 {
			get {
				const string __id = "g_line_annot_style2.I";

			var __v = _members.StaticFields.GetInt32Value (__id);
				return __v;
			}
			set {
				const string __id = "g_line_annot_style2.I";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_line_annot_width']"
		[Register ("g_line_annot_width")]
		public static float GLineAnnotWidth {
			get {
				const string __id = "g_line_annot_width.F";

			var __v = _members.StaticFields.GetSingleValue (__id);
				return __v;
			}
			set {
				const string __id = "g_line_annot_width.F";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_match_whole_word']"
		[Register ("g_match_whole_word")]
		public static bool GMatchWholeWord {
			get {
				const string __id = "g_match_whole_word.Z";

			var __v = _members.StaticFields.GetBooleanValue (__id);
				return __v;
			}
			set {
				const string __id = "g_match_whole_word.Z";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_navigation_mode']"
		[Register ("g_navigation_mode")]
		public static int GNavigationMode {
			// Raw int field. Its values are defined only by Java code, and the managed setter
			// accepts any int.
			get {
				const string __id = "g_navigation_mode.I";

			var __v = _members.StaticFields.GetInt32Value (__id);
				return __v;
			}
			set {
				const string __id = "g_navigation_mode.I";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_oval_annot_color']"
		[Register ("g_oval_annot_color")]
		public static int GOvalAnnotColor {
			get {
				const string __id = "g_oval_annot_color.I";

			var __v = _members.StaticFields.GetInt32Value (__id);
				return __v;
			}
			set {
				const string __id = "g_oval_annot_color.I";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_oval_annot_fill_color']"
		[Register ("g_oval_annot_fill_color")]
		public static int GOvalAnnotFillColor {
			get {
				const string __id = "g_oval_annot_fill_color.I";

			var __v = _members.StaticFields.GetInt32Value (__id);
				return __v;
			}
			set {
				const string __id = "g_oval_annot_fill_color.I";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_oval_annot_width']"
		[Register ("g_oval_annot_width")]
		public static float GOvalAnnotWidth {
			get {
				const string __id = "g_oval_annot_width.F";

			var __v = _members.StaticFields.GetSingleValue (__id);
				return __v;
			}
			set {
				const string __id = "g_oval_annot_width.F";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_readerview_bg_color']"
		[Register ("g_readerview_bg_color")]
		public static int GReaderviewBgColor {
			// Int field passed through bit for bit, like the other int color fields.
			get {
				const string __id = "g_readerview_bg_color.I";

			var __v = _members.StaticFields.GetInt32Value (__id);
				return __v;
			}
			set {
				const string __id = "g_readerview_bg_color.I";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_rect_annot_color']"
		[Register ("g_rect_annot_color")]
		public static int GRectAnnotColor {
			get {
				const string __id = "g_rect_annot_color.I";

			var __v = _members.StaticFields.GetInt32Value (__id);
				return __v;
			}
			set {
				const string __id = "g_rect_annot_color.I";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_rect_annot_fill_color']"
		[Register ("g_rect_annot_fill_color")]
		public static int GRectAnnotFillColor {
			get {
				const string __id = "g_rect_annot_fill_color.I";

			var __v = _members.StaticFields.GetInt32Value (__id);
				return __v;
			}
			set {
				const string __id = "g_rect_annot_fill_color.I";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_rect_annot_width']"
		[Register ("g_rect_annot_width")]
		public static float GRectAnnotWidth {
			get {
				const string __id = "g_rect_annot_width.F";

			var __v = _members.StaticFields.GetSingleValue (__id);
				return __v;
			}
			set {
				const string __id = "g_rect_annot_width.F";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_render_quality']"
		[Register ("g_render_quality")]
		public static int GRenderQuality {
			// Int field with no managed range check; out-of-range values are caught, if at all,
			// only by Java code that reads the field.
			get {
				const string __id = "g_render_quality.I";

			var __v = _members.StaticFields.GetInt32Value (__id);
				return __v;
			}
			set {
				const string __id = "g_render_quality.I";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_save_thumb_in_cache']"
		[Register ("g_save_thumb_in_cache")]
		public static bool GSaveThumbInCache {
			// Boolean field; the managed property only stores the flag and starts no cache work of
			// its own.
			get {
				const string __id = "g_save_thumb_in_cache.Z";

			var __v = _members.StaticFields.GetBooleanValue (__id);
				return __v;
			}
			set {
				const string __id = "g_save_thumb_in_cache.Z";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_sel_color']"
		[Register ("g_sel_color")]
		public static int GSelColor {
			get {
				const string __id = "g_sel_color.I";

			var __v = _members.StaticFields.GetInt32Value (__id);
				return __v;
			}
			set {
				const string __id = "g_sel_color.I";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_sel_rtol']"
		[Register ("g_sel_rtol")]
		public static bool GSelRtol {
			get {
				const string __id = "g_sel_rtol.Z";

			var __v = _members.StaticFields.GetBooleanValue (__id);
				return __v;
			}
			set {
				const string __id = "g_sel_rtol.Z";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_thumbview_bg_color']"
		[Register ("g_thumbview_bg_color")]
		public static int GThumbviewBgColor {
			get {
				const string __id = "g_thumbview_bg_color.I";

			var __v = _members.StaticFields.GetInt32Value (__id);
				return __v;
			}
			set {
				const string __id = "g_thumbview_bg_color.I";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_thumbview_height']"
		[Register ("g_thumbview_height")]
		public static int GThumbviewHeight {
			// Int field; zero or negative values are written without complaint.
			get {
				const string __id = "g_thumbview_height.I";

			var __v = _members.StaticFields.GetInt32Value (__id);
				return __v;
			}
			set {
				const string __id = "g_thumbview_height.I";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_use_sel_icons']"
		[Register ("g_use_sel_icons")]
		public static bool GUseSelIcons {
			get {
				const string __id = "g_use_sel_icons.Z";

			var __v = _members.StaticFields.GetBooleanValue (__id);
				return __v;
			}
			set {
				const string __id = "g_use_sel_icons.Z";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_view_mode']"
		[Register ("g_view_mode")]
		public static int GViewMode {
			// Raw int field, like GNavigationMode: the property offers no named constants.
			get {
				const string __id = "g_view_mode.I";

			var __v = _members.StaticFields.GetInt32Value (__id);
				return __v;
			}
			set {
				const string __id = "g_view_mode.I";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_view_zoom_level']"
		[Register ("g_view_zoom_level")]
		public static float GViewZoomLevel {
			// Float field separate from GLayoutZoomLevel; each has its own id and Java storage.
			get {
				const string __id = "g_view_zoom_level.F";

			var __v = _members.StaticFields.GetSingleValue (__id);
				return __v;
			}
			set {
				const string __id = "g_view_zoom_level.F";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_zoom_step']"
		[Register ("g_zoom_step")]
		public static float GZoomStep {
			// Float field read and written directly, with no clamping.
			get {
				const string __id = "g_zoom_step.F";

			var __v = _members.StaticFields.GetSingleValue (__id);
				return __v;
			}
			set {
				const string __id = "g_zoom_step.F";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='g_zoomed_stop_on_boundaries']"
		[Register ("g_zoomed_stop_on_boundaries")]
		public static bool GZoomedStopOnBoundaries {
			get {
				const string __id = "g_zoomed_stop_on_boundaries.Z";

			var __v = _members.StaticFields.GetBooleanValue (__id);
				return __v;
			}
			set {
				const string __id = "g_zoomed_stop_on_boundaries.Z";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='gridview_icon_color']"
		[Register ("gridview_icon_color")]
		public static int GridviewIconColor {
			// The managed name comes from the Java field name `gridview_icon_color` given in
			// Register, which is also the name used in the id.
			get {
				const string __id = "gridview_icon_color.I";

			var __v = _members.StaticFields.GetInt32Value (__id);
				return __v;
			}
			set {
				const string __id = "gridview_icon_color.I";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='mCompany']"
		[Register ("mCompany")]
		public static string MCompany {
			// Same string marshalling as GAnnotDefAuthor: every read builds a new .NET string from
			// the Java field.
			get {
				const string __id = "mCompany.Ljava/lang/String;";

				var __v = _members.StaticFields.GetObjectValue (__id);
				return JNIEnv.GetString (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				const string __id = "mCompany.Ljava/lang/String;";

				// Each write creates a fresh Java string; the local reference is dropped in
				// finally once the field holds the value.
				IntPtr native_value = global::Android.Runtime.JNIEnv.NewString (value);
				try {
					_members.StaticFields.SetValue (__id, new JniObjectReference (native_value));
				} finally {
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='mEmail']"
		[Register ("mEmail")]
		public static string MEmail {
			// String field handled exactly like MCompany, with its own id.
			get {
				const string __id = "mEmail.Ljava/lang/String;";

				var __v = _members.StaticFields.GetObjectValue (__id);
				return JNIEnv.GetString (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				const string __id = "mEmail.Ljava/lang/String;";

				// The local reference from NewString must be released here because this setter is
				// its only owner.
				IntPtr native_value = global::Android.Runtime.JNIEnv.NewString (value);
				try {
					_members.StaticFields.SetValue (__id, new JniObjectReference (native_value));
				} finally {
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='mKey']"
		[Register ("mKey")]
		public static string MKey {
			// String field with the same get-copy and set-new-string handling as the other string
			// properties.
			get {
				const string __id = "mKey.Ljava/lang/String;";

				var __v = _members.StaticFields.GetObjectValue (__id);
				return JNIEnv.GetString (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				const string __id = "mKey.Ljava/lang/String;";

				// As in the other string setters, the finally block keeps the local reference
				// count balanced even if the field write fails.
				IntPtr native_value = global::Android.Runtime.JNIEnv.NewString (value);
				try {
					_members.StaticFields.SetValue (__id, new JniObjectReference (native_value));
				} finally {
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='thumbGridBgColor']"
		[Register ("thumbGridBgColor")]
		public static int ThumbGridBgColor {
			// The Java field name has no `g_` prefix, so the managed name follows it directly; the
			// id must use the Java spelling `thumbGridBgColor`.
			get {
				const string __id = "thumbGridBgColor.I";

			var __v = _members.StaticFields.GetInt32Value (__id);
				return __v;
			}
			set {
				const string __id = "thumbGridBgColor.I";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='thumbGridElementGap']"
		[Register ("thumbGridElementGap")]
		public static int ThumbGridElementGap {
			// Int field written with no bounds check, so a negative gap reaches Java as given.
			get {
				const string __id = "thumbGridElementGap.I";

			var __v = _members.StaticFields.GetInt32Value (__id);
				return __v;
			}
			set {
				const string __id = "thumbGridElementGap.I";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='thumbGridElementHeight']"
		[Register ("thumbGridElementHeight")]
		public static int ThumbGridElementHeight {
			// Int field like ThumbGridElementGap; both are set independently.
			get {
				const string __id = "thumbGridElementHeight.I";

			var __v = _members.StaticFields.GetInt32Value (__id);
				return __v;
			}
			set {
				const string __id = "thumbGridElementHeight.I";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='thumbGridViewMode']"
		[Register ("thumbGridViewMode")]
		public static int ThumbGridViewMode {
			// Raw int field; the accepted numbers are defined only by Java code.
			get {
				const string __id = "thumbGridViewMode.I";

			var __v = _members.StaticFields.GetInt32Value (__id);
				return __v;
			}
			set {
				const string __id = "thumbGridViewMode.I";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='tmp_path']"
		[Register ("tmp_path")]
		public static string TmpPath {
			// String field with the same marshalling as the others. RemoveTmp below is a separate
			// Java call and does not read this property in managed code.
			get {
				const string __id = "tmp_path.Ljava/lang/String;";

				var __v = _members.StaticFields.GetObjectValue (__id);
				return JNIEnv.GetString (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				const string __id = "tmp_path.Ljava/lang/String;";

				IntPtr native_value = global::Android.Runtime.JNIEnv.NewString (value);
				try {
					_members.StaticFields.SetValue (__id, new JniObjectReference (native_value));
				} finally {
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='toolbar_bg_color']"
		[Register ("toolbar_bg_color")]
		public static int ToolbarBgColor {
			// Int field passed through unchanged.
			get {
				const string __id = "toolbar_bg_color.I";

			var __v = _members.StaticFields.GetInt32Value (__id);
				return __v;
			}
			set {
				const string __id = "toolbar_bg_color.I";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/field[@name='toolbar_icon_color']"
		[Register ("toolbar_icon_color")]
		public static int ToolbarIconColor {
			// Int field, read and written directly with no managed validation.
			get {
				const string __id = "toolbar_icon_color.I";

			var __v = _members.StaticFields.GetInt32Value (__id);
				return __v;
			}
			set {
				const string __id = "toolbar_icon_color.I";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		/// <summary>
		/// The single peer-member table for the class, built from the JNI class name and the
		/// managed type. All property and method ids are resolved through it. As a static readonly
		/// initializer it runs before any static member of Global is first used, so the members
		/// declared above can rely on it.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/lormevik/pdf/Global", typeof (Global));

		/// <summary>
		/// Raw JNI handle of the Java class taken from `_members`. It is internal, so only code in
		/// this assembly can reach it.
		/// </summary>
		internal static IntPtr class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// Returning `_members` lets the Java.Lang.Object base code work with this class's table
		/// when it acts on instances.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Java.Lang.Object reads ThresholdClass and ThresholdType to learn which Java class and
		/// managed type this binding stands for. ThresholdClass returns the same handle as
		/// class_ref.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// Returns the managed type recorded in `_members`, which is typeof(Global) rather than
		/// GetType(). A managed subclass therefore still reports Global here.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used to wrap a Java object that already exists. transfer tells the base whether the
		/// wrapper takes over the given reference, as with TransferLocalRef, or leaves it with the
		/// caller, as with DoNotTransfer. No Java constructor runs.
		/// </summary>
		protected Global (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/constructor[@name='Global' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe Global () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// The base was given IntPtr.Zero, so the handle is normally zero at this point. It is
			// non-zero when the runtime is building the managed peer of a Java object that already
			// exists, and then no second Java object may be created.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// StartCreateInstance allocates the Java object for the no-argument `()V`
				// constructor. Passing GetType() instead of typeof(Global) lets a managed subclass
				// get the Java type registered for it.
				var __r = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				// The handle is attached before the Java constructor runs, so any call the
				// constructor makes back into managed code finds this peer already linked.
				// TransferLocalRef makes the peer take over the local reference.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				// Runs the Java constructor on the object allocated above. Start, SetHandle and
				// Finish must stay in this order.
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/method[@name='DrawScroll' and count(parameter)=7 and parameter[1][@type='android.graphics.Bitmap'] and parameter[2][@type='com.lormevik.pdf.DIB'] and parameter[3][@type='com.lormevik.pdf.DIB'] and parameter[4][@type='int'] and parameter[5][@type='int'] and parameter[6][@type='int'] and parameter[7][@type='int']]"
		[Register ("DrawScroll", "(Landroid/graphics/Bitmap;Lcom/lormevik/pdf/DIB;Lcom/lormevik/pdf/DIB;IIII)V", "")]
		public static unsafe void DrawScroll (global::Android.Graphics.Bitmap p0, global::Com.Lormevik.Pdf.DIB p1, global::Com.Lormevik.Pdf.DIB p2, int p3, int p4, int p5, int p6)
		{
			// The id is the method name plus its JNI signature: a Bitmap, two DIB objects and four
			// ints, returning void. The order of arguments below must follow this signature slot
			// by slot.
			const string __id = "DrawScroll.(Landroid/graphics/Bitmap;Lcom/lormevik/pdf/DIB;Lcom/lormevik/pdf/DIB;IIII)V";
			try {
				// The argument block lives on the stack, with one slot per parameter. It needs no
				// heap allocation and goes away when the method returns.
				JniArgumentValue* __args = stackalloc JniArgumentValue [7];
				// A null argument is sent as IntPtr.Zero, which Java receives as null. Otherwise
				// the cast to Java.Lang.Object exposes the wrapper's JNI handle.
				__args [0] = new JniArgumentValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (p1 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
				__args [2] = new JniArgumentValue (p2 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p2).Handle);
				// The four ints go by value in slots 3 to 6. Swapping two of them would still
				// compile but would send them to the wrong Java parameters.
				__args [3] = new JniArgumentValue (p3);
				__args [4] = new JniArgumentValue (p4);
				__args [5] = new JniArgumentValue (p5);
				__args [6] = new JniArgumentValue (p6);
				// Calls the static Java method. A Java exception thrown there comes back as a
				// managed exception, and the finally block still runs.
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				// Keeps the three managed wrappers reachable until the call returns. Without this,
				// the collector could finalize a wrapper and release its Java reference while Java
				// was still using the raw handle taken above.
				global::System.GC.KeepAlive (p0);
				global::System.GC.KeepAlive (p1);
				global::System.GC.KeepAlive (p2);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/method[@name='Init' and count(parameter)=1 and parameter[1][@type='android.content.ContextWrapper']]"
		[Register ("Init", "(Landroid/content/ContextWrapper;)Z", "")]
		public static unsafe bool Init (global::Android.Content.ContextWrapper p0)
		{
			// Signature: one ContextWrapper argument, returning a Java boolean.
			const string __id = "Init.(Landroid/content/ContextWrapper;)Z";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null context is passed to Java as null; this method does not reject it.
				__args [0] = new JniArgumentValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// The Java boolean is returned as is. No check is made here, so callers must act
				// on a false result themselves.
				var __rm = _members.StaticMethods.InvokeBooleanMethod (__id, __args);
				return __rm;
			} finally {
				// Keeps the context wrapper alive for the whole Java call, for the same reason as
				// in DrawScroll.
				global::System.GC.KeepAlive (p0);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/method[@name='RemoveTmp' and count(parameter)=0]"
		[Register ("RemoveTmp", "()V", "")]
		public static unsafe void RemoveTmp ()
		{
			// No-argument static method returning void; the `()V` in the id must match exactly.
			const string __id = "RemoveTmp.()V";
			try {
				// null is passed as the argument pointer because the method takes no parameters.
				_members.StaticMethods.InvokeVoidMethod (__id, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/method[@name='ToDIBPoint' and count(parameter)=3 and parameter[1][@type='com.lormevik.pdf.Matrix'] and parameter[2][@type='float[]'] and parameter[3][@type='float[]']]"
		[Register ("ToDIBPoint", "(Lcom/lormevik/pdf/Matrix;[F[F)V", "")]
		public static unsafe void ToDIBPoint (global::Com.Lormevik.Pdf.Matrix p0, float[] p1, float[] p2)
		{
			// Overload taking a Matrix and two float arrays. Its id differs from the (FI[F[F)V
			// overload below only in the signature part, which is how JNI tells the two apart.
			const string __id = "ToDIBPoint.(Lcom/lormevik/pdf/Matrix;[F[F)V";
			// NewArray copies the managed array into a new Java float array. Java works on that
			// copy, not on p1 itself.
			IntPtr native_p1 = JNIEnv.NewArray (p1);
			IntPtr native_p2 = JNIEnv.NewArray (p2);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				// The Matrix goes as its JNI handle, or as Java null when p0 is null.
				__args [0] = new JniArgumentValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (native_p1);
				__args [2] = new JniArgumentValue (native_p2);
				// Any change Java makes lands in the Java copies, not yet in the managed arrays.
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				// After the call, the Java array contents are copied back into p1, so p1 works as
				// an in-out buffer. For example, if p1 is {10f, 20f} and Java writes two new
				// numbers into its copy, both elements of p1 are overwritten with them. This runs
				// in finally, so it also happens when the Java call throws; a null array skips
				// copy and delete.
				if (p1 != null) {
					JNIEnv.CopyArray (native_p1, p1);
					// The local reference is deleted only after the copy-back. Deleting it first
					// would leave no Java array to copy from.
					JNIEnv.DeleteLocalRef (native_p1);
				}
				// p2 gets the same copy-back as p1. Both arrays are copied back whatever Java
				// actually writes, so any values Java leaves in them overwrite the caller's.
				if (p2 != null) {
					JNIEnv.CopyArray (native_p2, p2);
					JNIEnv.DeleteLocalRef (native_p2);
				}
				// Keeps the Matrix wrapper and both managed arrays reachable until the Java work
				// and the copy-back are done.
				global::System.GC.KeepAlive (p0);
				global::System.GC.KeepAlive (p1);
				global::System.GC.KeepAlive (p2);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/method[@name='ToDIBPoint' and count(parameter)=4 and parameter[1][@type='float'] and parameter[2][@type='int'] and parameter[3][@type='float[]'] and parameter[4][@type='float[]']]"
		[Register ("ToDIBPoint", "(FI[F[F)V", "")]
		public static unsafe void ToDIBPoint (float p0, int p1, float[] p2, float[] p3)
		{
			// Overload taking a float and an int in place of a Matrix, then two float arrays; the
			// JNI signature is (FI[F[F)V.
			const string __id = "ToDIBPoint.(FI[F[F)V";
			// The two arrays become Java copies here, and the finally block below copies them back
			// just as in the Matrix overload.
			IntPtr native_p2 = JNIEnv.NewArray (p2);
			IntPtr native_p3 = JNIEnv.NewArray (p3);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1);
				__args [2] = new JniArgumentValue (native_p2);
				__args [3] = new JniArgumentValue (native_p3);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				// Copies Java's array contents back into p2, then frees the local reference; a
				// null p2 skips both steps.
				if (p2 != null) {
					JNIEnv.CopyArray (native_p2, p2);
					JNIEnv.DeleteLocalRef (native_p2);
				}
				// Same copy-back and release for p3.
				if (p3 != null) {
					JNIEnv.CopyArray (native_p3, p3);
					JNIEnv.DeleteLocalRef (native_p3);
				}
				// Only the arrays are listed here because p0 and p1 are plain values with no
				// wrapper to keep alive.
				global::System.GC.KeepAlive (p2);
				global::System.GC.KeepAlive (p3);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/method[@name='ToDIBRect' and count(parameter)=3 and parameter[1][@type='com.lormevik.pdf.Matrix'] and parameter[2][@type='float[]'] and parameter[3][@type='float[]']]"
		[Register ("ToDIBRect", "(Lcom/lormevik/pdf/Matrix;[F[F)V", "")]
		public static unsafe void ToDIBRect (global::Com.Lormevik.Pdf.Matrix p0, float[] p1, float[] p2)
		{
			// Same shape as the Matrix form of ToDIBPoint: a Matrix and two arrays, both copied
			// out to Java and back. Only the Java method name in the id differs.
			const string __id = "ToDIBRect.(Lcom/lormevik/pdf/Matrix;[F[F)V";
			// Both arrays are copied to Java before the call; their lengths stay the same, because
			// CopyArray writes back into the same managed arrays.
			IntPtr native_p1 = JNIEnv.NewArray (p1);
			IntPtr native_p2 = JNIEnv.NewArray (p2);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (native_p1);
				__args [2] = new JniArgumentValue (native_p2);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				// Copy-back into p1 happens before the local reference is deleted, and both steps
				// are skipped for null.
				if (p1 != null) {
					JNIEnv.CopyArray (native_p1, p1);
					JNIEnv.DeleteLocalRef (native_p1);
				}
				if (p2 != null) {
					JNIEnv.CopyArray (native_p2, p2);
					JNIEnv.DeleteLocalRef (native_p2);
				}
				global::System.GC.KeepAlive (p0);
				global::System.GC.KeepAlive (p1);
				global::System.GC.KeepAlive (p2);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/method[@name='ToDIBRect' and count(parameter)=4 and parameter[1][@type='float'] and parameter[2][@type='int'] and parameter[3][@type='float[]'] and parameter[4][@type='float[]']]"
		[Register ("ToDIBRect", "(FI[F[F)V", "")]
		public static unsafe void ToDIBRect (float p0, int p1, float[] p2, float[] p3)
		{
			// Float and int overload of ToDIBRect, marshalled exactly like the float and int
			// overload of ToDIBPoint.
			const string __id = "ToDIBRect.(FI[F[F)V";
			IntPtr native_p2 = JNIEnv.NewArray (p2);
			IntPtr native_p3 = JNIEnv.NewArray (p3);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1);
				__args [2] = new JniArgumentValue (native_p2);
				__args [3] = new JniArgumentValue (native_p3);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				// The two arrays are copied back in parameter order, p2 then p3, each followed by
				// release of its local reference.
				if (p2 != null) {
					JNIEnv.CopyArray (native_p2, p2);
					JNIEnv.DeleteLocalRef (native_p2);
				}
				if (p3 != null) {
					JNIEnv.CopyArray (native_p3, p3);
					JNIEnv.DeleteLocalRef (native_p3);
				}
				global::System.GC.KeepAlive (p2);
				global::System.GC.KeepAlive (p3);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/method[@name='ToPDFPoint' and count(parameter)=3 and parameter[1][@type='com.lormevik.pdf.Matrix'] and parameter[2][@type='float[]'] and parameter[3][@type='float[]']]"
		[Register ("ToPDFPoint", "(Lcom/lormevik/pdf/Matrix;[F[F)V", "")]
		public static unsafe void ToPDFPoint (global::Com.Lormevik.Pdf.Matrix p0, float[] p1, float[] p2)
		{
			// Matrix overload of ToPDFPoint. It follows the same in-out array handling as
			// ToDIBPoint, with the Java name ToPDFPoint in the id.
			const string __id = "ToPDFPoint.(Lcom/lormevik/pdf/Matrix;[F[F)V";
			IntPtr native_p1 = JNIEnv.NewArray (p1);
			IntPtr native_p2 = JNIEnv.NewArray (p2);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (native_p1);
				__args [2] = new JniArgumentValue (native_p2);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				// After the call, p1 holds whatever the Java array held, not its original input.
				if (p1 != null) {
					JNIEnv.CopyArray (native_p1, p1);
					JNIEnv.DeleteLocalRef (native_p1);
				}
				if (p2 != null) {
					JNIEnv.CopyArray (native_p2, p2);
					JNIEnv.DeleteLocalRef (native_p2);
				}
				global::System.GC.KeepAlive (p0);
				global::System.GC.KeepAlive (p1);
				global::System.GC.KeepAlive (p2);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/method[@name='ToPDFPoint' and count(parameter)=4 and parameter[1][@type='float'] and parameter[2][@type='int'] and parameter[3][@type='float[]'] and parameter[4][@type='float[]']]"
		[Register ("ToPDFPoint", "(FI[F[F)V", "")]
		public static unsafe void ToPDFPoint (float p0, int p1, float[] p2, float[] p3)
		{
			// Float and int overload of ToPDFPoint; the argument order in the block must follow
			// (FI[F[F)V.
			const string __id = "ToPDFPoint.(FI[F[F)V";
			IntPtr native_p2 = JNIEnv.NewArray (p2);
			IntPtr native_p3 = JNIEnv.NewArray (p3);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1);
				__args [2] = new JniArgumentValue (native_p2);
				__args [3] = new JniArgumentValue (native_p3);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				// Copy-back into p2 runs in finally, so the caller's array is updated even if Java
				// throws partway through.
				if (p2 != null) {
					JNIEnv.CopyArray (native_p2, p2);
					JNIEnv.DeleteLocalRef (native_p2);
				}
				if (p3 != null) {
					JNIEnv.CopyArray (native_p3, p3);
					JNIEnv.DeleteLocalRef (native_p3);
				}
				global::System.GC.KeepAlive (p2);
				global::System.GC.KeepAlive (p3);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/method[@name='ToPDFRect' and count(parameter)=3 and parameter[1][@type='com.lormevik.pdf.Matrix'] and parameter[2][@type='float[]'] and parameter[3][@type='float[]']]"
		[Register ("ToPDFRect", "(Lcom/lormevik/pdf/Matrix;[F[F)V", "")]
		public static unsafe void ToPDFRect (global::Com.Lormevik.Pdf.Matrix p0, float[] p1, float[] p2)
		{
			// Matrix overload of ToPDFRect, with the same two-array copy-out and copy-back
			// handling as the other Matrix overloads.
			const string __id = "ToPDFRect.(Lcom/lormevik/pdf/Matrix;[F[F)V";
			IntPtr native_p1 = JNIEnv.NewArray (p1);
			IntPtr native_p2 = JNIEnv.NewArray (p2);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (native_p1);
				__args [2] = new JniArgumentValue (native_p2);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				// The p1 array is refreshed from Java, then its local reference is freed.
				if (p1 != null) {
					JNIEnv.CopyArray (native_p1, p1);
					JNIEnv.DeleteLocalRef (native_p1);
				}
				if (p2 != null) {
					JNIEnv.CopyArray (native_p2, p2);
					JNIEnv.DeleteLocalRef (native_p2);
				}
				global::System.GC.KeepAlive (p0);
				global::System.GC.KeepAlive (p1);
				global::System.GC.KeepAlive (p2);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/method[@name='ToPDFRect' and count(parameter)=4 and parameter[1][@type='float'] and parameter[2][@type='int'] and parameter[3][@type='float[]'] and parameter[4][@type='float[]']]"
		[Register ("ToPDFRect", "(FI[F[F)V", "")]
		public static unsafe void ToPDFRect (float p0, int p1, float[] p2, float[] p3)
		{
			// Float and int overload of ToPDFRect; it is the last of the overloads that copy
			// arrays back.
			const string __id = "ToPDFRect.(FI[F[F)V";
			IntPtr native_p2 = JNIEnv.NewArray (p2);
			IntPtr native_p3 = JNIEnv.NewArray (p3);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1);
				__args [2] = new JniArgumentValue (native_p2);
				__args [3] = new JniArgumentValue (native_p3);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				// The p2 and p3 arrays are copied back and released one after the other; a null
				// array is left alone.
				if (p2 != null) {
					JNIEnv.CopyArray (native_p2, p2);
					JNIEnv.DeleteLocalRef (native_p2);
				}
				if (p3 != null) {
					JNIEnv.CopyArray (native_p3, p3);
					JNIEnv.DeleteLocalRef (native_p3);
				}
				global::System.GC.KeepAlive (p2);
				global::System.GC.KeepAlive (p3);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/method[@name='default_config' and count(parameter)=0]"
		[Register ("default_config", "()V", "")]
		public static unsafe void Default_config ()
		{
			// The managed name Default_config keeps the underscore of the Java method
			// `default_config`, and the id must use the Java spelling.
			const string __id = "default_config.()V";
			try {
				// No arguments, so the argument pointer is null; any state it changes lives in
				// Java.
				_members.StaticMethods.InvokeVoidMethod (__id, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/method[@name='drawAnnotIcon' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='android.graphics.Bitmap']]"
		[Register ("drawAnnotIcon", "(IILandroid/graphics/Bitmap;)Z", "")]
		public static unsafe bool DrawAnnotIcon (int p0, int p1, global::Android.Graphics.Bitmap p2)
		{
			// Signature: two ints and a Bitmap, returning a Java boolean.
			const string __id = "drawAnnotIcon.(IILandroid/graphics/Bitmap;)Z";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1);
				// A null Bitmap goes to Java as null. The wrapper is kept alive in finally until
				// the call returns.
				__args [2] = new JniArgumentValue (p2 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p2).Handle);
				// The boolean result comes straight from Java; callers decide what a false result
				// means.
				var __rm = _members.StaticMethods.InvokeBooleanMethod (__id, __args);
				return __rm;
			} finally {
				global::System.GC.KeepAlive (p2);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/method[@name='hideAnnots' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("hideAnnots", "(Z)V", "")]
		public static unsafe void HideAnnots (bool p0)
		{
			// Signature: one Java boolean, returning void.
			const string __id = "hideAnnots.(Z)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The C# bool is passed as a JNI jboolean.
				__args [0] = new JniArgumentValue (p0);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/method[@name='setAnnotTransparency' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("setAnnotTransparency", "(I)V", "")]
		public static unsafe void SetAnnotTransparency (int p0)
		{
			// Signature: one int, returning void. Unlike the GAnnotTransparency setter, this runs
			// Java code.
			const string __id = "setAnnotTransparency.(I)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Global']/method[@name='sqrtf' and count(parameter)=1 and parameter[1][@type='float']]"
		[Register ("sqrtf", "(F)F", "")]
		public static unsafe float Sqrtf (float p0)
		{
			// Signature: one float, returning a float.
			const string __id = "sqrtf.(F)F";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				// InvokeSingleMethod returns the Java float as a C# float. The work is done by the
				// Java method, so each call costs a JNI round trip rather than a local
				// computation.
				var __rm = _members.StaticMethods.InvokeSingleMethod (__id, __args);
				return __rm;
			} finally {
			}
		}
	}
}
