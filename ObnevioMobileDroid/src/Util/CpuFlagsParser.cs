using System;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.Mobile.Droid.Util
{
    /// <summary>
    /// Reads one list of CPU flags from /proc/cpuinfo ("flags" on x86, "Features" on ARM) and
    /// tells which of the wanted flags the processor lists. Keys and flags are compared without
    /// regard to case.
    /// </summary>
    public class CpuFlagsParser
    {
        public CpuFlagsParser(HardwareFeatureInfo info, string key, string[] wantedFlags)
        {
            var listed = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var lines = (info?.CpuInfo ?? string.Empty).Split('\n');
            foreach (var line in lines)
            {
                var colon = line.IndexOf(':');
                if (colon < 0 || !string.Equals(line.Substring(0, colon).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                foreach (var flag in line.Substring(colon + 1).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    listed.Add(flag.Trim());
                }
            }

            ListedFlags = listed.ToArray();
            FoundFlags = (wantedFlags ?? new string[0]).Where(listed.Contains).ToArray();
        }

        /// <summary>
        /// Every flag the processor lists under the key.
        /// </summary>
        public string[] ListedFlags { get; private set; }

        /// <summary>
        /// The wanted flags that the processor lists.
        /// </summary>
        public string[] FoundFlags { get; private set; }
    }
}
