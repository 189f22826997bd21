using System;

namespace Obnevio.Mobile.Core.Util
{
    /// <summary>
    /// Sun times of one day at one place, in the local time TwilightUtil was given.
    /// </summary>
    public class SunAndMoonData
    {
        public DateTime SunRise { get; set; }

        public DateTime SunSet { get; set; }
    }
}
