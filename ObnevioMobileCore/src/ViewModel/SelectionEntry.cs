/*
 * Holds one selectable list item: its name, id, selected state and the command run when it is
 * chosen.
 */
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using System.Windows.Input;

namespace Obnevio.Mobile.Core.ViewModel
{
    public class SelectionEntry 
    {
        public string Name { get; set; }
        public string Id { get; set; }
        public bool IsSelected { get; set; }
        public ICommand ChooseCommand { get; set; }
        public SelectionEntry() {
        }
    }
}
