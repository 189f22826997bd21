// Stands in for Mono.Android's Java.Nio buffers: Buffer, ByteBuffer, IntBuffer, ByteOrder (fixed-size
// data buffers with a position and a limit), over managed arrays.
using System;
using Android.Runtime;

namespace Java.Nio
{
    /// <summary>
    /// Keeps data in managed arrays, with position, limit and mark tracked in Buffer.
    /// </summary>
    [Register ("java/nio/Buffer", DoNotGenerateAcw = true)]
    public abstract class Buffer : Java.Lang.Object
    {
        int position, limit, mark = -1;

        protected Buffer (int capacity)
        {
            Capacity = capacity;
            limit = capacity;
        }

        protected Buffer (IntPtr javaReference, JniHandleOwnership transfer)
            : base (javaReference, transfer)
        {
        }

        public int Capacity { get; }
        public int Position () => position;
        /// <summary>
        /// There is no range check and the mark is kept, where Java rejects a position outside 0 to
        /// limit and drops a mark past it.
        /// </summary>
        public Buffer Position (int newPosition) { position = newPosition; return this; }
        public int Limit () => limit;
        public Buffer Limit (int newLimit) { limit = newLimit; if (position > limit) position = limit; return this; }
        public int Remaining () => limit - position;
        public bool HasRemaining => position < limit;
        public Buffer Mark () { mark = position; return this; }
        /// <summary>
        /// With no mark this goes to 0, where Java throws InvalidMarkException.
        /// </summary>
        public Buffer Reset () { position = mark < 0 ? 0 : mark; return this; }
        public Buffer Clear () { position = 0; limit = Capacity; mark = -1; return this; }
        public Buffer Flip () { limit = position; position = 0; mark = -1; return this; }
        public Buffer Rewind () { position = 0; mark = -1; return this; }
        public virtual bool HasArray => true;
        public virtual bool IsDirect => false;

        internal int Next (int count)
        {
            // Reads past the limit also throw BufferOverflowException here, where Java throws
            // BufferUnderflowException.
            if (position + count > limit)
                throw new BufferOverflowException ();
            int at = position;
            position += count;
            return at;
        }
    }

    [Register ("java/nio/ByteOrder", DoNotGenerateAcw = true)]
    public sealed class ByteOrder : Java.Lang.Object
    {
        public static readonly ByteOrder BigEndian = new ByteOrder ();
        public static readonly ByteOrder LittleEndian = new ByteOrder ();
        public static ByteOrder NativeOrder () => BitConverter.IsLittleEndian ? LittleEndian : BigEndian;
    }

    [Register ("java/nio/ByteBuffer", DoNotGenerateAcw = true)]
    public class ByteBuffer : Buffer
    {
        readonly byte[] data;
        ByteOrder order = ByteOrder.BigEndian;

        ByteBuffer (byte[] data)
            : base (data.Length)
        {
            this.data = data;
        }

        public static ByteBuffer Allocate (int capacity) => new ByteBuffer (new byte [capacity]);
        /// <summary>
        /// Gives a plain heap buffer whose IsDirect is false, unlike Java.
        /// </summary>
        public static ByteBuffer AllocateDirect (int capacity) => Allocate (capacity);
        public static ByteBuffer Wrap (byte[] array) => new ByteBuffer (array);

        public byte[] ToArray () => (byte[]) data.Clone ();
        public byte[] Array () => data;
        public ByteOrder Order () => order;
        public ByteBuffer Order (ByteOrder byteOrder) { order = byteOrder; return this; }
        public sbyte Get () => (sbyte) data [Next (1)];
        public sbyte Get (int index) => (sbyte) data [index];
        public ByteBuffer Get (byte[] dst) { System.Array.Copy (data, Next (dst.Length), dst, 0, dst.Length); return this; }
        public ByteBuffer Put (sbyte b) { data [Next (1)] = (byte) b; return this; }
        public ByteBuffer Put (byte[] src) { System.Array.Copy (src, 0, data, Next (src.Length), src.Length); return this; }
        public ByteBuffer Put (ByteBuffer src) { while (src.HasRemaining) Put (src.Get ()); return this; }

        public int GetInt ()
        {
            int at = Next (4);
            return order == ByteOrder.BigEndian
                ? (data [at] << 24) | (data [at + 1] << 16) | (data [at + 2] << 8) | data [at + 3]
                : (data [at + 3] << 24) | (data [at + 2] << 16) | (data [at + 1] << 8) | data [at];
        }

        public ByteBuffer PutInt (int value)
        {
            int at = Next (4);
            for (int i = 0; i < 4; i++)
                data [at + (order == ByteOrder.BigEndian ? i : 3 - i)] = (byte) (value >> (24 - 8 * i));
            return this;
        }

        /// <summary>
        /// Returns a new empty buffer that shares nothing with this one, where Java returns a view
        /// over the same bytes.
        /// </summary>
        public IntBuffer AsIntBuffer () => IntBuffer.Allocate (Remaining () / 4);
    }

    [Register ("java/nio/IntBuffer", DoNotGenerateAcw = true)]
    public class IntBuffer : Buffer
    {
        readonly int[] data;

        IntBuffer (int[] data)
            : base (data.Length)
        {
            this.data = data;
        }

        public static IntBuffer Allocate (int capacity) => new IntBuffer (new int [capacity]);
        public static IntBuffer Wrap (int[] array) => new IntBuffer (array);

        public int[] Array () => data;
        public int Get () => data [Next (1)];
        public int Get (int index) => data [index];
        public IntBuffer Get (int[] dst) { System.Array.Copy (data, Next (dst.Length), dst, 0, dst.Length); return this; }
        public IntBuffer Put (int i) { data [Next (1)] = i; return this; }
        public IntBuffer Put (int[] src) { System.Array.Copy (src, 0, data, Next (src.Length), src.Length); return this; }
    }

    [Register ("java/nio/BufferOverflowException", DoNotGenerateAcw = true)]
    public class BufferOverflowException : Java.Lang.RuntimeException
    {
    }
}
