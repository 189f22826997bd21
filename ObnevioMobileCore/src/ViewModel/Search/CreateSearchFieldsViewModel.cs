/*
 * Backs a screen that shows the field entries of the search being built and lets the user add or
 * remove supplemental fields. Every property reads straight through to the search manager's
 * current playground, which is resolved from the IoC container on each access. The screen
 * therefore shows and edits whichever playground that manager holds at the time. The choose
 * command opens a dialog seeded with the current supplemental fields and applies the returned
 * changes to the playground's own collection.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Obnevio.Mobile.Core.ViewModel.Search
{
    /// <summary>
    /// Create search fields viewmodel.
    /// </summary>
    public class CreateSearchFieldsViewModel : ContentViewModel
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="navigationService">MvvmCross navigation service.</param>.
        public CreateSearchFieldsViewModel(IMvxNavigationService navigationService = null) : base(navigationService) { }

        public override void Prepare() { }

        public override async Task Initialize()
        {
            await base.Initialize();
        }

        /// <summary>
        /// Resolved on each read rather than cached, so a playground swapped in the search manager
        /// is picked up without rebuilding this view model.
        /// </summary>
        private SearchPlayground CurrentSearchPlayground
        {
            get
            {
                return Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground;
            }
        }

        public string Title
        {
            get
            {
                return Strings.UI_FIELDS;
            }
        }

        /// <summary>
        /// Both conditions must hold: a template search that is flagged but has an ID of 0 or below
        /// keeps the template fields hidden.
        /// </summary>
        public bool ShowTemplateFields => CurrentSearchPlayground.HasTemplateSearch && CurrentSearchPlayground.TemplateSearchId > 0;

        public ObservableCollection<FieldSearchEntry> TemplateFieldSearchEntries => CurrentSearchPlayground.TemplateFieldSearchEntries;

        public ObservableCollection<FieldSearchEntry> SupplementalFieldSearchEntries => CurrentSearchPlayground.SupplementalFieldSearchEntries;

        public string ChooseFieldsString => Strings.UI_CHOOSE_FIELDS;

        /// <summary>
        /// A new command is built on each read. Additions are applied before removals. A field is
        /// added without checking whether an entry for it already exists, and each removed ID drops
        /// only the first entry with that ID.
        /// </summary>
        public ICommand ChooseFieldsCommand => new MvxCommand(() =>
        {
            DialogViewPresenter.ShowDialog(new AddRemoveFieldsDialogViewModel(SupplementalFieldSearchEntries.Select(entry => entry.Field).ToList()), result =>
            {
                if (result.IsCanceled) return;
                if (result.AddFields.Count > 0 || result.RemoveFields.Count > 0)
                {
                    foreach (var addField in result.AddFields)
                    {
                        FieldInfo addFieldInfo = Mvx.IoCProvider.Resolve<IFieldManager>().GetFieldInfo(addField);
                        SupplementalFieldSearchEntries.Add(new FieldSearchEntry(addFieldInfo));
                    }

                    foreach (int removeField in result.RemoveFields)
                    {
                        FieldSearchEntry entryToRemove = SupplementalFieldSearchEntries.FirstOrDefault(entry => entry.Field.ID == removeField);

                        if (entryToRemove != null)
                        {
                            SupplementalFieldSearchEntries.Remove(entryToRemove);
                        }
                    }
                }
            });
        });
    }
}
