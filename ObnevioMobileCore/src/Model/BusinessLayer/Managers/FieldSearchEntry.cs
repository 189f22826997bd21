/*
 * A search-form row for one template field. It works out which editor applies (text, list, number,
 * date or time) from the field's type and list values, and it holds the criteria the user enters,
 * raising change notifications so bound views refresh. Picking a list value toggles Value, reloads
 * the template and asks the service for form-logic values for that change. Entries whose dynamic
 * lists come back can then replace their counterparts in the current search playground. The
 * number, date and unit option pickers build a list dialog from enum values, and the date and time
 * pickers share ShowDateTimePicker, which joins the dialog's date and time into one value for a
 * callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using Obnevio.Mobile.Core.Network.Metadata;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Service;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers
{
    public class FieldSearchEntry : MvxNotifyPropertyChanged
    {
        /// <summary>
        /// Source of the display name, type checks, ID and static list values used throughout.
        /// </summary>
        public FieldInfo Field { get; }
        /// <summary>
        /// Values supplied by the form-logic reload. When it is non-empty it takes priority over
        /// Field.ListValues, both in IsListField and in the picker.
        /// </summary>
        public List<String> DynamicFieldList { get; set; }
        /// <summary>
        /// Defaults to 0. It is used to fetch the template, it is sent in the form-logic request,
        /// and it is copied into every entry rebuilt by ReloadTemplateFields.
        /// </summary>
        public int TemplateId { get; }


        public FieldSearchEntry(FieldInfo field, int templateId = 0)
        {
            Field = field;
            TemplateId = templateId;
        }

        public String Name
        {
            get { return Field.DisplayName; }
        }


        private String _value;
        public string Value
        {
            // A null or empty backing value reads as "", so bindings and the form-logic request
            // never see null.
            get
            {
                if (String.IsNullOrEmpty(_value))
                {
                    return "";
                }
                else
                {
                    return _value;
                }
            }

            set
            {
                _value = value;
                RaisePropertyChanged(() => Value);
            }
        }

		#region Text Field

		public Boolean IsTextField
        {
            get
            {
                // A string-typed field that has list values counts as a list field, not a text
                // field.
                return !IsListField && Field.Type == FieldType.FIELD_TYPE_STRING;
            }
        }


		public string ToText
		{
			get
			{
				return Strings.UI_TO;
			}
		}

		public string AndText
		{
			get
			{
				return Strings.UI_AND;
			}
		}

		#endregion

		#region List Field
		public bool HasDynamicListValues
		{
			get
			{
				// A null list yields null, and null > 0 is false, so a missing list counts as no
				// values.
				return DynamicFieldList?.Count > 0;
			}
		}

		public bool HasListValues
		{
			get
			{
				return HasDynamicListValues || Field.ListValues?.Count > 0;
			}
		}

		public Boolean IsListField
        {
            get
            {
                // For example, a string field with three dynamic values is a list field. A
                // list-type field with null ListValues and no dynamic values is not.
                return (HasDynamicListValues || (Field.Type == FieldType.FIELD_TYPE_LIST)) && HasListValues;
            }
        }


        /// <summary>
        /// Each read of this property builds a new command instance.
        /// </summary>
        public ICommand PickListValueCommand { get { return new MvxCommand(ShowListPickerDialog); } }

        /// <summary>
        /// If no dynamic values exist and the static list is capped or missing, the list is fetched
        /// first and this method re-enters from the fetch callback. If neither fetch branch
        /// applies, it returns without showing a dialog.
        /// </summary>
        void ShowListPickerDialog()
        {
            if ((DynamicFieldList?.Count ?? 0) == 0)
            {
                if (Field.ListValuesCapped || Field.ListValues == null)
                {
                    // Below that service version the full field definition is requested. Otherwise
                    // the field list is fetched only when the addon setting allows it.
                    if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1000AndUp)
                    {
                        Mvx.IoCProvider.Resolve<IFieldManager>().GetFieldDefinitions(new List<int>() { Field.ID }, () =>
                        {
                            ShowListPickerDialog();
                        });
                    }
                    else if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonCanRetrieveFieldList)
                    {
                        Mvx.IoCProvider.Resolve<IFieldManager>().GetFieldList(Field.ID, () =>
                        {
                            ShowListPickerDialog();
                        });
                    }

                    // The dialog is never shown on this pass; only the re-entry from the callback
                    // reaches it.
                    return;
                }
            }

            // Dynamic values win over static ones when both exist.
            List<string> fieldValues = DynamicFieldList?.Count > 0 ? DynamicFieldList : Field.ListValues;
            // The item equal to the current Value is preselected.
            TextListPickerDialogViewModel vm = new TextListPickerDialogViewModel
            {
                Items = fieldValues.Select(t => new ListPickerDialogItem
                {
                    ItemText = t,
                    IsSelected = t == Value
                }).ToList(),
                Title = Field.DisplayName,
            };
            Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialog(vm, result =>
                {
                    if (result.IsCanceled)
                    {
                        return;
                    }

                    // Picking the item that is already selected clears the value. For example,
                    // Value "Red" and a pick of "Red" sets _value to null, and Value then reads
                    // "".
                    if (result.SelectedItem.ItemText == Value)
                    {
                        _value = null;
                    }
                    else
                    {
                        _value = result.SelectedItem.ItemText;
                    }

                    // The backing field is written directly above, so one notification here covers
                    // both the set and the clear branch.
                    RaisePropertyChanged(() => Value);

                    // The reload runs after every confirmed pick, including a clear, because the
                    // form-logic values depend on this field's value.
                    ReloadTemplateFields();
                });
        }

        /// <summary>
        /// Shows a progress dialog, whose token is needed later to close it, and updates the
        /// template. Inside the async callback it awaits the form-logic values, then on the main
        /// thread builds a fresh entry per template field. Entries with a non-empty returned list
        /// may replace the playground entry at the same index.
        /// </summary>
        void ReloadTemplateFields()
        {
            string token = BaseViewModel.Instance.ShowProgressDialog("", "");
            Mvx.IoCProvider.Resolve<ITemplateManager>().GetTemplate(TemplateId).Update(async (template) =>
            {
                var dynamicLists = await ReloadDynamicFields(template);
                InvokeOnMainThread(() =>
                {
                    foreach (FieldSearchEntry fieldSearchEntry in template.Select(f => new FieldSearchEntry(f, TemplateId)))
                    {
                        // Only fields for which the service returned at least one value are
                        // considered.
                        if (dynamicLists.ContainsKey(fieldSearchEntry.Field.ID) && dynamicLists[fieldSearchEntry.Field.ID] != null && dynamicLists[fieldSearchEntry.Field.ID].Count > 0)
                        {
                            // The saved entry is matched by field ID, and its index is needed so
                            // the replacement keeps the same position in the list.
                            FieldSearchEntry itemFromSave = Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground.TemplateFieldSearchEntries.FirstOrDefault(x => x.Field.ID == fieldSearchEntry.Field.ID);
                            int indexOfItemFromSave = Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground.TemplateFieldSearchEntries.IndexOf(itemFromSave);

                            // Despite the names, oldList holds the list just returned and newList
                            // holds the saved entry's current list.
                            List<string> oldList = dynamicLists[fieldSearchEntry.Field.ID];
                            List<string> newList = itemFromSave.DynamicFieldList;
                            // Replacement happens when the saved entry has no value or its list
                            // changed. For example, saved value "A" with list [A,B] and a returned
                            // [A,B] is kept. A returned [A,C] replaces it with a fresh entry whose
                            // Value reads "" and whose other criteria are unset.
                            if (string.IsNullOrEmpty(itemFromSave.Value) || !ListUtil<string>.AreEqual(oldList, newList))
                            {
                                fieldSearchEntry.DynamicFieldList = dynamicLists[fieldSearchEntry.Field.ID];
                                Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground.TemplateFieldSearchEntries[indexOfItemFromSave] = fieldSearchEntry;
                            }
                        }
                    }
                });
                // Uses the token from the opening of the progress dialog, and runs only after
                // ReloadDynamicFields has completed.
                BaseViewModel.Instance.CloseDialog(token);
            });
        }

        /// <summary>
        /// Sends a single field change (this field's name and its current Value, "" when cleared)
        /// for entry 0 of this template. It returns a map from field ID to the returned values,
        /// limited to fields the template contains. On a send error or an empty template the map is
        /// empty.
        /// </summary>
        async Task<Dictionary<int, List<string>>> ReloadDynamicFields(Template template)
        {
            Dictionary<int, List<string>> dynamicLists = new Dictionary<int, List<string>>();
            List<GetFormLogicValuesRequest.FieldChange> fieldChanges = new List<GetFormLogicValuesRequest.FieldChange>();
            fieldChanges.Add(new GetFormLogicValuesRequest.FieldChange()
            {
                name = Field.Name,
                value = new List<string>() { Value }
            });
            var wsObj = new GetFormLogicValuesWS()
            {
                RequestData = new GetFormLogicValuesRequest()
                {
                    entryId = 0,
                    templateId = TemplateId,
                    fieldChanges = fieldChanges
                }
            };
            // SendAsync reports failure as true, so a true result returns the empty map.
            var hasError = await wsObj.SendAsync();
            if (hasError)
                return dynamicLists;

            var response = wsObj.ResponseData;
            
            // Checked after the send, so an empty template still issues the request but discards
            // the response.
            if (template.Count == 0)
            {
                return new Dictionary<int, List<string>>();
            }

            foreach (var item in response)
            {
                // Response keys without a matching template field are skipped.
                if(template.GetField(item.Key) != null)
                    dynamicLists.Add(item.Key, item.Value);
            }

            return dynamicLists;
        }


        #endregion

        #region Number Field

        public Boolean IsNumberField
        {
            get
            {
                // Short, long and generic number types all use the number editor.
                return Field.Type == FieldType.FIELD_TYPE_SHORT
                    || Field.Type == FieldType.FIELD_TYPE_LONG
                    || Field.Type == FieldType.FIELD_TYPE_NUMBER;
            }
        }

        private NumberFieldSearchOption _numberSearchOption;
        public NumberFieldSearchOption NumberSearchOption
        {
            get
            {
                return _numberSearchOption;
            }

            set
            {
                // Besides the option itself, the between flag, the display string and
                // NumberCriteria1 are re-announced so dependent bindings refresh.
                _numberSearchOption = value;
                RaisePropertyChanged(nameof(NumberSearchOption));
                RaisePropertyChanged(() => NumberSearchOption);
                RaisePropertyChanged(() => ShowNumberBetween);
                RaisePropertyChanged(() => NumberSearchOptionString);
                RaisePropertyChanged(() => NumberCriteria1);
            }
        }

        public String NumberSearchOptionString
        {
            get { return NumberSearchOption.ToFriendlyString(); }
        }

        public ICommand ChangeNumberSearchOptionCommand
        {
            get
            {
                // Lists every enum member with the current one marked. A confirmed pick goes
                // through the setter so the dependent notifications fire.
                return new MvxCommand(() =>
                {
                    Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialog(new TextListPickerDialogViewModel()
                    {
                        Title = Field.DisplayName,
                        Items = System.Enum.GetValues(typeof(NumberFieldSearchOption)).OfType<NumberFieldSearchOption>().Select(en => new ListPickerDialogItem()
                        {
                            ItemId = (int)en,
                            ItemText = en.ToFriendlyString(),
                            IsSelected = en == NumberSearchOption
                        }).ToList(),
                    }, (result) =>
                    {
                        if (!result.IsCanceled)
                        {
                            // Enum.GetValues lists members in ascending value order, and the
                            // picked position is cast straight to the enum.
                            NumberSearchOption = (NumberFieldSearchOption)result.SelectedIndex;
                        }
                    });
                });
            }
        }

        /// <summary>
        /// Plain auto-property that raises no change notification when set.
        /// </summary>
        public string NumberCriteria1 { get; set; }

        public string NumberCriteria2 { get; set; }

		public bool ShowNumberBetween
		{
			get
			{
                // True only for Between, the single option that shows a second number input.
                return NumberSearchOption == NumberFieldSearchOption.Between;
            }
		}

		#endregion

		#region Date Field

		public Boolean IsDateField
        {
            get
            {
                // Date and date-time fields share this editor; the type decides the picker mode
                // and formatting below.
                return Field.Type == FieldType.FIELD_TYPE_DATE || Field.Type == FieldType.FIELD_TYPE_DATETIME;
            }
        }

        private DateFieldSearchOption _dateSearchOption;
        public DateFieldSearchOption DateSearchOption
        {
            get
            {
                return _dateSearchOption;
            }

            set
            {
                // All four visibility flags are re-announced because any option change can switch
                // which date inputs show.
                _dateSearchOption = value;
                RaisePropertyChanged(nameof(DateSearchOption));
                RaisePropertyChanged(() => DateSearchOptionString);
                RaisePropertyChanged(() => ShowDateBetween);
                RaisePropertyChanged(() => ShowDateRelative);
                RaisePropertyChanged(() => ShowDateSingle);
                RaisePropertyChanged(() => ShowDateNone);
            }
        }

        public String DateSearchOptionString
        {
            get { return DateSearchOption.ToFriendlyString(); }
        }

        public ICommand ChangeDateSearchOptionCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialog(new TextListPickerDialogViewModel()
                    {
                        Title = Field.DisplayName,
                        Items = System.Enum.GetValues(typeof(DateFieldSearchOption)).OfType<DateFieldSearchOption>().Select(en => new ListPickerDialogItem()
                        {
                            ItemId = (int)en,
                            ItemText = en.ToFriendlyString(),
                            IsSelected = en == DateSearchOption
                        }).ToList(),
                    }, (result) =>
                    {
                        if(!result.IsCanceled)
                        {
                            DateSearchOption = (DateFieldSearchOption)result.SelectedIndex;
                        }
                    });
                });
            }
        }

        /// <summary>
        /// Raises no notification itself; the pick command raises DateCriteria1String instead.
        /// </summary>
        public DateTime? DateCriteria1 { get; set; }

        public String DateCriteria1String
        {
            get
            {
                IDateTimeUtil dtUtil = Mvx.IoCProvider.Resolve<IDateTimeUtil>();
                if (DateCriteria1 != null)
                {
                    // The first date shows date only when the option is On or the field is
                    // date-only. For example, a date-time field shows just the date under On, but
                    // date and time under Before.
                    return (DateSearchOption == DateFieldSearchOption.On || Field.Type == FieldType.FIELD_TYPE_DATE) ? dtUtil.FormatDate(DateCriteria1.Value) : dtUtil.FormatDateTime(DateCriteria1.Value);
                }
                else
                {
                    // Returns a single space rather than an empty string when no date is chosen.
                    return " ";
                }
            }
        }

        public ICommand PickDate1Command
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // The picker mode follows the field type, and it opens at the current
                    // criterion or at the current time when unset.
                    ShowDateTimePicker((Field.Type == FieldType.FIELD_TYPE_DATE) ? DateTimePickerType.Date : DateTimePickerType.DateTime, DateCriteria1 ?? DateTime.Now, (dt) =>
                    {
                        // Date-only fields drop any time part via Date.
                        DateCriteria1 = (Field.Type == FieldType.FIELD_TYPE_DATE) ? dt.Date : dt;
                        RaisePropertyChanged(() => DateCriteria1String);
                    });
                });
            }
        }

        public DateTime? DateCriteria2 { get; set; }

        public String DateCriteria2String
        {
            get
            {
                IDateTimeUtil dtUtil = Mvx.IoCProvider.Resolve<IDateTimeUtil>();
                if (DateCriteria2 != null)
                {
                    // Unlike the first criterion, the format here depends only on the field type.
                    return (Field.Type == FieldType.FIELD_TYPE_DATE) ? dtUtil.FormatDate(DateCriteria2.Value) : dtUtil.FormatDateTime(DateCriteria2.Value);
                }
                else
                {
                    return " ";
                }
            }
        }

        public ICommand PickDate2Command
        {
            get
            {
                return new MvxCommand(() =>
                {
                    ShowDateTimePicker((Field.Type == FieldType.FIELD_TYPE_DATE) ? DateTimePickerType.Date : DateTimePickerType.DateTime, (DateCriteria2 ?? DateTime.Now), (dt) =>
                    {
                        // Date-only fields keep only the date part, as for the first criterion.
                        DateCriteria2 = (Field.Type == FieldType.FIELD_TYPE_DATE) ? dt.Date : dt;
                        RaisePropertyChanged(() => DateCriteria2String);
                    });
                });
            }
        }

        /// <summary>
        /// Free-text amount that goes with RelativeTimeSpanUnit; it raises no change notification.
        /// </summary>
        public string RelativeTimeSpanAmount { get; set; }

        private DateFieldSearchUnit _relativeTimeSpanUnit;
        public DateFieldSearchUnit RelativeTimeSpanUnit
        {
            get
            {
                return _relativeTimeSpanUnit;
            }

            set
            {
                // The display string is re-announced along with the unit.
                _relativeTimeSpanUnit = value;
                RaisePropertyChanged(nameof(RelativeTimeSpanUnit));
                RaisePropertyChanged(() => RelativeTimeSpanUnitString);
            }
        }

        public String RelativeTimeSpanUnitString
        {
            get { return RelativeTimeSpanUnit.ToFriendlyString(); }
        }

        public ICommand ChangeRelativeTimeSpanUnitCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialog(new TextListPickerDialogViewModel()
                    {
                        Title = Field.DisplayName,
                        Items = System.Enum.GetValues(typeof(DateFieldSearchUnit)).OfType<DateFieldSearchUnit>().Select(en => new ListPickerDialogItem()
                        {
                            ItemId = (int)en,
                            ItemText = en.ToFriendlyString(),
                            IsSelected = en == RelativeTimeSpanUnit
                        }).ToList(),
                    }, (result) =>
                    {
                        if (!result.IsCanceled)
                        {
                            // Same position-to-enum cast as the other option pickers.
                            RelativeTimeSpanUnit = (DateFieldSearchUnit)result.SelectedIndex;
                        }
                    });
                });
            }
        }

		public bool ShowDateNone
		{
			get
			{
                // True only when no date criterion is selected.
                return DateSearchOption == DateFieldSearchOption.None;
            }
		}

		public bool ShowDateBetween
        {
            get
            {
                return DateSearchOption == DateFieldSearchOption.Between;
            }
        }

        public bool ShowDateRelative
        {
            get
            {
                // Coming and Past both use the amount-and-unit inputs.
                return DateSearchOption == DateFieldSearchOption.Coming || DateSearchOption == DateFieldSearchOption.Past;
            }
        }

        public bool ShowDateSingle
        {
            get
            {
                // On, Before and After each use a single date input.
                return DateSearchOption == DateFieldSearchOption.On || DateSearchOption == DateFieldSearchOption.Before || DateSearchOption == DateFieldSearchOption.After;
            }
        }
        #endregion

        #region Time Field

        public Boolean IsTimeField
        {
            get
            {
                // Only the time type uses the time editor; date-time fields go to the date editor.
                return Field.Type == FieldType.FIELD_TYPE_TIME;
            }
        }

        public TimeSpan? TimeCriteria1 { get; set; }

        public String TimeCriteria1String
        {
            get
            {
                IDateTimeUtil dtUtil = Mvx.IoCProvider.Resolve<IDateTimeUtil>();
                if (TimeCriteria1 != null)
                {
                    // The TimeSpan is placed on a fixed day so the DateTime-based formatter can be
                    // used. Milliseconds are dropped.
                    return dtUtil.FormatTime(new DateTime(1970, 1, 1, TimeCriteria1.Value.Hours, TimeCriteria1.Value.Minutes, TimeCriteria1.Value.Seconds));
                }
                else
                {
                    return " ";
                }
            }
        }

        public ICommand PickTime1Command
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // The same fixed-day anchor seeds the picker, falling back to the current time
                    // when unset.
                    ShowDateTimePicker(DateTimePickerType.Time, TimeCriteria1 != null ? new DateTime(1970, 1, 1, TimeCriteria1.Value.Hours, TimeCriteria1.Value.Minutes, TimeCriteria1.Value.Seconds) : DateTime.Now, (dt) =>
                    {
                        // Only the time-of-day part of the picker result is kept.
                        TimeCriteria1 = dt.TimeOfDay;
                        RaisePropertyChanged(() => TimeCriteria1String);
                    });
                });
            }
        }

        public TimeSpan? TimeCriteria2 { get; set; }

        public String TimeCriteria2String
        {
            get
            {
                IDateTimeUtil dtUtil = Mvx.IoCProvider.Resolve<IDateTimeUtil>();
                if (TimeCriteria2 != null)
                {
                    // Same fixed-day formatting as the first time criterion.
                    return dtUtil.FormatTime(new DateTime(1970, 1, 1, TimeCriteria2.Value.Hours, TimeCriteria2.Value.Minutes, TimeCriteria2.Value.Seconds));
                }
                else
                {
                    return " ";
                }
            }
        }

        public ICommand PickTime2Command
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // Seeds the picker the same way as the first time criterion.
                    ShowDateTimePicker(DateTimePickerType.Time, TimeCriteria2 != null ? new DateTime(1970, 1, 1, TimeCriteria2.Value.Hours, TimeCriteria2.Value.Minutes, TimeCriteria2.Value.Seconds) : DateTime.Now, (dt) =>
                    {
                        TimeCriteria2 = dt.TimeOfDay;
                        RaisePropertyChanged(() => TimeCriteria2String);
                    });
                });
            }
        }
        #endregion

        /// <summary>
        /// Splits the given value into Date and Time for the dialog, titled with the field's
        /// display name. On confirm it adds the two back together, so a midnight date plus a 14:30
        /// time gives that day at 14:30. Cancel skips the callback, and a null callback is
        /// tolerated.
        /// </summary>
        void ShowDateTimePicker(DateTimePickerType type, DateTime dateTime, Action<DateTime> resultAction)
        {
			DateTimePickerDialogViewModel vm = new DateTimePickerDialogViewModel()
			{
				Title = Name,
                Date = dateTime.Date,
                Time = dateTime.TimeOfDay,
				OKText = Strings.UI_SET,
				DateTimeType = type,
			};

			Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialog(vm, (result) =>
			{
				if (result.IsCanceled)
				{
					return;
				}

                resultAction?.Invoke(result.Date + result.Time);
			});
		}
    }
}
