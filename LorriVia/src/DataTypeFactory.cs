using System;
using System.Collections.Generic;
using TalbeNixCommon;

using IDataTypeFactoryActual = TalbeNixCommon.IDataTypeFactory;

namespace LorriVia
{
    public sealed class DataTypeFactory : IDataTypeFactoryActual
    {
        public IByteArray CreateByteArray(int initialLength)
        {
            if (initialLength < 0)
            {
                throw new ArgumentOutOfRangeException("initialLength", "Initial byte array length must be non-negative.");
            }
            
            return new ByteArray(initialLength);
        }
        
        public IByteArray CreateByteArrayFromData(byte[] data)
        {
            // Check for null reference exception.
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
        
            // Data is copied twice: into the native buffer here, and once before from the caller.
            ByteArray result = new ByteArray(data.Length);
            
            // NOTE: This method could be optimized by replacing the double copy with a single copy.
            result.Write(0, data, 0, data.Length);
            
            return result;
        }

        /// <summary>
        /// Coordinates are four points as x,y pairs, eight values in all; NaN or infinity is
        /// rejected before reaching native code.
        /// </summary>
        public IQuad CreateQuad(double[] arrCoords)
        {
            // Check for null reference
            if (arrCoords == null)
            {
                throw new ArgumentNullException("arrCoords");
            }

            // Expect specifically 8 values:
            if (arrCoords.Length != 8)
            {
                throw new ArgumentException("Expects 8 values representing 4 coordinate points.", "arrCoords");
            }

            // We know we have exactly 8 values, loop through and ensure none is non-finite.
            for (int i = 0; i < 8; i++)
            {
                double current = arrCoords[i];
                
                if ( (Double.IsInfinity(current)) || (Double.IsNaN(current)) )
                {
                    throw new NotFiniteNumberException("arrCoords[" + i + "] is non-finite.", current);
                }
            }

            // If we make it here, we know it's all OK.
            return new Quad(arrCoords);
        }

        public IQuadArray CreateQuadArray()
        {
            return new LorriVia.QuadArray();
        }

        public IQuadArray CreateQuadArrayFromCollection<T>(IEnumerable<T> quadCollection) where T : IQuad
        {
            QuadArray result = new LorriVia.QuadArray();

            // On any failure the partly built array is disposed and the original exception is
            // rethrown, so no native memory leaks.
            try
            {
                foreach (var iterator in quadCollection )
                {
                    // Make sure we have our concrete type. If we don't break out.
                    IQuad current = iterator;

                    Quad check = ValidationUtility.ThrowIfQuadCastFailure(current);

                    // Add check to our result list.
                    result.Add(check);
                }
            }
            catch
            {
                // Cleanup result if conversion/adding failed.
                result.Dispose();

                throw;
            }

            return result;
        }
    }
}
