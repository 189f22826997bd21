using System;
using System.Globalization;

namespace Obnevio.Mobile.Droid.Util
{
    /// <summary>
    /// Reads the total RAM from the "MemTotal:" line of /proc/meminfo, which the kernel gives in
    /// kB (1024 bytes). Without that line the total is 0.
    /// </summary>
    public class MemTotalParser
    {
        public MemTotalParser(HardwareFeatureInfo info)
        {
            foreach (var line in (info?.MemInfo ?? string.Empty).Split('\n'))
            {
                if (!line.StartsWith("MemTotal:", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // "MemTotal:        3809036 kB"
                var parts = line.Substring("MemTotal:".Length).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length > 0 && long.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out var value))
                {
                    var unit = parts.Length > 1 ? parts[1].ToLowerInvariant() : "b";
                    MemTotalBytes = unit == "kb" ? value * 1024L : unit == "mb" ? value * 1024L * 1024L : value;
                }
                break;
            }
        }

        public long MemTotalBytes { get; private set; }
    }
}
