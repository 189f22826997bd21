/*
 * Map cluster item with position, title, count and a highlight flag, raising property change
 * notifications.
 */
using System.ComponentModel;

namespace Obnevio.Mobile.Core.ViewModel
{
    public interface IClusterViewModel : INotifyPropertyChanged
    {
        bool Highlighted { get; set; }
        double Latitude { get; }
        double Longitude { get; }
        string Title { get; }
        int Count { get; }
    }
}
