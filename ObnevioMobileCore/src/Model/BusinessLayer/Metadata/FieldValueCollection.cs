using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Metadata
{
    /// <summary>
    /// Stores a list of field values for the field along with meta data, 
    /// and a list of it's dependent fields if it is a parent field
    /// </summary>
    public class FieldValueCollection : List<FieldValue>
    {
        /// <summary>
        /// Dependent FieldValueCollections, will always be empty unless 
        /// this FieldValueCollection is for a parent field
        /// </summary>
        public readonly List<FieldValueCollection> Dependents = new List<FieldValueCollection>();

        /// <summary>
        /// Field Information
        /// </summary>
        public FieldInfo Info { get; set; }

        /// <summary>
        /// Sets the field value of the index specified
        /// </summary>
        /// <param name="index">The index of the field value this value will be assigned to </param>
        /// <param name="value">The new value</param>
        /// <param name="rowNumber">The row number the field value is on, should be null for non-table fields</param>
        /// <param name="valueChanged">Determines if the value of the field changed</param>
        /// <param name="isRemoved">Determines if the removed flag will be propagated when the value is the same</param>
        /// <returns>Returns if set was successful</returns>
        public bool SetValue(int index, string value, int? rowNumber, out bool valueChanged, bool isRemoved = false)
        {
            // Locking on the collection serialises concurrent writers; other code locking on the
            // same instance shares this lock.
            lock (this)
            {
                valueChanged = false;

                // Without write or write-once permission, or without Info, nothing is changed and
                // false is returned.
                if (index < 0 || Info == null || (!Info.CanWriteField && !Info.CanWriteOnceField))
                    return false;

                value = value ?? string.Empty;

                // Number values are normalised to '.' as the decimal separator, so "3,5" entered
                // under a comma culture is stored as "3.5".
                if (Info.Type == FieldType.FIELD_TYPE_NUMBER && System.Globalization.CultureInfo.CurrentCulture.NumberFormat.
                    NumberDecimalSeparator != ".")
                {
                    value = value.Replace(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, ".");
                }

                // For multi-valued fields the index counts only live slots (not removed, or
                // removed but changed), so removed entries are skipped when mapping to a list
                // position.
                if (Info.MultiValued)
                {
                    //Multivalued field try to find a gap
                    int nextEmptSlot = -1;
                    bool emptySlotFound = false;

                    for (int i = 0; i < Count; i++)
                    {
                        if ((!this[i].Removed || this[i].Changed))
                        {
                            ++nextEmptSlot;

                            if (nextEmptSlot == index)
                            {
                                index = i;
                                emptySlotFound = true;
                                break;
                            }
                        }
                    }

                    //No slot was found create new one
                    if (!emptySlotFound)
                    {
                        // If the requested live index lies beyond the end, blank slots flagged New
                        // are appended until it exists; for example, with two live slots and index
                        // 4, three slots are added and the last one is written.
                        for (; nextEmptSlot < index; ++nextEmptSlot)
                        {
                            this.Add(new FieldValue() { New = true });
                        }
                        //The new slot should be after the last element
                        index = Count - 1;
                    }
                }
                else if (index >= Count)
                {
                    //Index must be in the lookup table otherwise return error
                    return false;
                }

                //If the value and row number are the same do not update,
                //unless the removed flag is being propagated
                if (this[index].Value == value && (!rowNumber.HasValue || rowNumber == this[index].RowNumber) && !isRemoved)
                {
                    // An unchanged value and row is not marked changed, which keeps untouched
                    // entries out of the save; isRemoved forces the flags to update anyway.
                    return false;
                }

                //Set value
                if (Info.MultiValued)
                {
                    // In AND the user can delete one row in the middle of table, and then add another row to the end. 
                    // The deleted field value has to be marked removed, so it can be removed from the storage, even if 
                    // it is not marked as changed. For more detail refer to Jira 309
                    this[index].Removed = true;
                    // Multi-valued entries always carry Removed true; Changed false together with
                    // Removed true means the entry is deleted from storage.
                    this[index].Changed = !isRemoved;
                }
                else
                {
                    this[index].Removed = false;
                    this[index].Changed = true;
                }

                // valueChanged reports a real text change only, while the return value reports
                // that the flags were updated.
                valueChanged = (this[index].Value != value);
                this[index].Value = value;

                if (rowNumber.HasValue)
                {
                    this[index].RowNumber = rowNumber.Value;
                }

                return true;
            }
        }

        /// <summary>
        /// Resets the field's value to blank, and propagates to all dependant fields recursively
        /// </summary>
        public void ResetValuesPropagate(int? rowNumber = null)
        {
            // An empty collection gets a single blank value so that later code always has at least
            // one entry.
            if (Count == 0)
            {
                Add(new FieldValue());
            }
            else if (rowNumber != null)
            {
                // Only live values in the given row are blanked and kept, so the table row itself
                // is not removed.
                FieldValue[] fieldValues = this.Where(x => x.RowNumber == rowNumber && (!x.Removed || x.Changed)).ToArray();
                //If this is a dependant field for a table field with a specific row number trim the list down to the input values only, not remove row.
                foreach (var fv in fieldValues)
                {
                    fv.Value = "";
                    fv.Changed = true;
                    fv.Removed = false;
                }

            }
            else
            {
                // Without a row, every live value except the last is marked removed and the last
                // is blanked, leaving one empty value behind.
                FieldValue last = this.Last();

                foreach (FieldValue value in this.Where(x => (!x.Removed || x.Changed) && x != last))
                {
                    value.Value = "";
                    value.Changed = true;
                    value.Removed = true;
                }

                // The last value is marked changed only if it held text, so resetting an already
                // blank field creates no change.
                if (last.Value != "")
                {
                    last.Value = "";
                    last.Changed = true;
                    last.Removed = false;
                }
            }

            //Careful not to violate the order of the list values. For example for dependent field,
            //we need to keep the list values for the parent field.
            if (Info.ListValues !=null)
            {
                // Clearing mutates the list that may be shared with the FieldInfo this one was
                // updated from.
                Info.ListValues.Clear();
            }

            if (Dependents.Count > 0)
            {
                //We don't need to traverse the table for dependent, that will be done by the actual field it 
                //is calling reset from.
                foreach (var dependant in Dependents)
                {
                    // The same row number is passed down, so dependents reset only the matching
                    // row.
                    dependant.ResetValuesPropagate(rowNumber);
                }
            }
        }

        /// <summary>
        /// Retrieves all dependent fields of this field recursively
        /// </summary>
        /// <returns>Returns the dependant fields IDs for this field </returns>
        public List<int> GetDependentsRecursive()
        {
            List<int> dependants = new List<int>();
            // Recursion follows Dependents with no visited check, so a cycle between collections
            // would not terminate.
            if (Dependents != null)
            {
                foreach (var field in Dependents)
                {
                    // IDs are returned depth-first: each child comes before its own descendants.
                    dependants.Add(field.Info.ID);
                    dependants.AddRange(field.GetDependentsRecursive());
                }
            }

            return dependants;
        }

        /// <summary>
        /// Copies the field value collection, except for the dependents.
        /// NOTE: For copying table rows use the copy utility. Copy may reset
        /// the values of the table.
        /// </summary>
        /// <returns>A copy of the FieldValueCollection that does not copy the 
        /// dependent fields.</returns>
        public FieldValueCollection CopyExceptDependents(bool ext = false)
        {
            // Info is shared rather than copied, and Dependents starts empty.
            var copy = new FieldValueCollection
            {
                Info = this.Info
            };

            // With ext false, New and RowNumber are lost; table data needs ext true.
            copy.AddRange(this.Select(fv => ext ? fv.CopyExt() : fv.Copy()));

            return copy;
        }
    }
}
