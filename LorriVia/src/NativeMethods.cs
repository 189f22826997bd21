using System;
using TalbeNixCommon;
using System.Runtime.InteropServices;

namespace LorriVia
{
	/// <summary>
	/// Internal P/Invoke interface with native DLL methods.
	/// <para>Note that the functions are internal, but this class is *not* marked partial because
	/// there's only actually a single version of the native API, i.e. this class is not really platform
	/// or architecture dependent. Think of it as a view of the native Android LorriVia DLL.</para>
	/// 
	/// <para>Note that despite not being derived from SafeHandle, all detour functions that pass native pointers
	/// around pass the native pointers by value (as opposed to by reference). The recipient of the pointer is implied
	/// to have ownership over the native pointer and is responsible for deallocating it.</para>
	/// </summary>
	internal static class NativeMethods
	{
		#region Bitmap

		/// <summary>
		/// Create a new bitmap from size and OpenCV format type.
		/// </summary>
		/// <param name="width">Bitmap width in pixels.</param>
		/// <param name="height">Bitmap height in pixels.</param>
		/// <param name="cvType">OpenCV type code.</param>
		/// <returns>new native bitmap as opaque pointer.</returns>
		[DllImport("LorriVia", EntryPoint="TalbeNixDll_CreateBitmap")]
		internal static extern IntPtr CreateBitmap(int width, int height, int cvType);
		
		
		/// <summary>
		/// Destroy a bitmap.
		/// </summary>
		/// <param name="bitmap">The bitmap to release.</param>
		[DllImport("LorriVia", EntryPoint="TalbeNixDll_DestroyBitmap")]
		internal static extern void DestroyBitmap(IntPtr bitmap);
		
		
		/// <summary>
		/// Get bitmap info.
		/// </summary>
		/// <param name="bitmap">The bitmap to read.</param>
		/// <param name="width">The width in pixels.</param>
		/// <param name="height">The height in pixels.</param>
		/// <param name="cvType">The OpenCV type code.</param>
		/// <param name="cvDepth">The OpenCV depth code.</param>
		/// <param name="channels">The channel count.</param>
		[DllImport("LorriVia", EntryPoint="TalbeNixDll_GetBitmapInfo")]
		internal static extern void GetBitmapInfo(IntPtr bitmap, out int width, out int height, out int cvType,
			out int cvDepth, out int channels);
		
		
		/// <summary>
		/// Convert bitmap to a new pixel format.
		/// </summary>
		/// <param name="bitmap">The bitmap to convert.</param>
		/// <param name="cvType">The new OpenCV type code.</param>
		/// <returns>A new bitmap instance.</returns>
		[DllImport("LorriVia", EntryPoint="TalbeNixDll_ConvertBitmapFormat")]
		internal static extern IntPtr ConvertBitmapFormat(IntPtr bitmap, int cvType);
		
		
		/// <summary>
		/// Crop a rectangular region of interest from a bitmap.
		/// </summary>
		/// <param name="bitmap">The bitmap to crop.</param>
		/// <param name="cropLeft">Left edge of rectangular ROI.</param>
		/// <param name="cropTop">Top edge of rectangular ROI.</param>
		/// <param name="cropWidth">Width of rectangular ROI.</param>
		/// <param name="cropHeight">Height of rectangular ROI.</param>
		/// <returns>A new bitmap instance.</returns>
		[DllImport("LorriVia", EntryPoint="TalbeNixDll_CropRect")]
		internal static extern IntPtr CropBitmapRect(IntPtr bitmap, int cropLeft, int cropTop, int cropWidth, int cropHeight);

		
		/// <summary>
		/// Resize a bitmap.
		/// </summary>
		/// <param name="bitmap">Bitmap to resize.</param>
		/// <param name="newWidth">New width in pixels.</param>
		/// <param name="newHeight">New height in pixels.</param>
		/// <returns>A new bitmap instance.</returns>
		[DllImport("LorriVia", EntryPoint="TalbeNixDll_Resize")]
		internal static extern IntPtr ResizeBitmap(IntPtr bitmap, int newWidth, int newHeight);

		
		/// <summary>
		/// Rotate a bitmap by a multiple of 90 degrees. Any integer value is permitted, but only integer
		/// multiples of 90 will add new bitmaps. Other integers are taken modulus 90.
		/// </summary>
		/// <param name="bitmap">Bitmap to rotate.</param>
		/// <param name="degrees">Degrees to rotate, must be an integral multiple of 90.</param>
		/// <returns>A new bitmap instance.</returns>
		[DllImport("LorriVia", EntryPoint="TalbeNixDll_Rotate90")]
		internal static extern IntPtr Rotate90(IntPtr bitmap, int degrees);

		
		/// <summary>
		/// Perform simple grayscale threshold on a grayscale bitmap.
		/// </summary>
		/// <param name="bitmap">Bitmap to threshold.</param>
		/// <param name="grayThreshold">Threshold between 0 and 255, pixels at or below the threshold
		/// will map to 0 (zero), pixels above the threshold will map to 255.</param>
		/// <returns>An instance of the a 1-bit bitmap.</returns>
		[DllImport("LorriVia", EntryPoint = "TalbeNixDll_SimpleThreshold")]
		internal static extern IntPtr SimpleThreshold(IntPtr bitmap, int grayThreshold);
		
