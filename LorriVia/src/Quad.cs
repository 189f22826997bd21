using System;
using TalbeNixCommon;

namespace LorriVia
{
    /// <summary>
    /// Encapsulates a native C++ <see cref="TalbeNixCpp::Common::Quad"/> object as a <see cref="IQuad"/>.
    /// </summary>
    public sealed class Quad : QuadHandle, IQuad
    {
        /// <summary>
        /// These coordinates are held in managed memory, so Coords and GetCorner read them without
        /// calling into native code.
        /// </summary>
        private double[] m_coords;
        /// <summary>
        /// Geometric validity is computed once, during construction, and is not evaluated again
        /// afterwards.
        /// </summary>
        private bool m_isGeomValid;
        
        
        /// <summary>
        /// Gets a value indicating whether this quad is geometrically valid.
        /// 
        /// <para>Quad is valid if both seams are longer than <see cref="QuadConstants.MinSeamLength" />
        /// and the corner angles are all less than <see cref="QuadConstants.MaxCornerAngleDeg" /> degrees
        /// and also greater than <see cref="QuadConstants.MinCornerAngleDeg" /> degrees.</para>
        /// 
        /// <para>If the quad is invalid, it means that it is unlikely to be a valid detection of a document region
        /// in a photo.</para>
        /// </summary>
        /// <value><c>true</c> if geometrically valid; otherwise, <c>false</c>.</value>
        public bool GeometricallyValid { get { return m_isGeomValid; } }

        
        /// <summary>
        /// Gets a copy of the internal corner coordinates.
        /// 
        /// <para>The coordinates are arranged as tx, ty, ltx, lty, lbx, lby, brx, bry, where
        /// t = top, b = bottom, l = left, r = right, x = horizontal coordinates, and y = vertical coordinates.</para>
        /// </summary>
        /// <value>An array of 8 corner coordinates starting at top-left and moving clockwise.</value>
        public double[] Coords { get { return (double[])m_coords.Clone(); } }
        
        
        /// <summary>
        ///  Initialize a new instance of <see cref="Quad"/> from coordinates.
        /// </summary>
        /// <param name="arrCoords">The coordinates, in the form tx, ty, ltx, lty, lbx, lby, brx, bry.</param>
        /// <exception cref="Exception">Native quad cannot be allocated.</exception>
        internal Quad(double[] arrCoords)
            : base(NativeMethods.CreateQuad(arrCoords))
        {
            // The caller's array is cloned, so later changes to it do not affect this quad's
            // cached coordinates.
            m_coords = (double[])arrCoords.Clone();
            // The base constructor has already stored the native handle, so UnsafePointer is
            // usable here.
            m_isGeomValid = NativeMethods.IsQuadGeomValid(UnsafePointer);
        }

        
        /// <summary>
        /// Initialize a new instance of <see cref="Quad"/> from a native pointer.
        /// </summary>
        /// <param name="ptr">The native pointer. It is transferred into this object and will be destroyed when
        /// the garbage collector calls the destructor.</param>
        internal Quad(IntPtr ptr)
            : base(ptr)
        {
            // The native call fills this array, which must have exactly 8 elements to hold four x,
            // y pairs.
            m_coords = new double[8];
            NativeMethods.GetQuadCoords(UnsafePointer, m_coords);
            m_isGeomValid = NativeMethods.IsQuadGeomValid(UnsafePointer);
        }

        
        #region IQuad interface

        /// <summary>
        /// Gets a single corner.
        /// </summary>
        /// <remarks>
        /// <para>Corners are indexed in clockwise order starting from the <paramref name="cornerIndex" />
        /// of zero (top-left corner):</para>
        /// 
        /// <para>Geometrically the corners and seams look like this:
        /// 
        /// <para>&#160;0&#160;&#124;&#160;1</para>
        /// <para>&#124;&#160;&#160;&#160;&#124;</para>
        /// <para>3&#160;&#160;2</para>
        /// 
        /// </para>
        /// </remarks>
        /// <param name="cornerIndex">The index of the corner (0-3, masked by &amp; 0x03).</param>
        /// <param name="cornerX">The corner's X (horizontal) coordinate.</param>
        /// <param name="cornerY">The corner's Y (vertical) coordinate.</param>
        public void GetCorner(int cornerIndex, out double cornerX, out double cornerY)
        {
            // Any integer maps into 0 to 3 by its low two bits, for example 5 becomes 1 and -1
            // becomes 3, so this method never reads outside the 8 coordinates.
            int wrappedCornerIndex = cornerIndex & 0x03; // Ensures it wraps on 4
            // Corner k is stored at elements 2k and 2k+1; for example, corner 2 reads elements 4
            // and 5.
            cornerX = m_coords[(wrappedCornerIndex * 2)];
            cornerY = m_coords[(wrappedCornerIndex * 2) + 1];
        }
        
        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this <see cref="IQuad"/> instance.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents this instance.</returns>
        public override string ToString()
        {
            return String.Format("Quad({0:F1}, {1:F1}, {2:F1}, {3:F1}, {4:F1}, {5:F1}, {6:F1}, {7:F1})",
                m_coords[0], m_coords[1], m_coords[2], m_coords[3],
                m_coords[4], m_coords[5], m_coords[6], m_coords[7]);
        }
        
        #endregion


        /// <inheritdoc />
        protected override void ReleaseHandle(IntPtr ptr)
        {
            // This runs once for the native pointer the handle owns, whether it is released by
            // Dispose or by finalization.
            NativeMethods.DestroyQuad(ptr);
        }
    }
}
