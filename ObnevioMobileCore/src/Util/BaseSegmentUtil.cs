using BIAnalytics;
using BIAnalytics.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Util
{
    /// <summary>
    /// BaseSegmentUtil handles Segment Analytics.
    /// Segment Analytics collect and store data about Mobile users' action into a database.
    /// The data is used to help the development team to improve the Mobile app.
    /// We track the actions that belong to categories in SegmentTaskEnums.Category.
    /// We capture the screens defined in ScreenName class.
    /// </summary>
    public class BaseSegmentUtil
    {
        public bool Initialized { get; set; }

        public virtual void Track(string userId, string Task, IDictionary<string, object> dict, string accessKey)
        {
            // Without an access key nothing is tracked and the client is not initialised.
            if (accessKey == null)
            {
                return;
            }
            if (!Initialized)
            {
                // The first call with a key initialises the client; later keys are ignored.
                Analytics.Initialize(accessKey, "production");
                Initialized = true;
            }
            if (dict == null)
            {
                Analytics.Client.Track(userId, Task);
                return;
            }
            Properties prop = new Properties();
            if (dict != null)
            {
                // This modifies the caller's dictionary, and Add throws if "module" is already
                // present.
                dict.Add("module", "Mobile");
                foreach (KeyValuePair<string, object> entry in dict)
                {
                    prop.Add(entry.Key, entry.Value);
                }
            }
            Analytics.Client.Track(userId, Task, prop);
        }

        public virtual void Screen(string userId, string screenName, IDictionary<string, object> dict)
        {
            // Screens are dropped until a Track call has initialised the client. A null dict
            // throws.
            if (!Initialized)
            {
                return;
            }
            Properties prop = new Properties();
            foreach (KeyValuePair<string, object> entry in dict)
            {
                prop.Add(entry.Key, entry.Value);
            }
            Analytics.Client.Screen(userId, screenName, prop);
        }
    }
}