		#endregion


		#region Bitmap stream I/O

		/// <summary>
		/// Decode a compressed bytes array into a new bitmap.
		/// 
		/// <para>Performs content sniffing to determine file type, so bytes buffer is expected to contain a file.</para>
		/// </summary>
		/// <param name="byteArray">Bytes that make up the file.</param>
		/// <returns>New bitmap instance.</returns>
		[DllImport("LorriVia", EntryPoint = "TalbeNixDll_DecodeBitmap")]
		internal static extern IntPtr DecodeBitmap(IntPtr byteArray);

		
		/// <summary>
		/// Encode a bitmap into a JPEG file and return the raw bytes.
		/// </summary>
		/// <param name="bitmap">The bitmap to encode.</param>
		/// <returns>A byte array containing the target OpenCV macromatrix, encoded as a JPEG file.</returns>
		[DllImport("LorriVia", EntryPoint = "TalbeNixDll_EncodeBitmap")]
		internal static extern IntPtr EncodeBitmap(IntPtr bitmap);

		
		/// <summary>
		/// Encode a bitmap into a JPEG file using non-standard parameters and return the raw bytes.
		/// </summary>
		/// <param name="bitmap">The bitmap to encode.</param>
		/// <param name="paramBag">Parameter bag containing non-standard parameters</param>
		/// <returns>Byte buffer containing encoded file.</returns>
		[DllImport("LorriVia", EntryPoint = "TalbeNixDll_EncodeBitmapWithParams")]
		internal static extern IntPtr EncodeBitmapWithParams(IntPtr bitmap, IntPtr paramBag);
		
		#endregion


		#region Byte Arrays
		
