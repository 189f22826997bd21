/*
 * Implemented by items that carry a settable Expanded flag.
 */
namespace Obnevio.Mobile.Core.ViewModel
{
    public interface IExpandable
    {
        bool Expanded { get; set; }
    }
}
