/*
 * Analytics contract: track a named task or a screen view for a user with a property dictionary,
 * and record screen dimensions.
 */
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Util
{
    public interface ISegmentUtil
    {
        void Track(string userId, string Task, IDictionary<string, object> dict, string accessKey);
        void Screen(string userId, string screenName, IDictionary<string, object> dict);
        void RecordScreenDimension(int height, int width);
    }
}