		/// <summary>
		/// Create a new native byte array.
		/// </summary>
		/// <param name="length">Length of the new byte array.</param>
		/// <returns>The new native byte array.</returns>
		[DllImport("LorriVia", EntryPoint = "TalbeNixDll_CreateByteArray")]
		internal static extern IntPtr CreateByteArray(int length);
		
		
		/// <summary>
		/// Destroy a native byte array.
		/// </summary>
		/// <param name="byteArray">The native byte array to destroy.</param>
		[DllImport("LorriVia", EntryPoint = "TalbeNixDll_DestroyByteArray")]
		internal static extern void DestroyByteArray(IntPtr byteArray);
		
		
		/// <summary>
		/// Get the length of a native byte array.
		/// </summary>
		/// <param name="byteArray">The native byte array.</param>
		/// <returns>The native byte array length.</returns>
		[DllImport("LorriVia", EntryPoint = "TalbeNixDll_ByteArrayGetLength")]
		internal static extern int ByteArrayGetLength(IntPtr byteArray);
		
		
		/// <summary>
		/// Copy bytes from a C# byte array into a native byte array.
		/// </summary>
		/// <param name="byteArray">The native byte array.</param>
		/// <param name="writeStart">Start index of native byte array.</param>
		/// <param name="sourceData">Source byte array.</param>
		/// <param name="sourceStart">Source start index.</param>
		/// <param name="copyCount">Number of bytes to copy.</param>
		[DllImport("LorriVia", EntryPoint = "TalbeNixDll_ByteArrayWrite")]
		internal static extern void ByteArrayWrite(IntPtr byteArray, int writeStart,
			byte[] sourceData, int sourceStart, int copyCount);
		
		
		/// <summary>
		/// Copy bytes from a native byte array into a C# byte array.
		/// </summary>
		/// <param name="byteArray">The native byte array.</param>
		/// <param name="readStart">Start index of native byte array.</param>
		/// <param name="destData">Destination byte array (C# side).</param>
		/// <param name="destStart">Destination start index.</param>
		/// <param name="copyCount">Number of bytes to copy.</param>
		[DllImport("LorriVia", EntryPoint = "TalbeNixDll_ByteArrayRead")]
		internal static extern void ByteArrayRead(IntPtr byteArray, int readStart,
			byte[] destData, int destStart, int copyCount);
		
		
		/// <summary>
		/// Copy bytes from one native byte array into a different native byte array.
		/// </summary>
		/// <param name="sourceArray">Source byte array.</param>
		/// <param name="sourceStart">Source start index.</param>
		/// <param name="destArray">Destination byte array.</param>
		/// <param name="destStart">Destination start index.</param>
		/// <param name="copyCount">Number of bytes to copy.</param>
		[DllImport("LorriVia", EntryPoint = "TalbeNixDll_ByteArrayCopy")]
		internal static extern void ByteArrayCopy(IntPtr sourceArray, int sourceStart, IntPtr destArray, int destStart, int copyCount);
		
		#endregion
		
		
		#region Page Detection & Processing
		
		/// <summary>
		/// Detect page quad in a photo.
		/// </summary>
		/// <param name="bitmap">Photo containing a skewable page.</param>
		/// <returns>Instance of a quad.</returns>
		[DllImport("LorriVia", EntryPoint = "TalbeNixDll_FlatPageDetect")]
		internal static extern IntPtr FlatPageDetect(IntPtr bitmap);

		
		/// <summary>
		/// Transform page skew quad into a flat rectangular bitmap.
		/// </summary>
		/// <param name="bitmap">Photo containing skewable page.</param>
		/// <param name="quad">Quad detected.</param>
		/// <returns>New bitmap instance.</returns>
		[DllImport("LorriVia", EntryPoint = "TalbeNixDll_FlatPageDewarp")]
		internal static extern IntPtr FlatPageDewarp(IntPtr bitmap, IntPtr quad);
		
		#endregion
		
		
		#region Parameter bag
		
