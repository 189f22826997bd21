/*
 * Represents one row of a group table as one field entry view model per table field, and relays
 * every edit back to the owner through SetValueAction with the field ID, that field's value slot
 * from MappedIndex and the row number. The owner must set RequiredFieldIds, MappedIndex, CanEdit
 * and the callbacks before ApplyFields, because each entry's permissions and relays are built from
 * them. Renumbering or removing the row re-pushes all of its values so the stored data follows the
 * row. Keyboard navigation and scrolling climb out to the owning table through the Find*Func and
 * ScrollToFieldAction callbacks.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using MvvmCross;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.ViewModel.Metadata
{

    public class GroupTableRowViewModel : BaseViewModel
    {

        public ObservableCollection<FieldEntryViewModel> RowFields { get; set; } = new ObservableCollection<FieldEntryViewModel>();

        /// <summary>
        /// Takes the field ID, value slot index, value, row number, a removed flag and one more
        /// flag; every call made from this class passes false for the last flag.
        /// </summary>
        public Action<int, int, string, int, bool, bool> SetValueAction { get; set; }

        public Action<FieldValueViewModel> FocusAction { get; set; }

        public bool IsImportEdoc { get; set; }

        public bool IsNewDocument { get; set; }

        public int RowNumber { get; set; }

        /// <summary>
        /// Maps each field ID to the index of this row's value in that field's flat value list. The
        /// entry relays index it directly, so every field in RowFields needs a key here.
        /// </summary>
        public Dictionary<int, int> MappedIndex { get; set; }

        public List<int> RequiredFieldIds { get; set; }

        #region Commands

        public ICommand DeleteCommand { get; set; }

        public ICommand AddCommand { get; set; }

        public ICommand MoveUpCommand { get; set; }

        public ICommand MoveDownCommand { get; set; }

        #endregion

        public bool IsNewRow { get; set; }

        private bool _canAdd;
        private bool _canDelete;
        private bool _canMoveUp;
        private bool _canMoveDown;

        /// <summary>
        /// from the permission set up against the main entry fields
        /// </summary>
        public bool CanEdit { get; set; }

        public bool DisableGeoEditing { get; set; }

        public Action<GroupTableRowViewModel, int, int> ScrollToFieldAction { get; set; }

        public Func<Action<DateTime, Action<DateTime>>> DatePickerFactory { get; set; }
        public Func<Action<TimeSpan, Action<TimeSpan>>> TimePickerFactory { get; set; }

        public bool CanAdd
        {
            get => _canAdd;
            set
            {
                _canAdd = value;
                RaisePropertyChanged(() => CanAdd);
                RaisePropertyChanged(() => CanTakeAction);
            }
        }

        public bool CanDelete
        {
            get => _canDelete;
            set
            {
                _canDelete = value;
                RaisePropertyChanged(() => CanDelete);
                RaisePropertyChanged(() => CanTakeAction);
            }
        }

        public bool CanMoveUp
        {
            get => _canMoveUp;
            set
            {
                _canMoveUp = value;
                RaisePropertyChanged(() => CanMoveUp);
                RaisePropertyChanged(() => CanTakeAction);
            }
        }

        public bool CanMoveDown
        {
            get => _canMoveDown;
            set
            {
                _canMoveDown = value;
                RaisePropertyChanged(() => CanMoveDown);
                RaisePropertyChanged(() => CanTakeAction);
            }
        }


        /// <summary>
        /// Derived from CanEdit and the four action flags; each flag setter also raises a change
        /// for this property so the bound action UI refreshes.
        /// </summary>
        public bool CanTakeAction => CanEdit && (CanAdd || CanMoveUp || CanMoveDown || CanDelete);

        /// <summary>
        /// Rebuilds the entries in the order of fields; a field with no key in values starts with
        /// an empty string.
        /// </summary>
        public void ApplyFields(List<FieldInfo> fields, Dictionary<int, string> values)
        {
            RowFields.Clear();
            foreach (var field in fields)
            {
                RowFields.Add(CreateFromField(field,
                    values.ContainsKey(field.ID) ? values[field.ID] : ""));
            }
        }

        /// <summary>
        /// Only single-valued entries are updated; an unknown field, or an entry holding zero or
        /// several values, is left as is. The first list gets the formatted value and the second
        /// the raw one.
        /// </summary>
        public void RefreshValue(FieldInfo field, string value)
        {
            var matchedFieldViewModel = RowFields.FirstOrDefault(r => r.Id == field.ID);
            if (matchedFieldViewModel == null || matchedFieldViewModel.FieldValues.Count != 1)
            {
                return;
            }

            matchedFieldViewModel.LoadFieldValues(new List<string> { field.FormatValue(value) },
                new List<string> { value });
        }

        /// <summary>
        /// The action for finding next entry, used when there is no next one in the collection.
        /// </summary>
        public Func<GroupTableRowViewModel, FieldEntryViewModel> FindNextEntryFunc { get; internal set; }
        /// <summary>
        /// The action for finding the previous one, used when there is no previous.
        /// </summary>
        public Func<GroupTableRowViewModel, FieldEntryViewModel> FindPerviousEntryFunc { get; internal set; }

        public FieldEntryViewModel FindFirstEntry()
        {
            if (RowFields.Count > 0)
            {
                return RowFields[0];
            }
            return null;
        }

        public FieldEntryViewModel FindLastEntry()
        {
            if (RowFields.Count > 0)
            {
                return RowFields[RowFields.Count - 1];
            }
            return null;
        }

        /// <summary>
        /// Moves to the following entry in this row; from the last entry it asks FindNextEntryFunc,
        /// which the table sets to continue in the next row.
        /// </summary>
        private FieldEntryViewModel FindNextEntry(FieldEntryViewModel currentEntry)
        {
            int i = RowFields.IndexOf(currentEntry);
            i++;
            if (i < RowFields.Count)
            {
                return RowFields[i];
            }
            return FindNextEntryFunc(this);
        }

        /// <summary>
        /// Mirror of FindNextEntry, falling back to FindPerviousEntryFunc from the first entry.
        /// </summary>
        private FieldEntryViewModel FindPerviousEntry(FieldEntryViewModel currentEntry)
        {
            int i = RowFields.IndexOf(currentEntry);
            i--;
            if (i >= 0)
            {
                return RowFields[i];
            }
            return FindPerviousEntryFunc(this);
        }

        private FieldEntryViewModel CreateFromField(FieldInfo field, string value)
        {
            // The geo field ID comes from user settings; with DisableGeoEditing that one field
            // loses write and write-once rights, and every field also needs CanEdit plus its own
            // permission.
            var userSettingsManager = Mvx.IoCProvider.Resolve<IUserSettingsManager>();
            var geoFieldId = userSettingsManager.GeoFieldId;
            // Required if the field itself says so or the owner lists its ID, so RequiredFieldIds
            // must be set before this runs.
            var isRequired = RequiredFieldIds.Contains(field.ID);

            // The relay ignores the index the entry reports and substitutes MappedIndex[id] and
            // RowNumber, both read at call time, so renumbering the row needs no rebuild of its
            // entries.
            var vm = new FieldEntryViewModel
            {
                IsImportEdoc = IsImportEdoc,
                IsNewDocument = IsNewDocument,
                CanReadField = field.CanReadField,

                CanWriteField = CanEdit && (!DisableGeoEditing || field.ID != geoFieldId) && field.CanWriteField,
                CanWriteOnceField = CanEdit && (!DisableGeoEditing || field.ID != geoFieldId) && field.CanWriteOnceField,
                Constraint = field.Constraint,
                ConstraintErrorMsg = field.ConstraintErrorMsg,
                Id = field.ID,
                Name = field.DisplayName,
                ListValues = field.ListValues,
                ListValuesCapped = field.ListValuesCapped,
                Type = field.Type,
                MultiValued = false,
                Required = field.Required || isRequired,
                Width = field.Width,
                SetValueAction = (id, index, theValue, removed) => SetValueAction(id, MappedIndex[id], theValue, RowNumber, removed, false),
                FocusAction = FocusAction,
                FindNextEntry = FindNextEntry,
                FindPerviousEntry = FindPerviousEntry,
                ScrollToFieldAction = (entry, vid) =>
                {
                    // Turns the entry into its position in this row before passing it up, so the
                    // table receives the field index along with the entry's value index.
                    var fid = RowFields.IndexOf(entry);
                    ScrollToFieldAction(this, fid, vid);
                },
                DatePickerFactory = DatePickerFactory,
                TimePickerFactory = TimePickerFactory
            };

            vm.LoadFieldValues(new List<string> { field.FormatValue(value) }, new List<string> { value });

            return vm;
        }

        /// <summary>
        /// Builds an entry with the same settings and FieldValues as vm, but wired to this row's
        /// relays and navigation.
        /// </summary>
        private FieldEntryViewModel CreateFromViewModel(FieldEntryViewModel vm)
        {
            return new FieldEntryViewModel
            {
                IsImportEdoc = vm.IsImportEdoc,
                IsNewDocument = vm.IsNewDocument,

                CanReadField = vm.CanReadField,
                CanWriteField = vm.CanWriteField,
                CanWriteOnceField = vm.CanWriteOnceField,
                Constraint = vm.Constraint,
                ConstraintErrorMsg = vm.ConstraintErrorMsg,
                Id = vm.Id,
                Name = vm.Name,
                ListValues = vm.ListValues,
                ListValuesCapped = vm.ListValuesCapped,
                Type = vm.Type,
                MultiValued = false,
                Required = vm.Required,
                Width = vm.Width,
                SetValueAction = (id, index, theValue, removed) => SetValueAction(id, MappedIndex[id], theValue, RowNumber, removed, false),
                FocusAction = FocusAction,
                FieldValues = vm.FieldValues,
                FindNextEntry = FindNextEntry,
                FindPerviousEntry = FindPerviousEntry,
                ScrollToFieldAction = (entry, vid) =>
                {
                    var fid = RowFields.IndexOf(entry);
                    ScrollToFieldAction(this, fid, vid);
                }
            };
        }

        /// <summary>
        /// Re-sends each field's first server value (empty if there is none) under the new row
        /// number, so the owner's stored values follow the row. A field missing from MappedIndex is
        /// sent with index 0.
        /// </summary>
        public void SetRowNumber(int newRowNumber)
        {
            RowNumber = newRowNumber;
            foreach (var field in RowFields)
            {
                var theValue = field.FieldValues.FirstOrDefault()?.ServerValue ?? "";
                var id = field.Id;
                var index = MappedIndex.ContainsKey(id) ? MappedIndex[id] : 0;
                SetValueAction(id, index, theValue, RowNumber, false, false);
            }
        }

        public void IncrementRowNumber()
        {
            SetRowNumber(RowNumber + 1);
        }

        public void DecrementRowNumber()
        {
            // Row numbers are 1-based, so a row already at 1 stays put.
            if (RowNumber <= 1)
            {
                return;
            }
            SetRowNumber(RowNumber - 1);
        }

        /// <summary>
        /// Called on each surviving row with the deleted row's map: every slot above the deleted
        /// one shifts down by one. For example, deleted slot 1 and own slot 3 give 2, which keeps
        /// the slots contiguous. The keys are copied to a list because the dictionary is written
        /// while looping.
        /// </summary>
        public void DecrementIndexIfLarger(Dictionary<int, int> map)
        {
            foreach (var key in MappedIndex.Keys.ToList())
            {
                if (map.ContainsKey(key) && map[key] < MappedIndex[key])
                {
                    MappedIndex[key]--;
                }
            }
        }

        /// <summary>
        /// Sends an empty value with the removed flag for every field, so the owner drops this
        /// row's stored values.
        /// </summary>
        public void RemoveRow()
        {
            foreach (var field in RowFields)
            {
                var id = field.Id;
                var index = MappedIndex.ContainsKey(id) ? MappedIndex[id] : 0;
                SetValueAction(id, index, "", RowNumber, true, false);
            }
        }

        /// <summary>
        /// An ID with no entry in this row is ignored.
        /// </summary>
        public void SetListValues(int fieldId, List<string> values, bool autoSetValue = false)
        {
            var fieldViewModel = RowFields.FirstOrDefault(fvm => fvm.Id == fieldId);
            fieldViewModel?.SetListValues(values, autoSetValue);
        }
    }
}
