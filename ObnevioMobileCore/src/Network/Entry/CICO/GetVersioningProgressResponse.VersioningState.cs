namespace Obnevio.Mobile.Core.Network.Entry.CICO
{
    public partial class GetVersioningProgressResponse
    {
        /// <summary>
        /// Values of State. NotStarted and Processing mean the versioning job is still running;
        /// Fail and Cancelled end it with ErrorMessage; any other value means it finished.
        /// </summary>
        public static class VersioningState
        {
            public const int NotStarted = 0;
            public const int Processing = 1;
            public const int Fail = 3;
            public const int Cancelled = 4;
        }
    }
}
