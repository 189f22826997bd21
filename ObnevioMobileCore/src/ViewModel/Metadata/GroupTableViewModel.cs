/*
 * Holds the rows of one group table and keeps the row list, the 1-based row numbers and the
 * per-field value slots aligned. The slots are allocated from _fieldValueMaxIndices, so each row
 * and field cell maps to one index in that field's flat value list. SyncData builds the rows from
 * stored values. AddRowAfter, DeleteRow and the move methods then change the list, renumber the
 * affected rows (which re-push their values through SetValueAction) and recompute each row's add,
 * delete and move permissions. Each row's commands call back into these methods, and navigation
 * and scrolling pass from row to table to the outer form through injected callbacks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace Obnevio.Mobile.Core.ViewModel.Metadata
{
    public class GroupTableViewModel : BaseViewModel, IFieldEntryViewModel
    {
        public ObservableCollection<GroupTableRowViewModel> Rows { get; set; } = new ObservableCollection<GroupTableRowViewModel>();

        public Action<FieldValueViewModel> FocusAction { get; set; }

        public bool IsImportEdoc { get; set; }

        public bool IsNewDocument { get; set; }
        /// <summary>
        /// Shared with every row; the last flag is true only for values pushed by AddRowAfter when
        /// adding at the top.
        /// </summary>
        public Action<int, int, string, int, bool, bool> SetValueAction;

        /// <summary>
        /// Invoked with GroupId and the new row's number after each AddRowAfter.
        /// </summary>
        public Action<int, int> NewRowAddedAction;

        /// <summary>
        ///     Dictionary holding the max value index for table value
        /// </summary>
        private readonly Dictionary<int, int> _fieldValueMaxIndices = new Dictionary<int, int>();

        public int GroupId { get; set; }

        public List<FieldInfo> Fields { get; set; }

        public List<int> RequiredFieldIds { get; set; }

        /// <summary>
        /// from the permission set up against the main entry fields
        /// </summary>
        public bool CanEdit { get; set; }

        public bool DisableGeoEditing { get; set; }

        public Action<GroupTableViewModel, int, int, int> ScrollToFieldAction { get; set; }

        public Func<Action<DateTime, Action<DateTime>>> DatePickerFactory { get; set; }
        public Func<Action<TimeSpan, Action<TimeSpan>>> TimePickerFactory { get; set; }

        /// <summary>
        /// A null row inserts at the top, because position -1 gives row number 1. Otherwise the new
        /// row follows row: a row at index 2 (number 3) gives number 4 at index 3.
        /// </summary>
        public void AddRowAfter(GroupTableRowViewModel row)
        {
            lock (Rows)
            {
                var position = row == null ? -1 : Rows.GetPosition(row);
                var rowNumber = position + 2;
                var mappedIndex = new Dictionary<int, int>();
                var values = new Dictionary<int, string>();

                foreach (var field in Fields)
                {
                    // Each field gets the next free slot: 0 for a field seen for the first time,
                    // otherwise the previous maximum plus one.
                    lock (_fieldValueMaxIndices)
                    {
                        if (_fieldValueMaxIndices.ContainsKey(field.ID))
                        {
                            _fieldValueMaxIndices[field.ID]++;
                        }
                        else
                        {
                            _fieldValueMaxIndices[field.ID] = 0;
                        }
                        mappedIndex[field.ID] = _fieldValueMaxIndices[field.ID];
                    }
                    values[field.ID] = field.DefaultValue ?? "";
                }

                // Rows at or after the new number shift up by one first, each re-pushing its
                // values, so rowNumber is free before the defaults are sent.
                foreach (var entry in Rows)
                {
                    if (entry.RowNumber >= rowNumber)
                    {
                        entry.IncrementRowNumber();
                    }
                }

                var newRow = CreateNewRow(rowNumber, mappedIndex, values);
                newRow.IsNewRow = true;
                Rows.Insert(position + 1, newRow);
                SyncAllRowActionPermissions();
                // Defaults are pushed only after the row is inserted and the permissions are
                // synced.
                foreach (var v in values)
                {
                    SetValueAction(v.Key, mappedIndex[v.Key], v.Value, rowNumber, false, row == null);
                }
                NewRowAddedAction?.Invoke(GroupId, rowNumber);
            }
        }

        /// <summary>
        /// The row leaves the list before the loop so that only survivors are touched. RemoveRow
        /// clears its stored values, then each survivor compacts its slots, and rows after the
        /// deleted one drop one number.
        /// </summary>
        public void DeleteRow(GroupTableRowViewModel row)
        {
            lock (Rows)
            {
                Rows.Remove(row);
                row.RemoveRow();
                foreach (var entry in Rows)
                {
                    entry.DecrementIndexIfLarger(row.MappedIndex);
                    if (entry.RowNumber > row.RowNumber)
                    {
                        entry.DecrementRowNumber();
                    }
                }
                SyncAllRowActionPermissions();
            }
        }

        /// <summary>
        /// Swaps the two row numbers through a temporary -1 so the rows never push values under the
        /// same number. For example, moving row 3 up sets row to -1, the neighbour to 3, then row
        /// to 2.
        /// </summary>
        public void MoveUpRow(GroupTableRowViewModel row)
        {
            var position = Rows.GetPosition(row);
            if (position <= 0)
            {
                return;
            }

            lock (Rows)
            {
                var targetRow = Rows[position - 1];
                var currentRowNumber = row.RowNumber;
                var targetRowNumber = targetRow.RowNumber;

                row.SetRowNumber(-1);
                targetRow.SetRowNumber(currentRowNumber);
                row.SetRowNumber(targetRowNumber);

                Rows.Move(position, position - 1);
            }
            SyncAllRowActionPermissions();
        }

        /// <summary>
        /// Mirror of MoveUpRow, with the lower neighbour parked at -1 first.
        /// </summary>
        public void MoveDownRow(GroupTableRowViewModel row)
        {
            var position = Rows.GetPosition(row);
            if (position >= Rows.Count - 1)
            {
                return;
            }

            lock (Rows)
            {
                var targetRow = Rows[position + 1];
                var currentRowNumber = row.RowNumber;
                var targetRowNumber = targetRow.RowNumber;

                targetRow.SetRowNumber(-1);
                row.SetRowNumber(targetRowNumber);
                targetRow.SetRowNumber(currentRowNumber);

                Rows.Move(position, position + 1);
            }
            SyncAllRowActionPermissions();
        }

        public void SyncData(Dictionary<int, List<FieldValue>> data)
        {
            // Each field's highest slot starts at its stored count minus one, so slots for missing
            // cells come after the stored ones; an empty list yields -1, making the next slot 0.
            lock (_fieldValueMaxIndices)
            {
                foreach (var fieldValueList in data)
                {
                    _fieldValueMaxIndices[fieldValueList.Key] = fieldValueList.Value.Count - 1;
                }
            }

            // The highest RowNumber over all stored values, or 0 when data or every list is empty;
            // in that case a single blank new row is added instead.
            var maxRow = data.Values.Select(list => list.Select(fv => fv.RowNumber).DefaultIfEmpty(0).Max()).DefaultIfEmpty(0).Max();

            if (maxRow == 0)
            {
                AddRowAfter(null);
                return;
            }

            lock (Rows)
            {
                // A stored cell keeps its position in the field's list as its slot, and a missing
                // cell gets a fresh slot. For example, values for rows 1 and 3 set the maximum to
                // 1, so row 2 gets slot 2. Rows built here keep IsNewRow false.
                for (var row = 1; row <= maxRow; row++)
                {
                    var mappedIndex = new Dictionary<int, int>();
                    var values = new Dictionary<int, string>();
                    foreach (var field in Fields)
                    {
                        var fieldValue = "";
                        if (data.ContainsKey(field.ID) && data[field.ID].Exists(fv => fv.RowNumber == row))
                        {
                            var fv = data[field.ID].FirstOrDefault(v => v.RowNumber == row);
                            fieldValue = fv.Value;
                            mappedIndex[field.ID] = data[field.ID].IndexOf(fv);
                        }
                        else
                        {
                            lock (_fieldValueMaxIndices)
                            {
                                if (_fieldValueMaxIndices.ContainsKey(field.ID))
                                {
                                    _fieldValueMaxIndices[field.ID]++;
                                }
                                else
                                {
                                    _fieldValueMaxIndices[field.ID] = 0;
                                }
                                mappedIndex[field.ID] = _fieldValueMaxIndices[field.ID];
                            }
                        }

                        values[field.ID] = fieldValue ?? "";
                    }

                    Rows.Add(CreateNewRow(row, mappedIndex, values));
                }
            }
            SyncAllRowActionPermissions();
        }

        public void SyncAllRowActionPermissions()
        {
            foreach (var row in Rows)
            {
                SyncActionPermission(row);
            }
        }

        public void SyncActionPermission(GroupTableRowViewModel row)
        {
            var position = Rows.GetPosition(row);
            // A row that is not in Rows is skipped.
            if (position < 0)
            {
                return;
            }

            // When some field can't be edited, rows loaded from data are frozen. Only new rows can
            // be deleted or moved, adding works only at or after the last loaded row, and new rows
            // can't move above it. With [loaded, loaded, new, new], lastIndex is 1: index 2 can
            // add and move down but not up, and index 3 can move up only.
            if (HasReadonlyFields)
            {
                var lastNonNewDocumentRow = Rows.LastOrDefault(r => !r.IsNewRow);
                var lastIndex = lastNonNewDocumentRow == null ? -1 : Rows.GetPosition(lastNonNewDocumentRow);

                row.CanDelete = Rows.Count > 1 && row.IsNewRow;
                row.CanAdd = position >= lastIndex;
                row.CanMoveDown = position > lastIndex && position < Rows.Count - 1;
                row.CanMoveUp = position > lastIndex + 1;
                return;
            }

            // Without read-only fields every row can add, any row can be deleted while more than
            // one remains, and moves stop at the ends.
            row.CanAdd = true;
            row.CanDelete = Rows.Count > 1;
            row.CanMoveDown = position < Rows.Count - 1;
            row.CanMoveUp = position > 0;
        }

        /// <summary>
        /// Mode-dependent: new documents check write-once rights, and others check write rights.
        /// </summary>
        public bool HasReadonlyFields => Fields.Any(@field =>
            (IsNewDocument && !@field.CanWriteOnceField)
            || (!IsNewDocument && !@field.CanWriteField));

        /// <summary>
        /// Properties and callbacks are set before ApplyFields because the entries copy or capture
        /// them, and the commands capture rowVm itself. List values stored table-wide by
        /// SetListValues are then replayed, so rows created later match the existing ones.
        /// </summary>
        public GroupTableRowViewModel CreateNewRow(int rowNumber, Dictionary<int, int> mappedIndex, Dictionary<int, string> values)
        {
            var rowVm = new GroupTableRowViewModel
            {
                IsImportEdoc = IsImportEdoc,
                IsNewDocument = IsNewDocument,
                RowNumber = rowNumber,
                RequiredFieldIds = RequiredFieldIds,
                CanEdit = CanEdit,
                DisableGeoEditing = DisableGeoEditing,
                FocusAction = FocusAction,
                SetValueAction = SetValueAction,
                MappedIndex = mappedIndex,
                FindNextEntryFunc = FindNextEntry,
                FindPerviousEntryFunc = FindPerviousEntry,
                ScrollToFieldAction = (entry, fid, vid) =>
                {
                    // Converts the row to its index before passing it up with the field index and
                    // the value index.
                    var row = Rows.IndexOf(entry);
                    ScrollToFieldAction(this, row, fid, vid);
                },
                DatePickerFactory = DatePickerFactory,
                TimePickerFactory = TimePickerFactory
            };
            rowVm.DeleteCommand = new MvxCommand(() => DeleteRow(rowVm));
            rowVm.AddCommand = new MvxCommand(() => AddRowAfter(rowVm));
            rowVm.MoveDownCommand = new MvxCommand(() => MoveDownRow(rowVm));
            rowVm.MoveUpCommand = new MvxCommand(() => MoveUpRow(rowVm));
            rowVm.ApplyFields(Fields, values);

            foreach (var kvp in _dynamicFieldsInitValues)
            {
                rowVm.SetListValues(kvp.Key, kvp.Value);
            }
            return rowVm;
        }

        /// <summary>
        /// The action for finding next entry, used when there is no next one in the collection.
        /// </summary>
        public Func<GroupTableViewModel, FieldEntryViewModel> FindNextEntryFunc { get; internal set; }
        /// <summary>
        /// The action for finding the previous one, used when there is no previous.
        /// </summary>
        public Func<GroupTableViewModel, FieldEntryViewModel> FindPerviousEntryFunc { get; internal set; }

        /// <summary>
        /// List values set for all rows (row number 0), kept so that rows created later get them
        /// too.
        /// </summary>
        private Dictionary<int, List<string>> _dynamicFieldsInitValues = new Dictionary<int, List<string>>();

        /// <summary>
        /// Row number 0 refreshes every row that has a matching value and leaves the others alone;
        /// for a specific row, a missing value is passed on as null.
        /// </summary>
        public void RefreshValues(FieldInfo field, int rowNumber, List<FieldValue> values)
        {
            if (values == null)
            {
                values = new List<FieldValue>();
            }

            if (rowNumber == 0)
            {
                foreach (var row in Rows)
                {
                    var fv = values.FirstOrDefault(v => v.RowNumber == row.RowNumber);
                    if (fv == null)
                    {
                        continue;
                    }
                    row.RefreshValue(field, fv.Value);
                }
            }
            else
            {
                var row = Rows.FirstOrDefault(r => r.RowNumber == rowNumber);
                var fv = values.FirstOrDefault(v => v.RowNumber == rowNumber);
                row?.RefreshValue(field, fv?.Value);
            }
        }

        public void SetListValues(int fieldId, int rowNumber, List<string> values, bool autoSetValue = false)
        {
            // Row number 0 applies to every current row and records the list for future rows;
            // otherwise only the matching row changes and nothing is recorded.
            if (rowNumber == 0)
            {
                _dynamicFieldsInitValues[fieldId] = values;
                foreach (var row in Rows)
                {
                    row.SetListValues(fieldId, values, autoSetValue);
                }
            }
            else
            {
                var row = Rows.FirstOrDefault(r => r.RowNumber == rowNumber);
                row?.SetListValues(fieldId, values, autoSetValue);
            }
        }

        /// <summary>
        /// Returns the first entry of the first row that has any, skipping empty rows.
        /// </summary>
        public FieldEntryViewModel FindFirstEntry()
        {
            int i = -1;
            while (++i < Rows.Count)
            {
                var entry = Rows[i].FindFirstEntry();
                if (entry != null)
                {
                    return entry;
                }
            }
            return null;
        }

        public FieldEntryViewModel FindLastEntry()
        {
            var i = Rows.Count;
            while (--i >= 0)
            {
                var entry = Rows[i].FindLastEntry();
                if (entry != null)
                {
                    return entry;
                }
            }
            return null;
        }

        /// <summary>
        /// Searches the later rows for one with an entry; past the last row it hands off to
        /// FindNextEntryFunc so navigation leaves the table.
        /// </summary>
        private FieldEntryViewModel FindNextEntry(GroupTableRowViewModel currentRow)
        {
            int i = Rows.IndexOf(currentRow);
            while (++i < Rows.Count)
            {
                var entry = Rows[i].FindFirstEntry();
                if (entry != null)
                {
                    return entry;
                }
            }
            return FindNextEntryFunc(this);
        }

        /// <summary>
        /// Mirror search backwards, taking each earlier row's last entry.
        /// </summary>
        private FieldEntryViewModel FindPerviousEntry(GroupTableRowViewModel currentRow)
        {
            int i = Rows.IndexOf(currentRow);
            while (--i >= 0)
            {
                var entry = Rows[i].FindLastEntry();
                if (entry != null)
                {
                    return entry;
                }
            }
            return FindPerviousEntryFunc(this);
        }
    }
}
