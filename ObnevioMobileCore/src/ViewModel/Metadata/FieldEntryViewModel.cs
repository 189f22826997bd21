/*
 * Holds one metadata field of a document form as a list of FieldValueViewModel entries and acts as
 * the go-between for those entries and the page that owns them. CreateNewValueObject copies this
 * entry's settings into each value and points its callbacks at private methods here, so deleting,
 * editing, list refreshes, scrolling and next or previous jumps all pass through this entry. The
 * owner must set SetValueAction, FindNextEntry, FindPerviousEntry and ScrollToFieldAction, which
 * are invoked without null checks. The field settings must be in place before LoadFieldValues,
 * because they are copied when each value is created. PassValidation returns the index of the
 * first failing value so the owner can scroll to it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using MvvmCross;
using MvvmCross.Commands;
#region thirdparty
using MvvmCross.ViewModels;
#endregion
namespace Obnevio.Mobile.Core.ViewModel.Metadata
{
    public class FieldEntryViewModel : BaseViewModel, IFieldEntryViewModel
    {
        public bool IsImportEdoc { get; set; }
        public bool IsNewDocument { get; set; }
        public bool CanReadField { get; set; }
        public bool CanWriteField { get; set; }
        public bool CanWriteOnceField { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
        public FieldType Type { get; set; }
        public bool MultiValued { get; set; }
        public List<string> ListValues { get; set; }
        public bool ListValuesCapped { get; set; }
        public int Width { get; set; }
        public bool Required { get; set; }
        public string Constraint { get; set; }
        public string ConstraintErrorMsg { get; set; }
        public ObservableCollection<FieldValueViewModel> FieldValues { get; set; }
        /// <summary>
        /// Receives the field Id, the value's index, the new value, and a flag that Delete passes
        /// as true when a value is removed and SetValue passes as false.
        /// </summary>
        public Action<int, int, string, bool> SetValueAction;
        public Action<FieldValueViewModel> FocusAction;
        public Action ScrollOnAdd;
        /// <summary>
        /// Takes an entry and returns the entry after it, or null past the last one; JumpNext calls
        /// it repeatedly to walk across entries.
        /// </summary>
        public Func<FieldEntryViewModel, FieldEntryViewModel> FindNextEntry;
        public Func<FieldEntryViewModel, FieldEntryViewModel> FindPerviousEntry;
        public Func<Action<DateTime, Action<DateTime>>> DatePickerFactory { get; set; }
        public Func<Action<TimeSpan, Action<TimeSpan>>> TimePickerFactory { get; set; }
        public FieldEntryViewModel()
        {
            FieldValues = new ObservableCollection<FieldValueViewModel>();
        }
        #region Add Command
        /// <summary>
        /// Only multi-valued fields that are writable or write-once offer adding another value.
        /// </summary>
        public bool CanAddMoreValue
        {
            get
            {
                return MultiValued && (CanWriteField || CanWriteOnceField);
            }
        }
        public string AddLabelString => Resources.Strings.UI_ADD;
        /// <summary>
        /// Each read of this property builds a new MvxCommand.
        /// </summary>
        public ICommand AddCommand
        {
            get
            {
                return new MvxCommand(Add);
            }
        }
        /// <summary>
        /// values and serverValues are paired by index, so serverValues needs at least as many
        /// items as values. An empty values list still produces one blank value, so the field
        /// always shows an input.
        /// </summary>
        public void LoadFieldValues(List<string> values, List<string> serverValues)
        {
            FieldValues.Clear();
            if (values.Count == 0)
            {
                FieldValues.Add(CreateNewValueObject("", ""));
                return;
            }
            for (int i = 0; i < values.Count; i++)
            {
                FieldValues.Add(CreateNewValueObject(values[i], serverValues[i]));
            }
        }
        /// <summary>
        /// With autoSetValue, each value is changed by the shape of the list. A null list clears it
        /// with true, and an empty list clears it with false. A list holding a single blank item
        /// sets that item. In a two-item list whose first item is blank, such as ["", "A"], it
        /// picks "A". Any other list leaves the current values as they are.
        /// </summary>
        public void SetListValues(List<string> listValues, bool autoSetValue = false)
        {
            ListValues = listValues;
            foreach (var fieldValueVM in FieldValues)
            {
                fieldValueVM.ListValues = listValues;
                if (autoSetValue)
                {
                    if (ListValues == null)
                    {
                        fieldValueVM.ChangeValue("", true);
                    }
                    else if (ListValues?.Count == 0)
                    {
                        fieldValueVM.ChangeValue("", false);
                    }
                    else if (ListValues?.Count == 1 && string.IsNullOrWhiteSpace(ListValues[0]))
                    {
                        fieldValueVM.ChangeValue(ListValues[0], false);
                    }
                    else if (ListValues?.Count == 2 && string.IsNullOrWhiteSpace(ListValues[0]))
                    {
                        fieldValueVM.ChangeValue(ListValues[1], false);
                    }
                }
            }
        }
        #endregion
        #region FieldValue Creation
        /// <summary>
        /// The settings are copied once, at creation. Later changes to this entry reach existing
        /// values only through the list updates in SetListValues and UpdateListAction.
        /// </summary>
        public FieldValueViewModel CreateNewValueObject(string value, string serverValue)
        {
            return new FieldValueViewModel(value, serverValue)
            {
                IsImportEdoc = IsImportEdoc,
                IsNewDocument = IsNewDocument,
                CanWriteField = CanWriteField,
                CanReadField = CanReadField,
                CanWriteOnceField = CanWriteOnceField,
                Id = Id,
                Name = Name,
                Type = Type,
                MultiValued = MultiValued,
                ListValues = ListValues,
                ListValuesCapped = ListValuesCapped,
                Width = Width,
                Constraint = Constraint,
                ConstraintErrorMsg = ConstraintErrorMsg,
                DeleteAction = Delete,
                SetValueAction = SetValue,
                FocusAction = FocusAction,
                UpdateListAction = UpdateListAction,
                ShouldShowDelete = ShouldShowDelete,
                TimePickerFactory = TimePickerFactory,
                DatePickerFactory = DatePickerFactory,
                JumpNext = JumpNext,
                JumpPervious = JumpPervious,
                ScrollToFieldAction = (valueViewModel) =>
                {
                    // The index is looked up when the callback runs, so it stays correct after
                    // earlier values have been deleted.
                    ScrollToFieldAction(this, FieldValues.IndexOf(valueViewModel));
                }
            };
        }
        #endregion
        #region Method
        private void Add()
        {
            FieldValues.Add(CreateNewValueObject("", ""));
            // ShouldShowDelete needs more than one value. Reaching two values makes the first one
            // deletable, so it is told to refresh.
            if (FieldValues.Count == 2)
            {
                FieldValues[0].NotifyCanDeleteChange();
            }
            ScrollOnAdd?.Invoke();
        }
        /// <summary>
        /// Looks for the next value after V1 in this entry that is not read-only. If none is found,
        /// it scans the following entries from their first value. It returns null when nothing is
        /// found. For example, with [A, B(read-only), C] and starting from A, it returns C. If V1
        /// is not in the list, IndexOf gives -1 and the scan starts at index 0.
        /// </summary>
        private FieldValueViewModel JumpNext(FieldValueViewModel V1)
        {
            int index = FieldValues.IndexOf(V1);
            index++;
            for (; index < FieldValues.Count; index++)
            {
                if (FieldValues[index].IsReadOnly != true)
                {
                    return FieldValues[index];
                }
            }
            var nextEntry = FindNextEntry(this);
            while (nextEntry != null)
            {
                for (index = 0; index < nextEntry.FieldValues.Count; index++)
                {
                    if (nextEntry.FieldValues[index].IsReadOnly != true)
                    {
                        return nextEntry.FieldValues[index];
                    }
                }
                nextEntry = FindNextEntry(nextEntry);
            }
            return null;
        }
        /// <summary>
        /// Works like JumpNext in reverse, but previous entries are scanned from their last value
        /// backwards. If V1 is missing, index becomes -2, so the local loop is skipped.
        /// </summary>
        private FieldValueViewModel JumpPervious(FieldValueViewModel V1)
        {
            int index = FieldValues.IndexOf(V1);
            index--;
            for (; index >= 0; index--)
            {
                if (FieldValues[index].IsReadOnly != true)
                {
                    return FieldValues[index];
                }
            }
            var previousEntry = FindPerviousEntry(this);
            while (previousEntry != null)
            {
                for (index = previousEntry.FieldValues.Count - 1; index >= 0; index--)
                {
                    if (previousEntry.FieldValues[index].IsReadOnly != true)
                    {
                        return previousEntry.FieldValues[index];
                    }
                }
                previousEntry = FindPerviousEntry(previousEntry);
            }
            return null;
        }
        /// <summary>
        /// The argument is ignored. The answer depends only on this entry's count, multi-valued
        /// flag and write rights.
        /// </summary>
        private bool ShouldShowDelete(FieldValueViewModel fieldValueViewModel)
        {
            return FieldValues.Count > 1 && MultiValued && (CanWriteOnceField || CanWriteField);
        }
        /// <summary>
        /// The index the value had before removal is reported with the flag true, so the owner can
        /// drop the value stored at that position. Once one value remains, that value is notified
        /// that it can no longer be deleted.
        /// </summary>
        private void Delete(FieldValueViewModel valueViewModel)
        {
            if (!ShouldShowDelete(valueViewModel))
            {
                return;
            }
            if (FieldValues.Contains(valueViewModel))
            {
                var index = FieldValues.IndexOf(valueViewModel);
                FieldValues.Remove(valueViewModel);
                SetValueAction(Id, index, "", true);
                if (FieldValues.Count == 1)
                {
                    FieldValues[0].NotifyCanDeleteChange();
                }
            }
        }
        /// <summary>
        /// The entry's error is cleared first, so any edit dismisses the previous message before
        /// the new value is reported at its current index.
        /// </summary>
        private void SetValue(FieldValueViewModel valueViewModel, string value)
        {
            SetError("");
            if (FieldValues.Contains(valueViewModel))
            {
                var index = FieldValues.IndexOf(valueViewModel);
                SetValueAction(Id, index, value, false);
            }
        }

        private void UpdateListAction()
        {
            // Fetches the field info again through the IoC container's IFieldManager. It then
            // pushes the new list and its capped flag to the entry and to every value.
            var result = Mvx.IoCProvider.Resolve<IFieldManager>().GetFieldInfo(Id);
            ListValuesCapped = result.ListValuesCapped;
            ListValues = result.ListValues;
            foreach (var valueViewModel in FieldValues)
            {
                valueViewModel.ListValuesCapped = result.ListValuesCapped;
                valueViewModel.ListValues = result.ListValues;
            }
        }
        #region ValidationError Interface
        public bool HasError { get; set; }
        public string ErrorMessage { get; set; }
        public Action<FieldEntryViewModel, int> ScrollToFieldAction { get; internal set; }
        public Func<FieldEntryViewModel> FromTableToOthers { get; internal set; }
        /// <summary>
        /// A null, empty or whitespace message clears HasError, and any other message sets it. Both
        /// properties raise change notifications.
        /// </summary>
        public void SetError(string errorMessage)
        {
            if (string.IsNullOrWhiteSpace(errorMessage))
            {
                HasError = false;
            }
            else
            {
                HasError = true;
            }
            ErrorMessage = errorMessage;
            RaisePropertyChanged(() => ErrorMessage);
            RaisePropertyChanged(() => HasError);
        }
        /// <summary>
        /// Returns 0 when a required field has no value with a non-blank ServerValue. It returns -1
        /// when everything passes, and otherwise the index of the first value that fails. Note that
        /// 0 from the required check cannot be told apart from a failure of the first value.
        /// </summary>
        public int PassValidation()
        {
            if (Required)
            {
                // The required check looks at ServerValue, not at the displayed value.
                if (FieldValues == null || !FieldValues.Any(value => !string.IsNullOrWhiteSpace(value.ServerValue)))
                {
                    SetError(Resources.Strings.MSG_ERROR_FIELD_REQUIRED);
                    return 0;
                }
            }
            SetError(null);
            int firstInvalidValueIndex = -1;
            // The loop keeps calling PassValidation on every value even after one has failed, and
            // records only the first failing index.
            foreach (var value in FieldValues)
            {
                if (!value.PassValidation())
                {
                    if (firstInvalidValueIndex == -1)
                    {
                        firstInvalidValueIndex = FieldValues.IndexOf(value);
                    }
                }
            }
            return firstInvalidValueIndex;
        }
        #endregion ValidationError
        #endregion
    }
}
