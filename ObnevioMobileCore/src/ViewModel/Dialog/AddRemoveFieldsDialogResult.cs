/*
 * Builds a checklist of every field known to the field manager so the user can add or remove
 * fields, and returns the IDs of the fields whose checked state changed. SyncList builds the rows
 * right away if no field download is running, and also whenever the manager raises
 * FieldDownloadComplete; Dispose detaches that handler. Each row's IsChecked setter calls back
 * into CheckChanged, which keeps two pending lists of changed rows. OK turns those lists into ID
 * lists on the result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using Obnevio.Mobile.Core.Resources;
using MvvmCross;
using MvvmCross.Commands;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    public class AddRemoveFieldsDialogResult : BaseDialogResult
    {
        /// <summary>
        /// IDs of fields that were unchecked when the dialog opened and are checked when OK is
        /// pressed.
        /// </summary>
        public List<int> AddFields;
        /// <summary>
        /// IDs of fields that were checked when the dialog opened and are unchecked when OK is
        /// pressed.
        /// </summary>
        public List<int> RemoveFields;
    }

    public class AddRemoveFieldsDialogViewModel : BaseDialogViewModel<AddRemoveFieldsDialogResult>
    {
        private readonly Fields _fields;
        private readonly List<FieldInfo> _existingFields;

        public bool Initialized
        {
            // An empty field list counts as not initialized, so IsLoading stays true if the
            // manager returns no fields.
            get => Fields != null && Fields.Count > 0;
        }

        public bool IsLoading
        {
            get => !Initialized;
        }

        public List<AddRemoveFieldViewModel> Fields { get; set; }
        private readonly List<AddRemoveFieldViewModel> _addFields = new List<AddRemoveFieldViewModel>();
        private readonly List<AddRemoveFieldViewModel> _removeFields = new List<AddRemoveFieldViewModel>();

        /// <summary>
        /// Fields from this set start checked; its template fields also start disabled so they
        /// cannot be removed.
        /// </summary>
        public AddRemoveFieldsDialogViewModel(Fields fields)
        {
            _fields = fields;

            // While a download runs, the list is left null and the FieldDownloadComplete handler
            // builds it later.
            if (!Mvx.IoCProvider.Resolve<IFieldManager>().FieldDownloadInProgress)
            {
                SyncList();
            }

            Mvx.IoCProvider.Resolve<IFieldManager>().FieldDownloadComplete += Instance_FieldDownloadComplete;
            Title = Strings.UI_ADD_REMOVE_FIELDS;
        }

        /// <summary>
        /// With no Fields object, no row counts as a template field, so every row is enabled and
        /// only the given fields start checked.
        /// </summary>
        public AddRemoveFieldsDialogViewModel(List<FieldInfo> existingFields)
        {
            _existingFields = existingFields;

            if (!Mvx.IoCProvider.Resolve<IFieldManager>().FieldDownloadInProgress)
            {
                SyncList();
            }
            Mvx.IoCProvider.Resolve<IFieldManager>().FieldDownloadComplete += Instance_FieldDownloadComplete;
            Title = Strings.UI_ADD_REMOVE_FIELDS;
        }

        public override void Dispose()
        {
            base.Dispose();

            // Removing the handler stops the manager from calling SyncList on a disposed dialog.
            Mvx.IoCProvider.Resolve<IFieldManager>().FieldDownloadComplete -= Instance_FieldDownloadComplete;
        }

        void Instance_FieldDownloadComplete(object sender, EventArgs e)
        {
            SyncList();
        }

        private void SyncList()
        {
            // Replaces the whole row list with new row objects built from AllFields.
            Fields = new List<AddRemoveFieldViewModel>(Mvx.IoCProvider.Resolve<IFieldManager>().AllFields.Select(x =>
            {
                // A field is locked as a template field if it is in TemplateFields, or if geo
                // editing is disabled and it is the user's geo field.
                var isTemplateField = _fields != null && ((_fields.TemplateFields?.Contains(x) == true) || (_fields.DisableGeoEditing && x.ID == Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.IUserSettingsManager>().GeoFieldId));
                var isSupplementalField = _fields?.SupplementalFields?.Contains(x) == true || _existingFields?.Contains(x) == true;

                // CheckChangedAction is set in the initializer, after the constructor has set the
                // starting state, so that starting state never reaches CheckChanged.
                return new AddRemoveFieldViewModel(x, isTemplateField, isSupplementalField)
                {
                    CheckChangedAction = CheckChanged
                };
            }));
            // Uses the rows' CompareTo, which puts locked rows first, then checked rows, then
            // unchecked rows, each group sorted by name.
            Fields.Sort();
            // These notifications let a bound view leave its loading state and show the rows.
            RaisePropertyChanged(() => Initialized);
            RaisePropertyChanged(() => IsLoading);
            RaisePropertyChanged(() => Fields);
        }

        public ICommand ItemClickedCommand
        {
            get { return new MvxCommand<AddRemoveFieldViewModel>(ItemClicked); }
        }

        void ItemClicked(AddRemoveFieldViewModel field)
        {
            // Taps on locked template rows do nothing.
            if (!field.IsEnabled)
            {
                return;
            }

            field.IsChecked = !field.IsChecked;
        }

        /// <summary>
        /// Keeps each row in at most one pending list, recording only changes from its starting
        /// state. For example, a row that starts checked goes into _removeFields when it is
        /// unchecked, and leaves that list when it is checked again, so OK reports no change for
        /// it.
        /// </summary>
        void CheckChanged(AddRemoveFieldViewModel field)
        {
            if (!field.IsEnabled)
            {
                return;
            }

            // Both locks are always taken in the same order, add then remove.
            lock (_addFields)
            {
                lock (_removeFields)
                {
                    if (field.IsChecked)
                    {
                        if (_removeFields.Contains(field))
                        {
                            _removeFields.Remove(field);
                        }
                        else
                        {
                            _addFields.Add(field);
                        }
                    }
                    else
                    {
                        if (_addFields.Contains(field))
                        {
                            _addFields.Remove(field);
                        }
                        else
                        {
                            _removeFields.Add(field);
                        }
                    }
                }
            }
        }

        protected override void OK()
        {
            // Only the row IDs go into the result; the row objects stay with the dialog.
            Result = new AddRemoveFieldsDialogResult()
            {
                AddFields = _addFields.Select(x => x.ID).ToList(),
                RemoveFields = _removeFields.Select(x => x.ID).ToList(),
            };
            base.OK();
        }

        public class AddRemoveFieldViewModel : BaseViewModel, IComparable<AddRemoveFieldViewModel>
        {
            private bool _isChecked;

            /// <summary>
            /// Called on every IsChecked set, after the change notification.
            /// </summary>
            public Action<AddRemoveFieldViewModel> CheckChangedAction;

            public bool IsChecked
            {
                get { return _isChecked; }
                set
                {
                    _isChecked = value;
                    RaisePropertyChanged(() => IsChecked);

                    if (CheckChangedAction != null)
                    {
                        CheckChangedAction(this);
                    }
                }
            }

            public int ID { get; private set; }

            public string Name { get; private set; }

            public string Type { get; private set; }

            public bool IsEnabled { get; private set; }

            public AddRemoveFieldViewModel(FieldInfo field, bool isTemplateField, bool isSupplementalField)
            {
                // Sets the backing field directly, so the starting state raises no notification
                // and calls no callback.
                _isChecked = isTemplateField | isSupplementalField;
                IsEnabled = !isTemplateField;
                Name = field.DisplayName;
                // Wraps the type text in parentheses, so "Text" becomes "(Text)".
                Type = string.Format(@"({0})", field.TypeString);
                ID = field.ID;
            }

            /// <summary>
            /// Gives each row a weight: 2 if disabled plus 1 if checked. A higher weight sorts
            /// first, and equal weights fall back to a case-insensitive name compare. For example,
            /// a locked checked row (3) sorts before an enabled checked row (1), which sorts before
            /// an enabled unchecked row (0).
            /// </summary>
            public int CompareTo(AddRemoveFieldViewModel other)
            {
                var otherWeight = (other.IsEnabled ? 0 : 2) + (other.IsChecked ? 1 : 0);
                var ourWeight = (IsEnabled ? 0 : 2) + (IsChecked ? 1 : 0);
                if (ourWeight == otherWeight)
                {
                    return string.Compare(Name, other.Name, StringComparison.CurrentCultureIgnoreCase);
                }

                return otherWeight.CompareTo(ourWeight);
            }

            public ICommand ToggleCheckCommand
            {
                // Unlike ItemClicked, this does not check IsEnabled, but CheckChanged still
                // ignores disabled rows.
                get { return new MvxCommand(() => IsChecked = !IsChecked); }
            }
        }
    }
}
