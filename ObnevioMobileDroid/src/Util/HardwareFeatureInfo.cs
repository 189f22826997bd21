using System.IO;

namespace Obnevio.Mobile.Droid.Util
{
    /// <summary>
    /// The kernel's description of the device hardware, read once from /proc/cpuinfo and
    /// /proc/meminfo. A file that cannot be read gives an empty text.
    /// </summary>
    public class HardwareFeatureInfo
    {
        private const string CpuInfoPath = "/proc/cpuinfo";
        private const string MemInfoPath = "/proc/meminfo";

        public HardwareFeatureInfo()
        {
            CpuInfo = ReadOrEmpty(CpuInfoPath);
            MemInfo = ReadOrEmpty(MemInfoPath);
        }

        /// <summary>
        /// Lines of "key : value", one block per processor.
        /// </summary>
        public string CpuInfo { get; private set; }

        /// <summary>
        /// Lines of "key:   value kB".
        /// </summary>
        public string MemInfo { get; private set; }

        private static string ReadOrEmpty(string path)
        {
            try
            {
                return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
            }
            catch (IOException)
            {
                return string.Empty;
            }
            catch (System.UnauthorizedAccessException)
            {
                return string.Empty;
            }
        }
    }
}
