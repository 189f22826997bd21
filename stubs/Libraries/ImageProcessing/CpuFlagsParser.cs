// Stands in for the maker's ImageProcessing library (not served): reads one CPU flags line of
// /proc/cpuinfo ("flags" on x86, "features" on ARM) and records which of the asked features the
// CPU has.
using System;
using System.Linq;

namespace ImageProcessing
{
    public class CpuFlagsParser
    {
        public CpuFlagsParser(HardwareFeatureInfo info, string key, string[] features)
        {
            var flags = info.CpuInfo
                .Where(e => string.Equals(e.Key, key, StringComparison.OrdinalIgnoreCase))
                .SelectMany(e => e.Value.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
            foreach (var flag in flags.Intersect(features ?? new string[0], StringComparer.OrdinalIgnoreCase))
            {
                info.FoundCpuFeatures.Add(flag);
            }
        }
    }
}
