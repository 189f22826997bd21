// Stands in for MvvmCross 6.4: MvvmCross.Plugin.Network.Rest.MvxStreamRestResponse (namespace MvvmCross.Plugin.Network.Rest).
using System.IO;

namespace MvvmCross.Plugin.Network.Rest
{
    /// <summary>
    /// A response whose body is read from Stream.
    /// </summary>
    public class MvxStreamRestResponse : MvxRestResponse
    {
        public Stream Stream { get; set; }
    }
}
