// Stands in for the maker's ImageProcessing library (not served): the device facts its native
// image processing needs, read from the Linux /proc files (cpuinfo and meminfo).
using System;
using System.Collections.Generic;
using System.IO;

namespace ImageProcessing
{
    public class HardwareFeatureInfo
    {
        private const string CpuInfoPath = "/proc/cpuinfo";
        private const string MemInfoPath = "/proc/meminfo";

        public HardwareFeatureInfo()
        {
            CpuInfo = ReadEntries(CpuInfoPath);
            MemInfo = ReadEntries(MemInfoPath);
        }

        /// <summary>
        /// The "name : value" lines of /proc/cpuinfo, in order (a name repeats once per core).
        /// </summary>
        internal List<KeyValuePair<string, string>> CpuInfo { get; }

        /// <summary>
        /// The "name: value" lines of /proc/meminfo.
        /// </summary>
        internal List<KeyValuePair<string, string>> MemInfo { get; }

        /// <summary>
        /// The CPU features the parsers were asked about and found.
        /// </summary>
        internal HashSet<string> FoundCpuFeatures { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// A missing file (not a Linux device) gives no entries.
        /// </summary>
        private static List<KeyValuePair<string, string>> ReadEntries(string path)
        {
            var entries = new List<KeyValuePair<string, string>>();
            if (!File.Exists(path))
            {
                return entries;
            }
            foreach (var line in File.ReadAllLines(path))
            {
                int colon = line.IndexOf(':');
                if (colon <= 0)
                {
                    continue;
                }
                entries.Add(new KeyValuePair<string, string>(line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim()));
            }
            return entries;
        }
    }
}
