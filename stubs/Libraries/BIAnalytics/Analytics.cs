// Stands in for BIAnalytics' Analytics entry point (a Segment-style analytics client that sends
// tracked events and screens to an analytics service). Plain stand-in: Initialize creates the
// client, which keeps nothing and sends nothing.
namespace BIAnalytics
{
    public static class Analytics
    {
        /// <summary>
        /// The client made by the last Initialize; null until Initialize is called.
        /// </summary>
        public static Client Client { get; private set; }

        public static void Initialize(string writeKey, string environment)
        {
            Client = new Client(writeKey, environment);
        }
    }
}
