// Stands in for MvvmCross 6.4: MvvmCross.ViewModels.MvxBundle (namespace MvvmCross.ViewModels).
using System.Collections.Generic;

namespace MvvmCross.ViewModels
{
    /// <summary>
    /// String key/value pairs passed with a navigation (presentation values) or kept as saved state.
    /// </summary>
    public class MvxBundle : IMvxBundle
    {
        public MvxBundle()
            : this(new Dictionary<string, string>())
        {
        }

        public MvxBundle(IDictionary<string, string> data)
        {
            Data = data ?? new Dictionary<string, string>();
        }

        public IDictionary<string, string> Data { get; private set; }
    }
}
