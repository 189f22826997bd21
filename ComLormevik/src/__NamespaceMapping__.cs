// The marshal delegate types the binding generator emits beside the bound classes, one per
// distinct JNI callback shape. The name encodes the shape: the letters before the underscore are the
// parameters (P = the JNIEnv pointer and the receiver, then L = object reference, I = int, Z = boolean,
// F = float), the letter after it is the result (V = void).
using System;

/// <summary>
/// Each delegate's parameters follow the letters of its name in order: here four floats go in and
/// nothing comes back. Despite its name, the second parameter is the Java receiver object for an
/// instance method and the Java class for a static one.
/// </summary>
delegate void _JniMarshal_PPFFFF_V (IntPtr jnienv, IntPtr klass, float p0, float p1, float p2, float p3);
delegate void _JniMarshal_PPFFF_V (IntPtr jnienv, IntPtr klass, float p0, float p1, float p2);
delegate void _JniMarshal_PPFF_V (IntPtr jnienv, IntPtr klass, float p0, float p1);
delegate bool _JniMarshal_PPFF_Z (IntPtr jnienv, IntPtr klass, float p0, float p1);
/// <summary>
/// Mixed shapes read left to right: a float and then an int go in, and an int comes back. The
/// parameter order must match the Java signature exactly.
/// </summary>
delegate int _JniMarshal_PPFI_I (IntPtr jnienv, IntPtr klass, float p0, int p1);
delegate void _JniMarshal_PPFZ_V (IntPtr jnienv, IntPtr klass, float p0, bool p1);
delegate void _JniMarshal_PPIFF_V (IntPtr jnienv, IntPtr klass, int p0, float p1, float p2);
delegate bool _JniMarshal_PPIFF_Z (IntPtr jnienv, IntPtr klass, int p0, float p1, float p2);
/// <summary>
/// An L result comes back as a raw IntPtr JNI reference, so the managed side must turn its object
/// into a handle before returning it.
/// </summary>
delegate IntPtr _JniMarshal_PPIFI_L (IntPtr jnienv, IntPtr klass, int p0, float p1, int p2);
delegate IntPtr _JniMarshal_PPIFZ_L (IntPtr jnienv, IntPtr klass, int p0, float p1, bool p2);
delegate bool _JniMarshal_PPIIFFFF_Z (IntPtr jnienv, IntPtr klass, int p0, int p1, float p2, float p3, float p4, float p5);
/// <summary>
/// Object references among the arguments, such as p2 here, also arrive as IntPtr handles that the
/// callee must wrap itself.
/// </summary>
delegate void _JniMarshal_PPIIL_V (IntPtr jnienv, IntPtr klass, int p0, int p1, IntPtr p2);
delegate int _JniMarshal_PPII_I (IntPtr jnienv, IntPtr klass, int p0, int p1);
delegate IntPtr _JniMarshal_PPII_L (IntPtr jnienv, IntPtr klass, int p0, int p1);
delegate void _JniMarshal_PPII_V (IntPtr jnienv, IntPtr klass, int p0, int p1);
delegate void _JniMarshal_PPIL_V (IntPtr jnienv, IntPtr klass, int p0, IntPtr p1);
delegate int _JniMarshal_PPI_I (IntPtr jnienv, IntPtr klass, int p0);
delegate IntPtr _JniMarshal_PPI_L (IntPtr jnienv, IntPtr klass, int p0);
delegate void _JniMarshal_PPI_V (IntPtr jnienv, IntPtr klass, int p0);
delegate bool _JniMarshal_PPI_Z (IntPtr jnienv, IntPtr klass, int p0);
/// <summary>
/// This is the longest shape: an object reference, four ints and three floats, which makes eight
/// parameters after the two fixed ones.
/// </summary>
delegate void _JniMarshal_PPLIIIIFFF_V (IntPtr jnienv, IntPtr klass, IntPtr p0, int p1, int p2, int p3, int p4, float p5, float p6, float p7);
delegate void _JniMarshal_PPLIIL_V (IntPtr jnienv, IntPtr klass, IntPtr p0, int p1, int p2, IntPtr p3);
delegate void _JniMarshal_PPLII_V (IntPtr jnienv, IntPtr klass, IntPtr p0, int p1, int p2);
delegate void _JniMarshal_PPLI_V (IntPtr jnienv, IntPtr klass, IntPtr p0, int p1);
delegate void _JniMarshal_PPLLI_V (IntPtr jnienv, IntPtr klass, IntPtr p0, IntPtr p1, int p2);
delegate void _JniMarshal_PPLLL_V (IntPtr jnienv, IntPtr klass, IntPtr p0, IntPtr p1, IntPtr p2);
delegate int _JniMarshal_PPLL_I (IntPtr jnienv, IntPtr klass, IntPtr p0, IntPtr p1);
delegate void _JniMarshal_PPLL_V (IntPtr jnienv, IntPtr klass, IntPtr p0, IntPtr p1);
delegate void _JniMarshal_PPLZZ_V (IntPtr jnienv, IntPtr klass, IntPtr p0, bool p1, bool p2);
delegate IntPtr _JniMarshal_PPL_L (IntPtr jnienv, IntPtr klass, IntPtr p0);
delegate void _JniMarshal_PPL_V (IntPtr jnienv, IntPtr klass, IntPtr p0);
delegate bool _JniMarshal_PPL_Z (IntPtr jnienv, IntPtr klass, IntPtr p0);
delegate void _JniMarshal_PPZ_V (IntPtr jnienv, IntPtr klass, bool p0);
/// <summary>
/// No letters before the underscore means no parameters beyond the environment and the receiver;
/// this one returns a float.
/// </summary>
delegate float _JniMarshal_PP_F (IntPtr jnienv, IntPtr klass);
delegate int _JniMarshal_PP_I (IntPtr jnienv, IntPtr klass);
delegate IntPtr _JniMarshal_PP_L (IntPtr jnienv, IntPtr klass);
/// <summary>
/// The bare shape, with no arguments and no result.
/// </summary>
delegate void _JniMarshal_PP_V (IntPtr jnienv, IntPtr klass);
delegate bool _JniMarshal_PP_Z (IntPtr jnienv, IntPtr klass);
