// Stands in for BIAnalytics' Client (sends tracked events and screens to the analytics service).
// Plain stand-in: calls are accepted and dropped, since no analytics service is reached here.
using BIAnalytics.Model;

namespace BIAnalytics
{
    public class Client
    {
        public Client(string writeKey, string environment)
        {
            WriteKey = writeKey;
            Environment = environment;
        }

        public string WriteKey { get; private set; }

        public string Environment { get; private set; }

        public void Track(string userId, string eventName)
        {
            Track(userId, eventName, null);
        }

        public void Track(string userId, string eventName, Properties properties)
        {
        }

        public void Screen(string userId, string name, Properties properties)
        {
        }
    }
}
