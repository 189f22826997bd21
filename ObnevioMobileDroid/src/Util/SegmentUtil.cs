/*
 * Stamps each screen event with the last recorded screen size before passing it to the base class.
 */
using Obnevio.Mobile.Core.Util;
using System.Collections.Generic;

namespace Obnevio.Mobile.Droid.Util
{
    class SegmentUtil : BaseSegmentUtil, ISegmentUtil
    {
        private static int _height;
        private static int _width;

        public override void Screen(string userId, string screenName, IDictionary<string, object> dict)
        {
            // Values are 0 until RecordScreenDimension runs; Add rejects keys already in dict.
            dict.Add("Height", _height);
            dict.Add("Width", _width);
            base.Screen(userId, screenName, dict);
        }

        public void RecordScreenDimension(int height, int width)
        {
            _height = height;
            _width = width;
        }
    }
}
