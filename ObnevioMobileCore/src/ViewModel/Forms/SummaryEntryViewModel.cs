/*
 * Wraps one form variable entry for a summary view, turning each of its string values into a
 * SummaryValueViewModel that carries the entry's name and type, in the same order as the entry's
 * values.
 */
using System.Collections.ObjectModel;
using Obnevio.Mobile.Core.Network.Forms;

namespace Obnevio.Mobile.Core.ViewModel.Forms
{
    public class SummaryEntryViewModel
    {
        public VariableEntry Entry { get; }
        public string Name => Entry.Name;
        public ObservableCollection<SummaryValueViewModel> Values { get; set; } = new ObservableCollection<SummaryValueViewModel>();

        public SummaryEntryViewModel(VariableEntry entry)
        {
            Entry = entry;
            foreach (string value in entry.Values)
            {
                Values.Add(new SummaryValueViewModel(Name, entry.Type, value));
            }
        }
    }
}
