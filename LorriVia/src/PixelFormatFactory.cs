/*
 * Builds lookup tables that map OpenCV depth and type codes, and their names, to shared PixelDepth
 * and PixelFormat objects, asking the native library for every code. The constructor fills the
 * depth tables first, then builds one format per depth and channel count, then points the friendly
 * names at existing canonical formats. After that, the lookups read only these tables, except the
 * channel-based ones, which also ask the native library to compose a type code. Lookups that use
 * the dictionary indexer throw KeyNotFoundException on an unknown key, while the Validate methods
 * only test membership.
 */
using System;
using System.Collections.Generic;
using TalbeNixCommon;

namespace LorriVia
{
    /// <summary>
    /// Factory for <see cref="PixelDepth"/> and <see cref="PixelFormat"/> instances.
    /// </summary>
    public sealed class PixelFormatFactory : IPixelFormatFactory
    {
        /// <summary>
        /// All five tables share the same object instances. The value and canonical-name format
        /// tables each end up with 7 depths times 4 channels, which is 28 entries.
        /// </summary>
        private readonly Dictionary<int, PixelDepth> m_pixelDepthByValue = new Dictionary<int, PixelDepth>();
        private readonly Dictionary<string, PixelDepth> m_pixelDepthByName = new Dictionary<string, PixelDepth>();
        private readonly Dictionary<int, PixelFormat> m_pixelFormatByValue = new Dictionary<int, PixelFormat>();
        private readonly Dictionary<string, PixelFormat> m_pixelFormatByName = new Dictionary<string, PixelFormat>();
        private readonly Dictionary<string, PixelFormat> m_pixelFormatByFriendlyName = new Dictionary<string, PixelFormat>();

        
        
        /// <summary>
        /// Initialize a new instance of <see cref="PixelFormatFactory"/>.
        /// 
        /// <para>Caches all depth and format objects for later retrieval.</para>
        /// </summary>
        public PixelFormatFactory()
        {
            foreach (var depthName in m_pixelDepthNames)
            {
                // A negative native result throws here. A duplicate code or name would make Add
                // throw and stop construction.
                int cvDepth = GetCvDepthFromNameElseThrow(depthName);
                PixelDepth pd = new PixelDepth(cvDepth, depthName);
                m_pixelDepthByValue.Add(cvDepth, pd);
                m_pixelDepthByName.Add(depthName, pd);
            }

            foreach (var pd in m_pixelDepthByValue.Values)
            {
                // Channels run from 1 to m_maxChannels. For example, depth "8U" with 3 channels
                // produces the format name "8UC3".
                for (int channels = 1; channels <= m_maxChannels; ++channels)
                {
                    int cvType = GetCvTypeFromDepthChannelsElseThrow(pd.CvDepth, channels);
                    string formatName = pd.Name + "C" + channels;
                    PixelFormat pf = new PixelFormat(cvType, pd, channels, formatName);
                    m_pixelFormatByValue.Add(cvType, pf);
                    m_pixelFormatByName.Add(formatName, pf);
                }
            }

            
            
            // Alias odd names to canonical names.
            foreach (var arrMapping in m_pixelFormatFriendToCanonicalName)
            {
                // Each mapping is a pair of friendly name then canonical name. For example,
                // "Bgr24" resolves to the "8UC3" format built above.
                string friendlyName = arrMapping[0];
                string canonicalName = arrMapping[1];

                // The indexer throws unless the canonical name was built above, so every alias
                // target must be a depth name plus a channel count from 1 to 4.
                PixelFormat pixFmt = m_pixelFormatByName[canonicalName];
                m_pixelFormatByFriendlyName.Add(friendlyName, pixFmt);
            }
        }

        
        /// <inheritdoc />
        public PixelDepth GetPixelDepthByName(string depthName)
        {
            return m_pixelDepthByName[depthName];
        }


