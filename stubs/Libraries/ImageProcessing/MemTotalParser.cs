// Stands in for the maker's ImageProcessing library (not served): the device's total RAM from the
// MemTotal line of /proc/meminfo.
using System;
using System.Linq;

namespace ImageProcessing
{
    public class MemTotalParser
    {
        public MemTotalParser(HardwareFeatureInfo info)
        {
            // The line reads e.g. "MemTotal: 3867644 kB".
            var value = info.MemInfo.Where(e => e.Key == "MemTotal").Select(e => e.Value).FirstOrDefault();
            if (value == null)
            {
                throw new InvalidOperationException("MemTotal is not available.");
            }
            var parts = value.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            long amount = long.Parse(parts[0]);
            string unit = parts.Length > 1 ? parts[1].ToLowerInvariant() : "b";
            MemTotalBytes = unit == "kb" ? amount * 1024 : unit == "mb" ? amount * 1024 * 1024 : amount;
        }

        /// <summary>
        /// Total RAM in bytes.
        /// </summary>
        public long MemTotalBytes { get; }
    }
}
