/*
 * Exposes a SlidingMenu and a call that toggles it.
 */
using SlidingMenuSharp;

namespace Obnevio.Mobile.Droid.View
{
    public interface IMenuOwner
    {
        SlidingMenu Menu { get; }

        void ToggleMenu();
    }
}