		/// <summary>
		/// Create a new instance of a parameter bag.
		/// </summary>
		/// <returns>New unmanaged parameter bag instance.</returns>
		[DllImport("LorriVia", EntryPoint = "TalbeNixDll_CreateParams")]
		internal static extern IntPtr CreateParams();
		
		
		/// <summary>
		/// Destroy a parameter bag.
		/// </summary>
		/// <param name="paramPtr">Parameter bag to destroy.</param>
		[DllImport("LorriVia", EntryPoint = "TalbeNixDll_DestroyParams")]
		internal static extern void DestroyParams(IntPtr paramPtr);

		
		/// <summary>
		/// Add a named parameter to a parameter bag.
		/// </summary>
		/// <param name="paramPtr">Parameter bag to change.</param>
		/// <param name="paramName">Name of parameter to add.</param>
		/// <param name="paramValue">String value of parameter.</param>
		[DllImport("LorriVia", EntryPoint = "TalbeNixDll_ParamsAdd")]
		internal static extern void ParamsAdd(IntPtr paramPtr, [MarshalAs(UnmanagedType.LPStr)] string paramName,
			[MarshalAs(UnmanagedType.LPStr)] string paramValue);

		
		/// <summary>
		/// Find out if parameter bag contains a named parameter.
		/// </summary>
		/// <param name="paramPtr">Parameter bag to search.</param>
		/// <param name="paramName">Name of parameter to search for.</param>
		/// <returns><c>true</c> if parameter was found, or <c>false</c> if not.</returns>
		[DllImport("LorriVia", EntryPoint = "TalbeNixDll_ParamsContains")]
		internal static extern bool ParamsContains(IntPtr paramPtr, [MarshalAs(UnmanagedType.LPStr)] string paramName);
		
		
		/// <summary>
		/// Get a parameter by name.
		/// </summary>
		/// <param name="paramPtr">Parameter bag to search.</param>
		/// <param name="paramName">Name of parameter to search for.</param>
		/// <returns>Parameter value as a string.</returns>
		[DllImport("LorriVia", EntryPoint = "TalbeNixDll_ParamsGet")]
		internal static extern IntPtr ParamsGet(IntPtr paramPtr,
			[MarshalAs(UnmanagedType.LPStr)] string paramName);
		
		
		/// <summary>
		/// Remove a named parameter from a parameter bag.
		/// </summary>
		/// <param name="paramPtr">Parameter bag to search.</param>
		/// <param name="paramName">Name of parameter to remove.</param>
		[DllImport("LorriVia", EntryPoint = "TalbeNixDll_ParamsRemove")]
		internal static extern void ParamsRemove(IntPtr paramPtr,
			[MarshalAs(UnmanagedType.LPStr)] string paramName);
		
		#endregion
		
		
		#region Pixel Format Utility
		
		/// <summary>
		/// Get the OpenCV depth code by querying its equivalent name.
		/// </summary>
		/// <param name="depthName">Depth name, such as 8U or 32F.</param>
		/// <returns>The OpenCV depth code; otherwise less than zero on error.</returns>
		[DllImport("LorriVia", EntryPoint = "TalbeNixDll_CvEnumGetDepthCodeFromName")]
		internal static extern int GetCvDepthFromName([MarshalAs(UnmanagedType.LPStr)] string depthName);
		
		
		/// <summary>
		/// Get the OpenCV type code by querying cv depth and channel count.
		/// </summary>
		/// <param name="cvDepth">The OpenCV depth, i.e. depth code.</param>
		/// <param name="channels">The channel count.</param>
		/// <returns>The OpenCV type code.</returns>
		[DllImport("LorriVia", EntryPoint = "TalbeNixDll_CvEnumComposeTypeCode")]
		internal static extern int GetCvTypeFromDepthChannels(int cvDepth, int channels);
		
		#endregion
		
		
		#region Quad
		
		/// <summary>
		/// Create a new instance of a Quad.
		/// </summary>
		/// <param name="arrCoords">Array of coordinates.</param>
		/// <returns>Quad instance.</returns>
		[DllImport("LorriVia", EntryPoint = "TalbeNixDll_CreateQuad")]
		internal static extern IntPtr CreateQuad(double[] arrCoords);
		
		
		/// <summary>
		/// Destroy a Quad instance.
		/// </summary>
		/// <param name="quad">Quad instance.</param>
		[DllImport("LorriVia", EntryPoint = "TalbeNixDll_DestroyQuad")]
		internal static extern void DestroyQuad(IntPtr quad);
		
		
		/// <summary>
		/// Get 8 point coordinates of the quad.
		/// </summary>
		/// <param name="quad">Quad instance.</param>
		/// <param name="arrCoords">Double array with length 8 to hold output.</param>
		[DllImport("LorriVia", EntryPoint = "TalbeNixDll_GetQuadCoords")]
		internal static extern void GetQuadCoords(IntPtr quad, double[] arrCoords);
		
		
		/// <summary>
		/// Determine if a quad geometrically valid, i.e. if it passes basic size and shape tests.
		/// </summary>
		/// <param name="quad">Quad instance.</param>
		/// <returns><c>true</c> if it is a valid shape quad, otherwise <c>false</c>.</returns>
		[DllImport("LorriVia", EntryPoint = "TalbeNixDll_IsQuadValid")]
		internal static extern bool IsQuadGeomValid(IntPtr quad);
		
