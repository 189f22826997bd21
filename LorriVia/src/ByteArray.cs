/*
 * Wraps a native byte buffer behind a handle. Length asks native code each time it is read and
 * throws if the handle is zero or the native value is negative. Read, Write and CopyTo check their
 * indices against that length and against the managed array, then delegate the copy to native
 * code. GetAllBytes reads the whole buffer into a new managed array. ReleaseHandle destroys the
 * native buffer.
 */
using System;
using TalbeNixCommon;

namespace LorriVia
{
    public sealed class ByteArray : ByteArrayHandle, IByteArray
    {
        /// <summary>
        /// Every read of Length is a native call. Callers such as Write and Read pay that cost once
        /// per call.
        /// </summary>
        public int Length
        {
            get
            {
                // Naming is consistent with native interface
                int result = -1;

                GetByteArrayLengthElseThrow(base.UnsafePointer, out result);
                
                return result;
            }
        }
        
        // Constructors
        public ByteArray() : this(0) { }
        
        /// <summary>
        /// The public parameterless constructor goes through here with 0, creating an empty native
        /// buffer.
        /// </summary>
        internal ByteArray(int initialLength) : base( NativeMethods.CreateByteArray(initialLength) ) { }

        internal ByteArray(IntPtr ptr) : base(ptr) { }
    
        
        // Methods 
        public void Write(int writeStart, byte[] data, int dataStart, int count)
        {
            // Writing to native byteArray
            // NOTE: This could be optimized by including the range checks directly in the native
            // library calls rather than here in code.
            ValidationUtility.ThrowIfNativeByteArrayStartInvalid(this.Length, writeStart);
            // This checks the managed side: dataStart and count must lie within data.
            ValidationUtility.ThrowIfFixedSizeByteArrayRangeInvalid(data, dataStart, count);
            
            NativeMethods.ByteArrayWrite(base.UnsafePointer, writeStart, data, dataStart, count);
        }
        
        
        public void Read(int readStart, byte[] data, int dataStart, int count)
        {
            // Reading from native byteArray
            ValidationUtility.ThrowIfNativeByteArrayRangeInvalid(this.Length, readStart, count);
            ValidationUtility.ThrowIfFixedSizeByteArrayRangeInvalid(data, dataStart, count);
        
            NativeMethods.ByteArrayRead(base.UnsafePointer, readStart, data, dataStart, count);
        }


        public void CopyTo(int thisStart, IByteArray other, int otherStart, int count)
        {
            // The cast runs before any range check, so a foreign IByteArray fails here first.
            ByteArray otherActual = ValidationUtility.ThrowIfByteArrayCastFailure(other);
            
            ValidationUtility.ThrowIfNativeByteArrayRangeInvalid(this.Length, thisStart, count);
            ValidationUtility.ThrowIfNativeByteArrayStartInvalid(other.Length, otherStart);
            
            // Check count
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count");
            }
            
            NativeMethods.ByteArrayCopy(base.UnsafePointer, thisStart, otherActual.UnsafePointer, otherStart, count);
        }

        public byte[] GetAllBytes()
        {
            // Internal to LorriVia
            int length = 0;

            // The length is read once and used both to size the array and as the read count. A
            // length of 0 gives an empty array and a read of 0 bytes.
            GetByteArrayLengthElseThrow(base.UnsafePointer, out length );
            
            byte[] data = new byte[length];
            
            this.Read(0, data, 0, length);
            
            return data;            
        }
                
        // Destructor
        protected override void ReleaseHandle(IntPtr ptr)
        {
            NativeMethods.DestroyByteArray(ptr);
        }

        // Helper function for this class
        private static void GetByteArrayLengthElseThrow(IntPtr byteArray, out int length)
        {
            if ( byteArray == IntPtr.Zero )
            {
                throw new ObjectDisposedException("ByteArrayHandle");
            }
            
            // A negative result is treated as a native failure rather than as an empty buffer.
            length = NativeMethods.ByteArrayGetLength(byteArray);
            
            if (length < 0)
            {
                throw new Exception("Native library returns invalid value for byte array length. (Address: " + byteArray.ToInt64() + ", Result: " + length + ")");
            }        
        }
    }
}
