// Stands in for Mono.Android's Android.Runtime.ResourceIdManager (updates library resource ids at start).
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        static bool idsUpdated;

        /// <summary>The ids of a library's Resource class are already final here; this only records the call.</summary>
        public static void UpdateIdValues ()
        {
            idsUpdated = true;
        }
    }
}