        /// <inheritdoc />
        public PixelDepth GetPixelDepthByValue(int cvDepth)
        {
            return m_pixelDepthByValue[cvDepth];
        }

        
        /// <inheritdoc />
        public PixelFormat GetPixelFormatByName(string formatName)
        {
            PixelFormat rval;
            // Friendly names are checked before canonical names. A name found in neither table
            // throws KeyNotFoundException.
            if (m_pixelFormatByFriendlyName.TryGetValue(formatName, out rval))
                return rval;

            return m_pixelFormatByName[formatName];
        }
        
        
        /// <inheritdoc />
        public PixelFormat GetPixelFormatByValue(int cvType)
        {
            return m_pixelFormatByValue[cvType];
        }
        
        
        /// <inheritdoc />
        public PixelFormat GetPixelFormatByDepthChannels(int cvDepth, int channels)
        {
            // The code is composed natively rather than looked up. A combination outside the built
            // set throws, either from the negative-result check or from the dictionary indexer.
            int cvType = GetCvTypeFromDepthChannelsElseThrow(cvDepth, channels);
            return m_pixelFormatByValue[cvType];
        }
        
        
        /// <inheritdoc />
        public PixelFormat GetPixelFormatByDepthNameChannels(string depthName, int channels)
        {
            PixelDepth pd = m_pixelDepthByName[depthName];
            int cvType = GetCvTypeFromDepthChannelsElseThrow(pd.CvDepth, channels);
            return m_pixelFormatByValue[cvType];
        }
        
        
        /// <inheritdoc />
        public bool ValidatePixelDepthName(string depthName)
        {
            return m_pixelDepthByName.ContainsKey(depthName);
        }
        
        
        /// <inheritdoc />
        public bool ValidatePixelDepthValue(int cvDepth)
        {
            return m_pixelDepthByValue.ContainsKey(cvDepth);
        }
        
        
        /// <inheritdoc />
        public bool ValidatePixelFormatName(string formatName)
        {
            // A name counts as valid under either a canonical or a friendly spelling, matching
            // what GetPixelFormatByName accepts.
            return m_pixelFormatByName.ContainsKey(formatName) || m_pixelFormatByFriendlyName.ContainsKey(formatName);
        }
        
        
        /// <inheritdoc />
        public bool ValidatePixelFormatValue(int cvType)
        {
            return m_pixelFormatByValue.ContainsKey(cvType);
        }
        

        #region Private members

        private int GetCvDepthFromNameElseThrow(string depthName)
        {
            int depthResult = NativeMethods.GetCvDepthFromName(depthName);
            // A negative result marks a failed native lookup. It is turned into an exception so
            // that no invalid code enters the tables.
            if (depthResult < 0)
            {
                throw new Exception("Native library returns invalid value for OpenCV pixel depth name lookup."
                    + " (Name: " + depthName + ", Result: " + depthResult + ")");
            }
            return depthResult;
        }

        private int GetCvTypeFromDepthChannelsElseThrow(int cvDepth, int channels)
        {
            int typeResult = NativeMethods.GetCvTypeFromDepthChannels(cvDepth, channels);
            // A negative type code is rejected the same way, before any caller uses it as a
            // dictionary key.
            if (typeResult < 0)
            {
                throw new Exception("Native library returns invalid value for OpenCV pixel format lookup."
                    + " (Depth: " + cvDepth + ", Channels: " + channels  + ", Result: " + typeResult + ")");
            }
            return typeResult;
        }
        
        #endregion

        
        #region Private data
        
        /// <summary>
        /// The order of these names sets the order in which depths are added. Together with
        /// m_maxChannels, they fix which formats exist at all.
        /// </summary>
        private static readonly string[] m_pixelDepthNames = new[] { "8U", "8S", "16U", "16S", "32S", "32F", "64F" };
        private static readonly string[][] m_pixelFormatFriendToCanonicalName = new[] {
            new[] { "Gray8", "8UC1" }, new[] { "Bgr24", "8UC3" }, new[] { "Bgra32", "8UC4" }
        };
        private static readonly int m_maxChannels = 4;
        
        #endregion
    }
}
