/*
 * Keeps a list of field definitions that are looked up by numeric ID, and can rebuild itself from
 * a server metadata response. Parsing copies each response item into a FieldInfo, then gives the
 * whole list to the field manager from the MvvmCross container to merge, so the container must be
 * set up first.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using static Obnevio.Mobile.Core.Network.Metadata.GetEntryMetadataResponse;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Metadata
{
    public class FieldList : List<FieldInfo>
    {
        public FieldInfo GetField(int id)
        {
            // If IDs repeat, this returns the first match. It returns null when no field has the
            // ID.
            return this.FirstOrDefault(x => x.ID == id);
        }

        public bool ContainsField(int id)
        {
            return this.Any(x => x.ID == id);
        }

        /// <summary>
        /// Only the first field with the ID is removed. An unknown ID does nothing.
        /// </summary>
        public void RemoveField(int id)
        {
            var field = GetField(id);
            if (field != null)
            {
                this.Remove(field);
            }
        }

        public virtual void ParseFieldList(List<EntryFieldData.FieldDataItem> list)
        {
            // The list is cleared first, so a null input leaves it empty and skips the merge
            // below.
            this.Clear();

            if (list == null)
            {
                return;
            }

            foreach (var field in list)
            {
                // The FieldType name is parsed case-insensitively and throws if it names no
                // member. An empty display name falls back to the field name.
                this.Add(new FieldInfo
                {
                    CanReadField = field.CanReadField,
                    CanWriteField = field.CanWriteField,
                    CanWriteOnceField = field.CanWriteOnceField,
                    Constraint = field.Constraint,
                    ConstraintErrorMsg = field.ConstraintErrorMsg,
                    DefaultValue = null,
                    ID = field.FieldID,
                    ListValues = field.ListValues,
                    ListValuesCapped = false,
                    MultiValued = field.MultiValued,
                    Name = field.FieldName,
                    DisplayName = string.IsNullOrEmpty(field.FieldDisplayName) ? field.FieldName : field.FieldDisplayName,
                    Required = field.Required,
                    Type = (FieldType)Enum.Parse(typeof(FieldType), field.FieldType, true),
                    Width = field.Width
                });
            }

            // Merging runs only after every item has been added, so the field manager sees the
            // complete list.
            var fieldManager = MvvmCross.Mvx.IoCProvider.Resolve<IFieldManager>();
            fieldManager.MergeAndUpdateFieldList(this);
        }
    }
}
