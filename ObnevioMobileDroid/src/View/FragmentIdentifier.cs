using Obnevio.Mobile.Droid.View.Base;
using Newtonsoft.Json;

namespace Obnevio.Mobile.Droid.View
{
    /// <summary>
    /// Pairs a fragment with its tag; only Tag is serialized, so Fragment is null after
    /// deserializing.
    /// </summary>
    public class FragmentIdentifier
    {
        /// <summary>
        /// Tag of the fragment
        /// </summary>
        public string Tag { get; set; }
        /// <summary>
        /// The Fragment identified by the tag
        /// </summary>
        [JsonIgnore]
        public BaseFragment Fragment { get; set; }
    }
}
