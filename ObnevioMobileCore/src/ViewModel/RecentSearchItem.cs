/*
 * Wraps one recent search string as a list row whose tap runs a shared command with the row itself
 * as the parameter, and does nothing when that command is missing or its CanExecute returns false.
 */
using System.Windows.Input;
using MvvmCross.Commands;

namespace Obnevio.Mobile.Core.ViewModel
{
    public class RecentSearchItem
    {
        private ICommand _itemClickCommand;

        public string SearchString { get; set; }

        public ICommand ItemClickCommand
        {
            get
            {
                // Each read builds a new wrapper around the stored command, so the bound view
                // always passes this item without needing a parameter binding of its own.
                return new MvxCommand(() =>
                {
                    if (_itemClickCommand != null && _itemClickCommand.CanExecute(this))
                    {
                        _itemClickCommand.Execute(this);
                    }
                });
            }
            set
            {
                _itemClickCommand = value;
            }
        }

        public RecentSearchItem(string searchString, ICommand itemClickCommand)
        {
            SearchString = searchString;
            ItemClickCommand = itemClickCommand;
        }
    }
}
