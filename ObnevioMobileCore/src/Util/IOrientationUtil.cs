/*
 * Orientation tracking that can be probed, enabled and disabled, with changes delivered as an int
 * through OrientationChange.
 */
using System;

namespace Obnevio.Mobile.Core.Util
{
    public interface IOrientationUtil
    {
        bool CanDetectOrientation();
        void Disable();
        void Enable();
        event Action<int> OrientationChange;
    }
}
