using System;
using System.Collections.Generic;
using TalbeNixCommon;

namespace LorriVia
{
    /// <summary>
    /// Encapsulates a native C++ <see cref="TalbeNixCpp::Common::QuadArray"/> object as a <see cref="IQuadArray"/>.
    /// </summary>
    public sealed class QuadArray : QuadArrayHandle, IQuadArray
    {
        /// <summary>
        /// Initialize a new instance of <see cref="QuadArray" />.
        /// </summary>
        public QuadArray()
            : base(NativeMethods.CreateQuadArray())
        {
        }
        
        
        /// <summary>
        /// Initialize a new instance of <see cref="QuadArray"/> from a native pointer.
        /// </summary>
        /// <param name="ptr">The native pointer. It is transferred into this object and will be destroyed when
        /// the garbage collector calls the destructor.</param>
        internal QuadArray(IntPtr ptr)
            : base(ptr)
        {
        }

        
        #region IQuadArray interface

        /// <summary>
        /// Gets the count of quads in this array.
        /// </summary>
        /// <value>The quad count.</value>
        public int Count { get { return NativeMethods.QuadArrayGetCount(UnsafePointer); } }
        
        
        /// <summary>
        /// Gets a quad in this array at the specified integer <paramref name="index"/>.
        /// </summary>
        /// <remarks>
        /// <para>Note that a new instance of the <see cref="Quad" /> object is returned on each call to this indexer.
        /// Although it's an indexer syntax, it's more like a function call.</para>
        /// </remarks>
        /// <param name="index">The index.</param>
        /// <returns>A new instance of a <see cref="Quad"/> object.</returns>
        /// <exception cref="IndexOutOfRangeException">Array index is out of bounds.</exception>
        public IQuad this[int index]
        {
            get
            {
                // The native count is read on every access, so the bounds check reflects the
                // array's current size.
                int count = Count;
                if (index < 0 || index >= count)
                    throw new IndexOutOfRangeException("index");

                // Each call wraps a new native pointer in a new Quad, and that Quad owns it;
                // disposing one returned Quad does not affect the others.
                return new Quad(NativeMethods.QuadArrayGetItem(UnsafePointer, index));
            }
        }
        
        
        /// <summary>
        /// Clears and deallocates all quad items in this array.
        /// </summary>
        public void Clear()
        {
            NativeMethods.QuadArrayClear(UnsafePointer);
        }
        
        
        /// <summary>
        /// Adds a quad to this array.
        /// </summary>
        /// <param name="quad">The quad to copy into this array.</param>
        /// <exception cref="ArgumentNullException"><paramref name="quad"/> is <c>null</c>.</exception>
        /// <exception cref="InvalidCastException"><paramref name="quad"/> is not of <see cref="Quad" /> type.</exception>
        /// <exception cref="ObjectDisposedException"><paramref name="quad"/> is disposed.</exception>
        public void Add(IQuad quad)
        {
            // This rejects null, non-Quad implementations and disposed quads before the raw
            // pointer is handed to native code.
            Quad quadImpl = ValidationUtility.ThrowIfQuadCastFailure(quad);

            // The summary says the quad is copied into the array, so the caller keeps ownership of
            // its Quad and must still dispose it.
            NativeMethods.QuadArrayAdd(UnsafePointer, quadImpl.UnsafePointer);
        }

        
        /// <summary>
        /// Converts this array instance into a list of native quad handles.
        /// </summary>
        /// <returns>List of native quad handles.</returns>
        public List<IQuad> ToList()
        {
            // The count is captured once, so the loop runs over the size the array had when ToList
            // started.
            int ct = Count;
            var rval = new List<IQuad>(ct);
            try
            {
                for (int i = 0; i < ct; ++i)
                {
                    // If this constructor throws, no wrapper exists, so only the quads already in
                    // rval need cleanup.
                    Quad next = new Quad(NativeMethods.QuadArrayGetItem(UnsafePointer, i));
                    try
                    {
                        // If Add throws, the new quad is disposed here and the exception is
                        // rethrown, so the outer handler only cleans up the list's contents.
                        rval.Add(next);
                    }
                    catch
                    {
                        next.Dispose();
                        throw;
                    }
                }
            }
            catch
            {
                // If anything throws, we need to dispose the native handles in the return value.
                // They won't be finalizable by GC unless added to the return value list.
                foreach (IQuad quad in rval)
                    if (quad != null)
                        quad.Dispose();
                
                // The exception is rethrown only after every quad already collected has been
                // disposed, so the caller receives no partly built list.
                throw;
            }
            return rval;
        }
        
        #endregion

        
        /// <inheritdoc />
        protected override void ReleaseHandle(IntPtr ptr)
        {
            NativeMethods.DestroyQuadArray(ptr);
        }
    }
}