		#endregion
		
		
		#region QuadArray
		
		/// <summary>
		/// Create a new instance of a Quad Array.
		/// </summary>
		/// <returns>Instance of a new Quad Array.</returns>
		[DllImport("LorriVia", EntryPoint = "TalbeNixDll_CreateQuadArray")]
		internal static extern IntPtr CreateQuadArray();

		
		/// <summary>
		/// Destroy a Quad Array.
		/// </summary>
		/// <param name="quadArray">Quad Array to destroy.</param>
		[DllImport("LorriVia", EntryPoint = "TalbeNixDll_DestroyQuadArray")]
		internal static extern void DestroyQuadArray(IntPtr quadArray);
		
		
		/// <summary>
		/// Clear a Quad Array of all items and deallocate all quads it contains.
		/// </summary>
		/// <param name="quadArray">Quad Array to clear.</param>
		[DllImport("LorriVia", EntryPoint = "TalbeNixDll_QuadArrayClear")]
		internal static extern void QuadArrayClear(IntPtr quadArray);
		
		/// <summary>
		/// Add a Quad to a Quad Array.
		/// </summary>
		/// <param name="quadArray">Quad Array to add to.</param>
		/// <param name="quad">Quad to copy into Quad Array.</param>
		[DllImport("LorriVia", EntryPoint = "TalbeNixDll_QuadArrayAdd")]
		internal static extern void QuadArrayAdd(IntPtr quadArray, IntPtr quad);

		
		/// <summary>
		/// Get the count of quads in a Quad Array.
		/// </summary>
		/// <param name="quadArray">Array to operate on.</param>
		/// <returns>The count of quads in the array.</returns>
		[DllImport("LorriVia", EntryPoint = "TalbeNixDll_QuadArrayGetCount")]
		internal static extern int QuadArrayGetCount(IntPtr quadArray);
		
		
		/// <summary>
		/// Get a Quad from a Quad Array by index.
		/// </summary>
		/// <param name="quadArray">Array to operate on.</param>
		/// <param name="index">Item index.</param>
		/// <returns>A new Quad instance.</returns>
		[DllImport("LorriVia", EntryPoint = "TalbeNixDll_QuadArrayGetItem")]
		internal static extern IntPtr QuadArrayGetItem(IntPtr quadArray, int index);
		
		#endregion


		#region ThresholdService
		
		/// <summary>
		/// Comparison threshold.
		/// </summary>
		/// <param name="bitmap">Bitmap to threshold.</param>
		/// <param name="thresholdSurfaceBitmap">Threshold surface bitmap, usually created with a
		/// surface threshold method.</param>
		/// <returns>A new bitmap instance.</returns>
		[DllImport("LorriVia", EntryPoint="TalbeNixDll_ComparisonThreshold")]
		internal static extern IntPtr ComparisonThreshold(IntPtr bitmap, IntPtr thresholdSurfaceBitmap);
		
		
		/// <summary>
		/// Create a threshold surface bitmap.
		/// </summary>
		/// <param name="bitmap">Bitmap to create threshold surface for.</param>
		/// <returns>A threshold surface bitmap, usually passed to threshold functions.</returns>
		[DllImport("LorriVia", EntryPoint="TalbeNixDll_ComputeThresholdSurface")]
		internal static extern IntPtr ComputeThresholdSurface(IntPtr bitmap);
		
		#endregion
	}
}
