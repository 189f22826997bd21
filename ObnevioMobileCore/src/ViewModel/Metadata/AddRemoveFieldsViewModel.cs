/*
 * Lets the user choose which fields apply to one cached metadata entry, and holds the pending
 * additions and removals until save. Initialize reads the parameter stored by Prepare, finds the
 * entry in the metadata manager's cache and builds a checkbox row for every field the field
 * manager knows. If a field download is still running, the list is built when that download
 * completes. Each row reports check changes to CheckChanged, which keeps the add and remove lists
 * as net differences from the starting state. SaveFields applies those differences, reports fields
 * the user may not write, publishes AddRemoveFieldsMessage and navigates back.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Obnevio.Mobile.Core.ViewModel.Metadata
{
    public class AddRemoveFieldsViewModelParameter
    {

        public AddRemoveFieldsViewModelParameter()
        {
        }

        public int EntryId { get; set; }
    }

    public class AddRemoveFieldsViewModel : ContentViewModel, IMvxViewModel<AddRemoveFieldsViewModelParameter>
    {
        private Model.BusinessLayer.Metadata.Fields _fields;
        private Model.BusinessLayer.Metadata.Metadata _metadata;
        private AddRemoveFieldsViewModelParameter _addRemoveFieldsViewModelParameter;

        public List<AddRemoveFieldsDialogViewModel.AddRemoveFieldViewModel> Fields { get; set; }

        private readonly List<AddRemoveFieldsDialogViewModel.AddRemoveFieldViewModel> _addFields = new List<AddRemoveFieldsDialogViewModel.AddRemoveFieldViewModel>();
        private readonly List<AddRemoveFieldsDialogViewModel.AddRemoveFieldViewModel> _removeFields = new List<AddRemoveFieldsDialogViewModel.AddRemoveFieldViewModel>();

        public AddRemoveFieldsViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        {
        }

        public void Prepare(AddRemoveFieldsViewModelParameter parameter)
        {
            this._addRemoveFieldsViewModelParameter = parameter;
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            OldInit(_addRemoveFieldsViewModelParameter);
        }

        public void OldInit(AddRemoveFieldsViewModelParameter p)
        {
            // If the cache has no entry for the id, _metadata stays null and the method returns
            // before it subscribes, so no list is built and IsLoading stays true.
            _metadata = MvvmCross.Mvx.IoCProvider.Resolve<IMetadataManager>().MetadataCache.ContainsKey(p.EntryId) ? MvvmCross.Mvx.IoCProvider.Resolve<IMetadataManager>().MetadataCache[p.EntryId] : null;

            if (_metadata == null)
            {
                return;
            }
            _fields = _metadata.Fields;

            // While a download is running, Fields stays null until the completion handler fills
            // it. The handler is subscribed in both cases, so a later download also rebuilds the
            // list.
            if (!MvvmCross.Mvx.IoCProvider.Resolve<IFieldManager>().FieldDownloadInProgress)
            {
                SyncList();
            }

            MvvmCross.Mvx.IoCProvider.Resolve<IFieldManager>().FieldDownloadComplete += Instance_FieldDownloadComplete;
        }


        /// <summary>
        /// Only a non-empty list counts as initialized, so an empty field list keeps the view in
        /// its loading state.
        /// </summary>
        public bool Initialized
        {
            get
            {
                return Fields != null && Fields.Count > 0;
            }
        }
        public bool IsLoading => !Initialized;

        public override void Dispose()
        {
            base.Dispose();
            MvvmCross.Mvx.IoCProvider.Resolve<IFieldManager>().FieldDownloadComplete -= Instance_FieldDownloadComplete;
        }

        private void Instance_FieldDownloadComplete(object sender, EventArgs e)
        {
            SyncList();
        }

        private void SyncList()
        {
            // The second row argument is true for template fields, and also for the user's geo
            // field when geo editing is disabled. The third is true for fields already in the
            // supplemental list. Every row gets CheckChanged as its callback.
            Fields = new List<AddRemoveFieldsDialogViewModel.AddRemoveFieldViewModel>(MvvmCross.Mvx.IoCProvider.Resolve<IFieldManager>().AllFields.Select(
                 x => new AddRemoveFieldsDialogViewModel.AddRemoveFieldViewModel(x,
                 (_fields.TemplateFields != null && _fields.TemplateFields.Contains(x)) ||
                 (_fields.DisableGeoEditing && x.ID == MvvmCross.Mvx.IoCProvider.Resolve<IUserSettingsManager>().GeoFieldId),
                 _fields.SupplementalFields != null && _fields.SupplementalFields.Contains(x))
                 { CheckChangedAction = CheckChanged }
             ));

            // Sorts with the row type's default comparison.
            Fields.Sort();

            // The list is replaced rather than changed in place, so bound views need these
            // notifications to refresh the loading state and the rows.
            RaisePropertyChanged(() => Initialized);
            RaisePropertyChanged(() => IsLoading);
            RaisePropertyChanged(() => Fields);
        }

        #region Binding Commands
        /// <summary>
        /// A new command object is created each time the property is read.
        /// </summary>
        public ICommand ItemClickedCommand => new MvxCommand<AddRemoveFieldsDialogViewModel.AddRemoveFieldViewModel>(ItemClicked);
        public ICommand SaveCommand => new MvxCommand(SaveFields);

        #endregion Binding Commands

        private void ItemClicked(AddRemoveFieldsDialogViewModel.AddRemoveFieldViewModel field)
        {
            // Clicks on disabled rows are ignored.
            if(!field.IsEnabled)
                return;
            field.IsChecked = !field.IsChecked;
        }

        private void SaveFields()
        {
            var add = _addFields.Select(x => x.ID).ToList();
            var remove = _removeFields.Select(x => x.ID).ToList();

            // When nothing is pending, the method returns early and neither publishes a message
            // nor navigates back.
            if (add.Count <= 0 && remove.Count <= 0)
                return;

            var permissionList = new List<FieldInfo>();
            foreach (var item in add)
            {
                var info = MvvmCross.Mvx.IoCProvider.Resolve<IFieldManager>().GetFieldInfo(item);
                var permission = true;
                // A new document is checked against write-once permission, and an existing one
                // against write permission. Denied fields are collected for the error message
                // instead of being added.
                if (_metadata.Fields.IsNewDocument)
                {
                    permission = info.CanWriteOnceField;
                }
                else
                {
                    permission = info.CanWriteField;
                }
                if (permission)
                    _metadata.AddIndependentField(item);
                else
                {
                    permissionList.Add(info);
                }
            }
            // Removals are applied without a permission check.
            foreach (var item in remove)
                _metadata.RemoveIndependentField(item);

            if (permissionList.Count > 0)
            {
                // Two denied fields give a message such as "Name, Date" followed by a newline and
                // the permission-denied text. The message is still published and the view still
                // navigates back afterwards.
                ShowError(string.Join(", ", permissionList.Select(f => f.DisplayName)) + "\n" + Strings.UI_PERMISSION_DENIED);
            }
            var msg = new AddRemoveFieldsMessage(this);
            MvvmCross.Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(msg);
            BackCommand.Execute(null);
        }

        /// <summary>
        /// Tracks net changes. Checking a field that is pending removal cancels that removal
        /// instead of queuing an add, so unchecking and rechecking a supplemental field leaves both
        /// lists empty. The two locks are always taken in the same order, add list first.
        /// </summary>
        private void CheckChanged(AddRemoveFieldsDialogViewModel.AddRemoveFieldViewModel field)
        {
            if (!field.IsEnabled)
                return;
            lock (_addFields)
            {
                lock (_removeFields)
                {
                    if (field.IsChecked)
                    {
                        if (_removeFields.Contains(field))
                            _removeFields.Remove(field);
                        else
                            _addFields.Add(field);
                    }
                    else
                    {
                        if (_addFields.Contains(field))
                            _addFields.Remove(field);
                        else
                            _removeFields.Add(field);
                    }
                }
            }
        }
    }
}
