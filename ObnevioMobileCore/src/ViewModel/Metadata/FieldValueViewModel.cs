/*
 * Backs one editable metadata field on a document form. It keeps the text shown to the user and
 * the value sent to the server, and derives read-only, clear, delete and picker flags from the
 * field type and the write permissions. It also exposes commands for clearing, deleting, moving
 * between fields, picking values, inserting tokens and scanning barcodes. For string fields,
 * setting Constraint turns a pattern into a per-character input mask that
 * ShouldTextFieldChangeCharacters applies on each keystroke, rewriting the text and caret itself.
 * PassValidation checks the committed value against the type ranges, against a numeric constraint
 * parsed by ParasNumConstraint into a tree of NumericValidator nodes, or against a regular
 * expression. The owner must assign the delegate fields, above all SetValueAction, before values
 * change, because value changes are pushed out through them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Text.RegularExpressions;
using System.Windows.Input;

using MvvmCross.Commands;
using Newtonsoft.Json;
using MvvmCross;

using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Metadata;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;

namespace Obnevio.Mobile.Core.ViewModel.Metadata
{
	public class FieldValueViewModel : BaseViewModel
	{
		/// <summary>
		/// These bounds are shared by the keystroke filter and PassValidation, so both reject the
		/// same values. MaxLongInt is larger than int.MaxValue, which is why the long paths parse
		/// into uint and long.
		/// </summary>
		public const int MaxShortInt = 64999;
		public const long MaxLongInt = 3999999999;
		public const double MinNumber = -9999999999999.0;
		public const double MaxNumber = 9999999999999.0;

		public bool IsImportEdoc { get; set; }

		public bool IsNewDocument { get; set; }

		public bool CanReadField { get; set; }

		public bool CanWriteField { get; set; }

		public bool CanWriteOnceField { get; set; }

		public int Id { get; set; }

		public string Name { get; set; }

		public FieldType Type { get; set; }

		public bool MultiValued { get; set; }

		/// <summary>
		/// When set, this predicate replaces the default CanDelete rule entirely.
		/// </summary>
		public System.Predicate<FieldValueViewModel> ShouldShowDelete;

		/// <summary>
		/// When ListValues is null or ListValuesCapped is true, ShowListPickerDialog fetches the
		/// list before it shows any dialog.
		/// </summary>
		public List<string> ListValues { get; set; }
		public bool ListValuesCapped { get; set; }

		public int Width { get; set; }

		public Action<FieldValueViewModel> DeleteAction;

		/// <summary>
		/// The DisplayValue setter, the pickers and non-silent ChangeValue calls invoke this with
		/// no null check, so it must be assigned before any of them run.
		/// </summary>
		public Action<FieldValueViewModel, string> SetValueAction;

		public Action<FieldValueViewModel> FocusAction;

		/// <summary>
		/// Returns the selection as (start, length); ApplyToken replaces that range only when the
		/// length is above zero.
		/// </summary>
		public Func<Tuple<int, int>> GetSelectionPositionFunc;

		/// <summary>
		/// The input mask built by the Constraint setter, one Reg per pattern position. A null list
		/// means the pattern uses unsupported syntax and keystroke masking is off.
		/// </summary>
		public List<Reg> RegexList;

		public Action UpdateListAction;

		public Action PickerDismissedAction;

		/// <summary>
		/// Maps a bracket expression that is exactly one POSIX class, compared ignoring case, to an
		/// equivalent .NET class. For example "[[:digit:]]" becomes "[\d]".
		/// </summary>
		private String ConvertPosixCharClass(string charClass)
		{
			if (charClass.Equals("[[:alnum:]]", StringComparison.CurrentCultureIgnoreCase))
			{
				return "[A-Za-z0-9]";
			}
			if (charClass.Equals("[[:word:]]", StringComparison.CurrentCultureIgnoreCase))
			{
				return "[\\w]";
			}
			if (charClass.Equals("[[:alpha:]]", StringComparison.CurrentCultureIgnoreCase))
			{
				return "[A-Za-z]";
			}
			if (charClass.Equals("[[:blank:]]", StringComparison.CurrentCultureIgnoreCase))
			{
				return "[ \\t]";
			}
			if (charClass.Equals("[[:cntrl:]]", StringComparison.CurrentCultureIgnoreCase))
			{
				return "[\\x00-\\x1F\\x7F]";
			}
			if (charClass.Equals("[[:digit:]]", StringComparison.CurrentCultureIgnoreCase))
			{
				return "[\\d]";
			}
			if (charClass.Equals("[[:graph:]]", StringComparison.CurrentCultureIgnoreCase))
			{
				return "[\\x21-\\x7E]";
			}
			if (charClass.Equals("[[:lower:]]", StringComparison.CurrentCultureIgnoreCase))
			{
				return "[a-z]";
			}
			if (charClass.Equals("[[:print:]]", StringComparison.CurrentCultureIgnoreCase))
			{
				return "[\\x20-\\x7E]";
			}
			if (charClass.Equals("[[:punct:]]", StringComparison.CurrentCultureIgnoreCase))
			{
				return "[-!\"#$%&'()*+,./:;<=>?@[\\\\\\]_`{|}~]";
			}
			if (charClass.Equals("[[:space:]]", StringComparison.CurrentCultureIgnoreCase))
			{
				// This one comes back without brackets. The resulting element "\s" still counts as
				// an input slot through the explicit \s test in the Constraint setter.
				return "\\s";
			}
			if (charClass.Equals("[[:upper:]]", StringComparison.CurrentCultureIgnoreCase))
			{
				return "[A-Z]";
			}
			if (charClass.Equals("[[:xdigit:]]", StringComparison.CurrentCultureIgnoreCase))
			{
				return "[A-Fa-f0-9]";
			}
			// Any other bracket expression, such as "[0-9]", is returned unchanged and becomes a
			// mask unit as written.
			return charClass;
		}

		private string _constraint;
		/// <summary>
		/// Setting this parses the pattern left to right into RegexList. Bracket expressions and
		/// class escapes become input slots, optionally with a {n,m} count, and other characters
		/// become fixed literals. Example: "AB-[[:digit:]]" yields literal A, literal B, literal
		/// '-' and one input slot "[\d]".
		/// </summary>
		public string Constraint {
			get {
				return _constraint;
			}
			set {
				_constraint = value;

				// Any parsed element found in this set aborts parsing, because quantifiers,
				// anchors, groups and alternation cannot be expressed as one unit per character.
				String specialResClass = "^$*+?.()|{}[]";

				RegexList = new List<Reg>();

				int i;
				// A null constraint leaves RegexList as an empty list rather than null.
				for (i = 0; _constraint != null && i < _constraint.Length; i++)
				{

					string element = "";
					bool hasCountLimit = false;

					List<int> nums = new List<int>();

					// Collects up to the first ']' that is not escaped by a backslash.
					if (_constraint[i] == '[')
					{
						for (; i < _constraint.Length && (_constraint[i] != ']' || _constraint[i - 1] == '\\'); i++)
						{
							element += _constraint[i];
						}

						// Consumes every consecutive ']', so a nested class such as "[[:alpha:]]"
						// stays one element instead of stopping after its first ']'.
						while (i < _constraint.Length && (_constraint[i] == ']'))
						{
							element += ']';
							i++;
						}
						string toBeReplace = element;

						// A count such as "{2,4}" is split on commas into nums [2, 4], and "{3}"
						// gives [3]. A piece that fails to parse becomes 0.
						if (i < _constraint.Length && (_constraint[i] == '{'))
						{
							string CountLimit = "";
							for (; (i < _constraint.Length && (_constraint[i] != '}') || (_constraint[i] == '}' && _constraint[i - 1] == '\\')); i++)
							{
								element += _constraint[i];
								if (_constraint[i] != '{')
								{
									CountLimit += _constraint[i];
								}
							}
							if (i < _constraint.Length && (_constraint[i] == '}'))
							{
								element += '}';
								hasCountLimit = true;
								foreach (string item in CountLimit.Split(','))
								{
									int.TryParse(item, out int num);
									nums.Add(num);
								}
							}
						}
						else
						{
							// Steps back onto the last ']' so the outer loop's increment lands on
							// the next unread character.
							i--;
						}

						string trans = ConvertPosixCharClass(toBeReplace);
						// Rewrites _constraint itself, so the getter and PassValidation see the
						// converted pattern. Replace also converts later identical copies. The
						// index then shifts by the length difference: "[[:digit:]]" (11 chars) to
						// "[\d]" (4 chars) moves i back by 7.
						_constraint = _constraint.Replace(toBeReplace, trans);
						i += trans.Length - toBeReplace.Length;
						element = element.Replace(toBeReplace, trans);
					}
					else if (_constraint[i] == '\\' && i < _constraint.Length - 1)
					{
						// An escape and the character after it form one two-character element, for
						// example "\d" or "\-".
						element = _constraint[i] + _constraint[i + 1].ToString();
						i++;
						// Same count parsing as for brackets. i is advanced onto '{' first, so the
						// brace goes into element but not into CountLimit.
						if (i < _constraint.Length - 1 && _constraint[i + 1] == '{')
						{
							i++;

							string CountLimit = "";
							for (; (i < _constraint.Length && (_constraint[i] != '}') || (_constraint[i] == '}' && _constraint[i - 1] == '\\')); i++)
							{
								element += _constraint[i];
								if (_constraint[i] != '{')
								{
									CountLimit += _constraint[i];
								}
							}
							if (i < _constraint.Length && (_constraint[i] == '}'))
							{
								element += '}';
								hasCountLimit = true;
								foreach (string item in CountLimit.Split(','))
								{
									int.TryParse(item, out int num);
									nums.Add(num);
								}
							}
						}
					}
					else if (_constraint[i] != '\\')
					{
						element = _constraint[i].ToString();
					}

					// Example: "a+" parses 'a', then '+' matches this set, so RegexList becomes
					// null and typing is no longer masked.
					if (specialResClass.Contains(element))
					{
						RegexList = null;
						break;
					}

					// Character classes, class escapes and anything carrying a count become
					// modifiable slots that the user fills. A count is passed on only when at
					// least one number was read.
					if ((element[0] == '[' || element == @"\w" || element == @"\W" || element == @"\d" || element == @"\D" || element == @"\s" || element == @"\S" || element == @".") || hasCountLimit)
					{
						if (hasCountLimit && nums.Count > 0)
						{
							RegexList.Add(new RegUnit(element, true, nums));
						}
						else
						{
							RegexList.Add(new RegUnit(element, true));
						}
					}
					else
					{
						// A literal the user never types; the keystroke filter inserts it into the
						// text itself.
						RegexList.Add(new RegUnit(element, false));
					}

				}
			}
		}

		public string ConstraintErrorMsg { get; set; }

		public Func<FieldValueViewModel, FieldValueViewModel> FindNext { get; set; }

		public Func<FieldValueViewModel, FieldValueViewModel> FindPervious { get; set; }

		public Func<Action<DateTime, Action<DateTime>>> DatePickerFactory { get; set; }

		public Func<Action<TimeSpan, Action<TimeSpan>>> TimePickerFactory { get; set; }

		private bool _isHighlighted = false;
		public bool IsHighlighted
		{
			get
			{
				return _isHighlighted;
			}
			set
			{
				_isHighlighted = value;
				RaisePropertyChanged(() => IsHighlighted);
			}
		}

		public void OnFocus()
		{
			if (FocusAction != null)
			{
				FocusAction(this);
			}
		}

		/// <summary>
		/// New documents use the write-once permission and existing ones use the normal write
		/// permission. BLOB fields are read-only either way.
		/// </summary>
		public bool IsReadOnly
		{
			get
			{
				return IsNewDocument ? !CanWriteOnceField || Type == FieldType.FIELD_TYPE_BLOB : !CanWriteField || Type == FieldType.FIELD_TYPE_BLOB;
			}
		}

		/// <summary>
		/// Combines only the two write flags; unlike IsReadOnly, neither the field type nor
		/// IsNewDocument is considered.
		/// </summary>
		public bool InvertedIsReadOnly
		{
			get
			{
				return CanWriteField || CanWriteOnceField;
			}
		}

		public string ServerValue { get; set; }

		private string _displayValue;
		public string DisplayValue
		{
			get
			{
				return _displayValue;
			}
			// Each user edit clears any error shown and mirrors the text into ServerValue before
			// pushing it out. The pickers bypass this setter because their display text is
			// formatted differently from the server value.
			set
			{
				_displayValue = value;
				SetError("");
				RaisePropertyChanged(() => DisplayValue);
				RaisePropertyChanged(() => CanClear);
				RaisePropertyChanged(() => DisplayDateTimePickerIcon);

				ServerValue = value;
				SetValueAction(this, ServerValue);
			}
		}

		/// <summary>
		/// A new command is created on each access; it routes the bound text through the
		/// DisplayValue setter.
		/// </summary>
		public ICommand DisplayValueChangedCommand
		{
			get
			{
				return new MvxCommand<string>(v => DisplayValue = v);
			}
		}

		/// <summary>
		/// Writes the backing field directly, so construction raises no notifications and does not
		/// call SetValueAction. The display and server values may differ, for example for formatted
		/// dates.
		/// </summary>
		public FieldValueViewModel(string value, string serverValue)
		{
			_displayValue = value;
			ServerValue = serverValue;
		}

		/// <summary>
		/// Clearing is offered only for a non-empty, writable value of a type the user can edit as
		/// text or through a date or time picker.
		/// </summary>
		public bool CanClear
		{
			get
			{
				return !string.IsNullOrEmpty(DisplayValue) && Type != FieldType.FIELD_TYPE_LIST && !IsReadOnly && Type != FieldType.FIELD_TYPE_BLOB && Type != FieldType.FIELD_TYPE_UNKNOWN;
			}
		}

		public bool IsListInput
		{
			get
			{
				switch (Type)
				{
					case FieldType.FIELD_TYPE_LIST:
						return true;
					default:
						return false;
				}
			}
		}

		public bool IsTimeInput
		{
			get
			{
				switch (Type)
				{
					case FieldType.FIELD_TYPE_DATE:
						return true;
					case FieldType.FIELD_TYPE_DATETIME:
						return true;
					case FieldType.FIELD_TYPE_TIME:
						return true;
					default:
						return false;
				}
			}
		}

		public bool IsTextInput
		{
			get
			{
				switch (Type)
				{
					case FieldType.FIELD_TYPE_LONG:
						return true;
					case FieldType.FIELD_TYPE_NUMBER:
						return true;
					case FieldType.FIELD_TYPE_SHORT:
						return true;
					case FieldType.FIELD_TYPE_STRING:
						return true;
					default:
						return false;
				}
			}
		}

		public bool IsTimeOrTextInput
		{
			get
			{
				return IsTimeInput || IsTextInput;
			}
		}


		/// <summary>
		/// Time inputs show either the picker icon or the clear button, never both: the icon
		/// appears only while CanClear is false.
		/// </summary>
		public bool DisplayDateTimePickerIcon
		{
			get
			{
				return IsTimeInput && !CanClear;
			}
		}

		public ICommand ClearCommand
		{
			get
			{
				return new MvxCommand(Clear);
			}
		}

		public void Clear()
		{
			DisplayValue = "";
		}


		/// <summary>
		/// The predicate, when present, decides alone. Otherwise only writable values of
		/// multi-valued fields can be removed.
		/// </summary>
		public bool CanDelete
		{
			get
			{
				if (ShouldShowDelete != null)
				{
					return ShouldShowDelete(this);
				}
				return MultiValued && (CanWriteField || CanWriteOnceField);
			}
		}

		/// <summary>
		/// CanDelete can depend on sibling values through ShouldShowDelete, so the owner calls this
		/// when those change.
		/// </summary>
		public void NotifyCanDeleteChange()
		{
			RaisePropertyChanged(() => CanDelete);
		}

		public ICommand DeleteCommand
		{
			get
			{
				return new MvxCommand(Delete);
			}
		}

		private void Delete()
		{
			if (DeleteAction != null)
			{
				DeleteAction(this);
			}
		}

		/// <summary>
		/// Uses JumpNext rather than FindNext. When no next field exists, the current field resigns
		/// focus instead.
		/// </summary>
		public ICommand NextCommand
		{
			get
			{
				return new MvxCommand(() =>
				{
					FieldValueViewModel nextField = JumpNext(this);

					if (nextField != null)
					{
						nextField.FocusCommand.Execute(null);
					}
					else
					{
						ResignResponseCommand.Execute(null);
					}
				});
			}
		}
		/// <summary>
		/// Scrolls to this field before moving focus back. JumpPervious and ScrollToFieldAction
		/// must both be assigned.
		/// </summary>
		public ICommand PerviousCommand
		{
			get
			{
				return new MvxCommand(() =>
				{
					FieldValueViewModel perivousField = JumpPervious(this);

					if (perivousField != null)
					{
						ScrollToFieldAction(this);
						perivousField.FocusCommand.Execute(null);
					}
					else
					{
						ResignResponseCommand.Execute(null);
					}
				});
			}
		}

		/// <summary>
		/// Assigned by the view; NextCommand and PerviousCommand execute it on other instances, so
		/// every reachable field needs it set.
		/// </summary>
		public ICommand FocusCommand
		{
			set;
			get;
		}

		public ICommand ResignResponseCommand
		{
			set;
			get;
		}

		public string NextTitle
		{
			get
			{
				return Resources.Strings.UI_NEXT;
			}
		}

		public string PreviousTitle
		{
			get
			{
				return Resources.Strings.UI_PREVIOUS;
			}
		}
		/// <summary>
		/// Exposes the method as a delegate so platform views can bind it as their text-change
		/// hook.
		/// </summary>
		public Func<String, int, int, String, Action<string>, Action<int>, bool> ShouldTextFieldChangeCharactersFunc
		{
			get
			{
				return ShouldTextFieldChangeCharacters;
			}
		}
		/// <summary>
		/// Decides whether the platform may apply an edit that replaces length characters at
		/// location in origin with replacementString. Numeric types only accept or reject. Masked
		/// strings rebuild the text themselves through setOriginText, setStaticIndex (caret) and
		/// DisplayValue, and then return false. Types with no branch here accept every edit.
		/// </summary>
		public bool ShouldTextFieldChangeCharacters(String origin, int location, int length, string replacementString, Action<string> setOriginText, Action<int> setStaticIndex)
		{
			if (Type == FieldType.FIELD_TYPE_SHORT)
			{
				// Checks the text as it would look after the edit. Example: origin "6499",
				// location 4, length 0, replacement "9" gives "64999" and is accepted, while
				// "65000" is rejected. An empty result is allowed so the field can be cleared.
				string before = origin.Substring(0, location);
				string after = origin.Substring(location + length);
				string result = before + replacementString + after;

				int num = 0;
				return result == "" || (result[0] != '+' && int.TryParse(result, out num) && (num <= MaxShortInt) && !(num < 0));
			}
			else if (Type == FieldType.FIELD_TYPE_LONG)
			{
				string before = origin.Substring(0, location);
				string after = origin.Substring(location + length);
				string result = before + replacementString + after;

				// uint is used because MaxLongInt exceeds the int range; a leading minus sign
				// fails to parse.
				uint num = 0;
				return result == "" || (result[0] != '+' && uint.TryParse(result, out num) && (num <= MaxLongInt) && !(num < 0));
			}
			else if (Type == FieldType.FIELD_TYPE_NUMBER)
			{
				string before = origin.Substring(0, location);
				string after = origin.Substring(location + length);
				string result = before + replacementString + after;

				// The separator comes from the current culture and is escaped with a backslash, so
				// '.' or ',' is matched literally.
				var sep = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

				// Allows a '+' or no sign with up to 13 integer and 5 decimal digits, or a '-'
				// with up to 12 and 5, or up to 13 and 4. Every part is optional, so "", "-" and
				// "12." match, which lets the user type through incomplete states.
				Regex regex = new Regex(@"^(\+?\d{0,13}(\" + sep + @"\d{0,5})?)$|^(\-?\d{0,12}(\" + sep + @"\d{0,5})?)$|^(\-?\d{0,13}(\" + sep + @"\d{0,4})?)$", RegexOptions.ECMAScript);

				return regex.IsMatch(result);
			}
			else if (Type == FieldType.FIELD_TYPE_STRING)
			{
				// A Width of zero or less means no length limit. The check uses the length the
				// text would have after the edit.
				if (Width > 0 && origin.Length + replacementString.Length - length > Width)
				{
					// Off iOS, the text and caret are pushed back explicitly so the view shows the
					// unchanged value.
					if (BaseApp.Platform != PlatformType.iOS)
					{
						setOriginText(origin);
						setStaticIndex(location);
					}
					return false;
				}

				if (String.IsNullOrEmpty(Constraint) || RegexList == null)
					return true;

				// Text that begins with a token such as "%(name)" from ApplyToken is typed freely
				// and not masked.
				if (origin.StartsWith("%("))
					return true;

				// Count mode applies only when the whole mask is a single unit with a count, such
				// as "[\d]{2,4}". Otherwise each unit holds one character.
				bool hasCountLimit = RegexList.Count == 1 && RegexList[0].GetCountLimit().Count > 0;
				int n = 0;

				// Without a count, the text can never be longer than the number of mask units. For
				// "[\d][\d]-[\d]" that limit is four characters.
				if (!hasCountLimit && origin.Length + replacementString.Length - length > RegexList.Count)
				{
					if (BaseApp.Platform != PlatformType.iOS)
					{
						setOriginText(origin);
						setStaticIndex(location);
					}
					return false;
				}

				List<Reg> RegExpression = new List<Reg>();
				List<Reg> Satisfied = new List<Reg>();
				String SatisfiedString = "";


				// Rebuilds the current text as units. Characters under input slots are kept as
				// modifiable content, and characters under literals become non-modifiable
				// placeholders, because the literals are re-emitted from the mask later.
				for (n = 0; n < origin.Length; n++)
				{
					if (hasCountLimit ? (RegexList[0].CanBeModify()) : (RegexList[n].CanBeModify()))
					{
						RegExpression.Add(new ContentUnit(origin[n].ToString(), true));
					}
					else
					{
						RegExpression.Add(new ContentUnit(" ", false));
					}
				}

				// True when the replaced range covers at least one user-typed character.
				bool isSubString = false;

				for (n = location; n < location + length; n++)
				{
					if (RegExpression[n].CanBeModify())
						isSubString = true;
				}

				// A deletion that covers only literals is widened backwards to the previous user
				// character. Example: with mask "[\d][\d]-[\d]" and text "12-", backspacing over
				// '-' (location 2, length 1) widens to location 1, length 2, so '2' and '-' both
				// go and the result is "1".
				if (replacementString.Length == 0 && !isSubString)
				{
					for (n = location; n > 0 && n < RegExpression.Count && !RegExpression[n].CanBeModify(); n--)
					{
						length++;
					}
					location = n;
				}
				// Marking units non-modifiable removes them from the characters collected below.
				for (n = location; n < (location + length); n++)
				{
					RegExpression[n].SwitchModifyToFalse();
				}
				for (n = 0; n < replacementString.Length; n++)
				{
					RegExpression.Insert(location + n, new ContentUnit(replacementString[n].ToString(), true));
				}
				int EndPoint = 0;

				// The end-point mark records where the caret belongs. It goes on the last inserted
				// character, or, for a deletion, on the nearest user character before the cut. At
				// location 0 the first unit is marked.
				if (RegExpression.Count > 0 && location == 0)
				{
					RegExpression[0].SetEndPoint();
				}
				else if (RegExpression.Count > 0)
				{
					int extra = 0;
					for (; ((location + replacementString.Length - 1 - extra >= 0) && !RegExpression[location + replacementString.Length - 1 - extra].CanBeModify()); extra++) { }
					if (location + replacementString.Length - 1 - extra >= 0)
					{
						RegExpression[location + replacementString.Length - 1 - extra].SetEndPoint();
					}
					else
					{
						RegExpression[0].SetEndPoint();
					}
				}

				// Satisfied holds the user's characters after the edit, in order, with literals
				// stripped out.
				for (n = 0; n < RegExpression.Count; n++)
				{
					if (RegExpression[n].CanBeModify())
					{
						Satisfied.Add(RegExpression[n]);
					}
				}

				int j = 0;
				int k = 0;

				if (!hasCountLimit)
				{
					// Walks the mask, consuming one user character per input slot and emitting
					// literals as it passes them. Example: "12" plus "3" at location 2 under
					// "[\d][\d]-[\d]" gives "12-3". EndPoint becomes 4, which puts the caret after
					// '3'.
					while (j < Satisfied.Count && k < RegexList.Count)
					{

						if (RegexList[k].CanBeModify())
						{
							if (RegexList[k].IsMatch(Satisfied[j]))
							{
								SatisfiedString += Satisfied[j].GetContent();
								if (Satisfied[j].CheckEndPoint())
								{
									EndPoint = k + 1;
								}
								j++;
								k++;
							}
							else
							{
								// On a mismatch, a deletion still commits the prefix rebuilt so
								// far, while an insertion is refused and the original text is
								// restored off iOS.
								if (replacementString == "")
								{
									setOriginText(SatisfiedString);
									if (BaseApp.Platform != PlatformType.iOS)
									{
										setStaticIndex(location);
									}
									DisplayValue = SatisfiedString;
								}
								else
								{
									if (BaseApp.Platform != PlatformType.iOS)
									{
										setOriginText(origin);
										setStaticIndex(location);
									}
								}
								return false;
							}
						}
						else
						{
							// Literals are emitted only while user characters remain, so a literal
							// after the last typed character is not added here.
							SatisfiedString += RegexList[k].GetContent();
							k++;
						}
					}
				}
				else
				{
					// In count mode every user character is gathered into one string, and EndPoint
					// becomes the count of characters up to the marked one.
					string unit = "";
					while (j < Satisfied.Count)
					{
						unit += Satisfied[j].GetContent();
						if (Satisfied[j].CheckEndPoint())
						{
							EndPoint = k + 1;
						}
						j++;
						k++;
					}

					// While the count maximum is not yet reached, only the typed characters (or,
					// on deletion, the remaining text) are tested with IsMatchRoot. Once it is
					// reached, the full text must pass IsMatch.
					bool useRep = RegexList[0].GetCountLimit().Max() > unit.Length;
					Reg testReg = null;
					if (useRep)
					{
						if (string.IsNullOrEmpty(replacementString))
						{
							testReg = new Reg(unit, RegexList[0].CanBeModify());
						}
						else
						{
							testReg = new Reg(replacementString, RegexList[0].CanBeModify());
						}
					}
					else
					{
						testReg = new Reg(unit, RegexList[0].CanBeModify());
					}

					// Text longer than the largest count is rejected. Example: "[\d]{2,4}" refuses
					// a fifth character.
					if ((useRep ? RegexList[0].IsMatchRoot(testReg) : RegexList[0].IsMatch(testReg)) && !(RegexList[0].GetCountLimit().Max() < unit.Length))
					{
						SatisfiedString = unit;
					}
					else
					{
						if (replacementString == "")
						{
							setOriginText(SatisfiedString);
							if (BaseApp.Platform != PlatformType.iOS)
							{
								setStaticIndex(location);
							}
							DisplayValue = SatisfiedString;
						}
						else
						{
							if (BaseApp.Platform != PlatformType.iOS)
							{
								setOriginText(origin);
								setStaticIndex(location);
							}
						}
						return false;
					}
				}

				bool allSatisfy = true;

				// If only literals remain after the last consumed unit, they are appended, so a
				// trailing fixed suffix fills in automatically.
				for (n = k; n < RegexList.Count; n++)
				{
					if (RegexList[n].CanBeModify())
					{
						allSatisfy = false;
					}
				}

				if (allSatisfy)
				{
					for (; k < RegexList.Count; k++)
					{
						SatisfiedString += RegexList[k].GetContent();
					}
				}

				// The method has already written the rebuilt text and caret, so it returns false
				// to stop the platform from applying the raw edit a second time.
				DisplayValue = SatisfiedString;

				setOriginText(SatisfiedString);
				setStaticIndex(EndPoint);

				return false;
			}

			return true;
		}

		public bool HasError { get; set; }

		public string ErrorMessage { get; set; }

		/// <summary>
		/// A null, empty or whitespace-only message counts as no error.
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
		/// A value of the form "%(...)" or "$...$" is a token and is exempt from the type checks in
		/// PassValidation.
		/// </summary>
		public bool IsValidToken()
		{
			if (string.IsNullOrWhiteSpace(ServerValue))
				return false;
			if (ServerValue.StartsWith("%(") && ServerValue.EndsWith(")"))
				return true;
			if (ServerValue.StartsWith("$") && ServerValue.EndsWith("$"))
				return true;
			return false;
		}

		/// <summary>
		/// Turns a textual numeric constraint into the fully parenthesized form NumericValidator
		/// reads. Example: "&gt; 5 and &lt; 10" becomes "&gt;5&amp;&lt;10", then
		/// "&gt;5&amp;(&lt;10)", then "(&gt;5)&amp;((&lt;10))".
		/// </summary>
		private String ParasNumConstraint(String constraint)
		{
			String currentconstraint = (constraint ?? "").ToLower();

			var opr = "><=";
			var num = "0123456789.";

			// The words and, or and not become &, | and !, and all spaces are then removed.
			List<Char> convertedString = currentconstraint.Replace("and", "&").Replace("or", "|").Replace("not", "!").ToCharArray().ToList();

			while (convertedString.Contains(' '))
			{
				convertedString.Remove(' ');
			}

			int i;
			// For each '&', the operand to its right, up to the next '!' or '&' outside
			// parentheses, is wrapped in parentheses. The backward scan starts on the '&' itself,
			// so the '(' is inserted just after it.
			for (i = 0; i < convertedString.Count; i++)
			{
				if (convertedString[i] == '&')
				{
					int position = i + 1;
					int parenthesesStack = 0;
					for (; position < convertedString.Count && (!(convertedString[position] == '!' || convertedString[position] == '&') || (parenthesesStack != 0 && (convertedString[position] == '!' || convertedString[position] == '&'))); position++)
					{
						if (convertedString[position] == '(')
						{
							parenthesesStack++;
						}
						if (convertedString[position] == ')')
						{
							parenthesesStack--;
						}
					}
					convertedString.Insert(position, ')');
					position = i;
					parenthesesStack = 0;
					for (; position >= 0 && (!(convertedString[position] == '!' || convertedString[position] == '&') || (parenthesesStack != 0 && (convertedString[position] == '!' || convertedString[position] == '&'))); position--)
					{
						if (convertedString[position] == ')')
						{
							parenthesesStack++;
						}
						if (convertedString[position] == '(')
						{
							parenthesesStack--;
						}
					}
					convertedString.Insert(position + 1, '(');
					i++;
				}
			}

			i = 0;
			// Same wrapping for '|', where only '!' ends the operand, so '|' groups a wider span
			// than '&'.
			for (; i < convertedString.Count; i++)
			{
				if (convertedString[i] == '|')
				{
					int position = i + 1;
					int parenthesesStack = 0;
					for (; position < convertedString.Count && (convertedString[position] != '!' || (parenthesesStack != 0 && convertedString[position] == '!')); position++)
					{
						if (convertedString[position] == '(')
						{
							parenthesesStack++;
						}
						if (convertedString[position] == ')')
						{
							parenthesesStack--;
						}
					}
					convertedString.Insert(position, ')');
					position = i;
					parenthesesStack = 0;
					for (; position >= 0 && (convertedString[position] != '!' || (parenthesesStack != 0 && convertedString[position] == '!')); position--)
					{
						if (convertedString[position] == ')')
						{
							parenthesesStack++;
						}
						if (convertedString[position] == '(')
						{
							parenthesesStack--;
						}
					}
					convertedString.Insert(position + 1, '(');
					i++;
				}
			}

			i = 0;
			// Wraps each comparison. An operator of one or two characters plus the number after it
			// becomes "(>5)" or "(<>5)", and i skips past the inserted ')'.
			for (; i < convertedString.Count; i++)
			{
				if (opr.Contains(convertedString[i].ToString()))
				{
					int position = i;
					if (opr.Contains(convertedString[position + 1].ToString()))
					{
						position++;
					}
					position++;
					while (position < convertedString.Count && num.Contains(convertedString[position].ToString()))
					{
						position++;
					}
					convertedString.Insert(position, ')');
					convertedString.Insert(i, '(');
					i = position + 1;
				}
				else if (num.Contains(convertedString[i].ToString()))
				{
					// A number followed by an operator, as in "10>", becomes "(10>)";
					// NumericValidator then reads it as 10 > input.
					int position = i;
					while (position < convertedString.Count && num.Contains(convertedString[position].ToString()))
					{
						position++;
					}
					if (position + 1 < convertedString.Count)
					{
						if (opr.Contains(convertedString[position + 1].ToString()))
						{
							position++;
						}
					}
					position++;
					convertedString.Insert(position, ')');
					convertedString.Insert(i, '(');
					i = position + 1;
				}
			}

			return new string(convertedString.ToArray());
		}

		/// <summary>
		/// Trims the value, skips empty values and tokens, and checks the rest by type. It returns
		/// false after setting a message, or clears the error and returns true.
		/// </summary>
		public bool PassValidation()
		{
			// Trims ServerValue in place, so callers see the trimmed text afterwards; null becomes
			// "".
			ServerValue = ServerValue?.Trim() ?? "";

			if (!string.IsNullOrWhiteSpace(ServerValue))
			{
				if (!IsValidToken())
				{
					switch (Type)
					{
						case FieldType.FIELD_TYPE_SHORT:
							int intServerValue;
							// Mirrors the keystroke rule: 0 to MaxShortInt inclusive.
							if (!int.TryParse(ServerValue, out intServerValue) || (intServerValue > MaxShortInt) || (intServerValue < 0))
							{
								SetError(Resources.Strings.MSG_ERROR_FIELD_SHORT_INT_OUT_OF_RANGE);
								return false;
							}
							else
							{
								// An empty constraint parses to "" and skips the NumericValidator,
								// whose constructor needs at least one character.
								String currentconstraint = ParasNumConstraint(Constraint);

								if (currentconstraint.Length > 0)
								{
									NumericValidator numericValidator = new NumericValidator(currentconstraint, intServerValue);

									numericValidator.Validate();

									if (!numericValidator.Result)
									{
										// A configured ConstraintErrorMsg takes priority over the
										// generic constraint message.
										SetError(string.IsNullOrWhiteSpace(ConstraintErrorMsg) ? Resources.Strings.MSG_ERROR_FIELD_CUSTOM_CONSTRAINT_FAILURE : ConstraintErrorMsg);
										return false;
									}
								}
							}
							break;
						case FieldType.FIELD_TYPE_LONG:
							long longServerValue;
							// Parsed as long so that values up to MaxLongInt fit.
							if (!long.TryParse(ServerValue, out longServerValue) || (longServerValue > MaxLongInt) || (longServerValue < 0))
							{
								SetError(Resources.Strings.MSG_ERROR_FIELD_LONG_INT_OUT_OF_RANGE);
								return false;
							}
							else
							{
								String currentconstraint = ParasNumConstraint(Constraint);

								if (currentconstraint.Length > 0)
								{
									NumericValidator numericValidator = new NumericValidator(currentconstraint, longServerValue);

									numericValidator.Validate();

									if (!numericValidator.Result)
									{
										SetError(string.IsNullOrWhiteSpace(ConstraintErrorMsg) ? Resources.Strings.MSG_ERROR_FIELD_CUSTOM_CONSTRAINT_FAILURE : ConstraintErrorMsg);
										return false;
									}
								}
							}
							break;
						case FieldType.FIELD_TYPE_NUMBER:
							double doubleServerValue;
							// double.TryParse uses the current culture, matching the separator the
							// keystroke filter allows.
							if (!double.TryParse(ServerValue, out doubleServerValue) || (doubleServerValue > MaxNumber) || (doubleServerValue < MinNumber))
							{
								SetError(Resources.Strings.MSG_ERROR_FIELD_NUMBER_OUT_OF_RANGE);
								return false;
							}
							else
							{
								String currentconstraint = ParasNumConstraint(Constraint);

								if (currentconstraint.Length > 0)
								{
									NumericValidator numericValidator = new NumericValidator(currentconstraint, doubleServerValue);

									numericValidator.Validate();

									if (!numericValidator.Result)
									{
										SetError(string.IsNullOrWhiteSpace(ConstraintErrorMsg) ? Resources.Strings.MSG_ERROR_FIELD_CUSTOM_CONSTRAINT_FAILURE : ConstraintErrorMsg);
										return false;
									}
								}
							}
							break;
						case FieldType.FIELD_TYPE_STRING:
							// The value passes when the pattern finds exactly one match in it;
							// zero or several matches fail. A pattern that throws is ignored and
							// falls through to success.
							if (!string.IsNullOrWhiteSpace(Constraint))
							{
								try
								{
									var regex = new Regex(Constraint, RegexOptions.ECMAScript);
									var matches = Regex.Matches(ServerValue, Constraint);
									if (matches.Count != 1)
									{
										SetError(string.IsNullOrWhiteSpace(ConstraintErrorMsg) ? Resources.Strings.MSG_ERROR_FIELD_CUSTOM_CONSTRAINT_FAILURE : ConstraintErrorMsg);
										return false;
									}
								}
								catch (Exception) { }
							}
							else
							{
								// The width limit is checked only when there is no constraint, and
								// it is measured on DisplayValue.
								if (Width > 0 && DisplayValue.Length > Width)
								{
									SetError(Resources.Strings.MSG_ERROR_FIELD_STRING_TOO_LONG);
									return false;
								}
								else
								{
									return true;
								}
							}
							break;
					}
				}
			}

			// Reached for empty values, tokens, types without a case and values that passed; any
			// earlier error is cleared.
			SetError(null);
			return true;
		}
		public ICommand ShowListPickerCommand
		{
			get
			{
				return new MvxCommand(ShowListPickerDialog);
			}
		}

		/// <summary>
		/// LIST, STRING and the other types fall through to the combined date-time picker.
		/// </summary>
		public ICommand ShowDateTimeUniversalPickerCommand
		{
			get
			{
				switch (Type)
				{
					case FieldType.FIELD_TYPE_DATE:
						return new MvxCommand(ShowDatePickerDialog);
					case FieldType.FIELD_TYPE_DATETIME:
						return new MvxCommand(ShowDateTimePickerDialog);
					case FieldType.FIELD_TYPE_TIME:
						return new MvxCommand(ShowTimePickerDialog);
					default:
						return new MvxCommand(ShowDateTimePickerDialog);
				}
			}
		}

		public void ReturnDateTimePickerError()
		{
		}

		public ICommand ShowDatePickerCommand
		{
			get
			{
				return new MvxCommand(ShowDatePickerDialog);
			}
		}

		public ICommand ShowTimePickerCommand
		{
			get
			{
				return new MvxCommand(ShowTimePickerDialog);
			}
		}

		public ICommand ShowDateTimePickerCommand
		{
			get
			{
				return new MvxCommand(ShowDateTimePickerDialog);
			}
		}

		/// <summary>
		/// Shows the list picker once the values are loaded and complete. Otherwise it requests
		/// them and calls itself again from the completion callback, after UpdateListAction has
		/// refreshed the list.
		/// </summary>
		public void ShowListPickerDialog()
		{
			if (ListValuesCapped || ListValues == null)
			{
				// When IsWSVersion1000AndUp is false, the whole field definition is reloaded.
				// Otherwise the list is fetched only if AddonCanRetrieveFieldList is set, and when
				// it is not, no picker appears.
				if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1000AndUp)
				{
					Mvx.IoCProvider.Resolve<IFieldManager>().GetFieldDefinitions(new List<int> { Id }, () =>
					{
						UpdateListAction?.Invoke();
						ShowListPickerDialog();
					}, false);
				}
				else
				{
					if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonCanRetrieveFieldList)
					{
						Mvx.IoCProvider.Resolve<IFieldManager>().GetFieldList(Id, () =>
						{
							UpdateListAction?.Invoke();
							ShowListPickerDialog();
						});
					}
				}
			}
			else
			{
				TextListPickerDialogViewModel listPickerDialogViewModel = new TextListPickerDialogViewModel
				{
					Items = ListValues.Select(t => new ListPickerDialogItem { ItemText = t }).ToList(),
					Title = Name
				};
				// PickerDismissedAction runs on both cancel and selection. A selection goes
				// through ChangeValue, so the server and display values match.
				DialogViewPresenter.ShowDialog(listPickerDialogViewModel, result =>
				{
					if (PickerDismissedAction != null)
					{
						PickerDismissedAction();
					}

					if (!result.IsCanceled)
					{
						ChangeValue(result.SelectedItem.ItemText);
					}
				});
			}
		}

		/// <summary>
		/// Sets both values to the same text and raises the notifications the DisplayValue setter
		/// would raise. It does not clear the error, and silent skips SetValueAction, for example
		/// to load a value without reporting it as a change.
		/// </summary>
		public void ChangeValue(string value, bool silent = false)
		{
			ServerValue = value;
			if (!silent)
			{
				SetValueAction(this, ServerValue);
			}
			_displayValue = ServerValue;
			RaisePropertyChanged(() => DisplayValue);
			RaisePropertyChanged(() => CanClear);
			RaisePropertyChanged(() => DisplayDateTimePickerIcon);
			RaisePropertyChanged(() => IsTimeOrTextInput);
		}

		/// <summary>
		/// Opens from the parsed current value, or from now when parsing fails. A platform picker
		/// from DatePickerFactory is preferred over the shared dialog.
		/// </summary>
		public void ShowDatePickerDialog()
		{
			bool success = DateTime.TryParse(ServerValue, out DateTime existingValue);
			if (!success)
			{
				existingValue = DateTime.Now;
			}
			// A factory that returns no action falls back to the shared dialog.
			if (DatePickerFactory != null && DatePickerFactory() != null)
			{
				var action = DatePickerFactory();
				Action<DateTime> setDate = result =>
				{
					// The server gets the Fields server format while the user sees the locale
					// format from IDateTimeUtil. The backing field is written directly because the
					// DisplayValue setter would copy the display format into ServerValue.
					ServerValue = Fields.FormatServerDate(result.Date);
					SetValueAction(this, ServerValue);
					_displayValue = Mvx.IoCProvider.Resolve<IDateTimeUtil>().FormatDate(result.Date);
					RaisePropertyChanged(() => DisplayValue);
					RaisePropertyChanged(() => CanClear);
					RaisePropertyChanged(() => DisplayDateTimePickerIcon);
					RaisePropertyChanged(() => IsTimeOrTextInput);
				};
				action(existingValue.Date, setDate);
			}
			else
			{
				DateTimePickerDialogViewModel dateTimePickerModel = new DateTimePickerDialogViewModel
				{
					Title = Resources.Strings.UI_SET_DATE,
					Date = existingValue.Date,
					Time = existingValue.TimeOfDay,
					OKText = Resources.Strings.UI_SET,
					DateTimeType = DateTimePickerType.Date
				};
				DialogViewPresenter.ShowDialog(dateTimePickerModel, result =>
				{
					if (PickerDismissedAction != null)
					{
						PickerDismissedAction();
					}

					if (result.IsCanceled)
					{
						return;
					}
					ServerValue = Fields.FormatServerDate(result.Date);
					SetValueAction(this, ServerValue);
					_displayValue = Mvx.IoCProvider.Resolve<IDateTimeUtil>().FormatDate(result.Date);
					RaisePropertyChanged(() => DisplayValue);
					RaisePropertyChanged(() => CanClear);
					RaisePropertyChanged(() => DisplayDateTimePickerIcon);
					RaisePropertyChanged(() => IsTimeOrTextInput);
				});
			}
		}

		/// <summary>
		/// Same flow as the date picker, but only the time of day is used and returned.
		/// </summary>
		public void ShowTimePickerDialog()
		{
			bool success = DateTime.TryParse(ServerValue, out DateTime existingValue);
			if (!success)
			{
				existingValue = DateTime.Now;
			}

			if (TimePickerFactory != null && TimePickerFactory() != null)
			{
				var action = TimePickerFactory();
				Action<TimeSpan> setTime = result =>
				{
					ServerValue = Fields.FormatServerTime(result);
					SetValueAction(this, ServerValue);
					// The display text is formatted from the server string, not from the picked
					// TimeSpan.
					_displayValue = Mvx.IoCProvider.Resolve<IDateTimeUtil>().FormatTime(ServerValue);
					RaisePropertyChanged(() => DisplayValue);
					RaisePropertyChanged(() => CanClear);
					RaisePropertyChanged(() => DisplayDateTimePickerIcon);
					RaisePropertyChanged(() => IsTimeOrTextInput);
				};
				action(existingValue.TimeOfDay, setTime);
			}
			else
			{
				DateTimePickerDialogViewModel dateTimePickerModel = new DateTimePickerDialogViewModel
				{
					Title = Resources.Strings.UI_SET_TIME,
					Date = existingValue.Date,
					Time = existingValue.TimeOfDay,
					OKText = Resources.Strings.UI_SET,
					DateTimeType = DateTimePickerType.Time
				};
				DialogViewPresenter.ShowDialog(dateTimePickerModel, result =>
				{
					if (PickerDismissedAction != null)
					{
						PickerDismissedAction();
					}

					if (result.IsCanceled)
					{
						return;
					}
					ServerValue = Fields.FormatServerTime(result.Time);
					SetValueAction(this, ServerValue);
					_displayValue = Mvx.IoCProvider.Resolve<IDateTimeUtil>().FormatTime(ServerValue);
					RaisePropertyChanged(() => DisplayValue);
					RaisePropertyChanged(() => CanClear);
					RaisePropertyChanged(() => DisplayDateTimePickerIcon);
					RaisePropertyChanged(() => IsTimeOrTextInput);
				});
			}
		}

		/// <summary>
		/// Splits the current value into a date and a time for the dialog. The result is stored as
		/// server date, "T", server time.
		/// </summary>
		public void ShowDateTimePickerDialog()
		{
			DateTime dateValue;
			TimeSpan time;
			// An empty value or a token such as "%(...)" opens at today and the current time
			// instead of being parsed.
			if (string.IsNullOrEmpty(ServerValue) || ServerValue.StartsWith("%"))
			{
				dateValue = DateTime.Today;
				time = DateTime.Now.TimeOfDay;
			}
			else if (DateTime.TryParse(ServerValue, out DateTime result))
			{
				dateValue = result.Date;
				time = result.TimeOfDay;
			}
			else
			{
				// When the whole string does not parse, each side of the 'T' is parsed separately,
				// and any part that fails falls back to today or to now.
				string[] parts = ServerValue.Split('T');
				bool success = DateTime.TryParse(parts[0], out dateValue);
				if (!success)
				{
					dateValue = DateTime.Today;
				}

				success = TimeSpan.TryParse(parts.Length > 1 ? parts[1] : "", out time);
				if (!success)
				{
					time = DateTime.Now.TimeOfDay;
				}
			}
			Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialog(new DateTimePickerDialogViewModel
			{
				Title = Resources.Strings.UI_SET_DATETIME,
				Date = dateValue,
				Time = time,
				OKText = Resources.Strings.UI_SET
			}, result =>
			{
				if (PickerDismissedAction != null)
				{
					PickerDismissedAction();
				}

				if (result.IsCanceled)
				{
					return;
				}
				ServerValue = Fields.FormatServerDate(result.Date) + "T" + Fields.FormatServerTime(result.Time);
				SetValueAction(this, ServerValue);
				_displayValue = Mvx.IoCProvider.Resolve<IDateTimeUtil>().FormatDateTime(ServerValue);
				RaisePropertyChanged(() => DisplayValue);
				RaisePropertyChanged(() => CanClear);
				RaisePropertyChanged(() => DisplayDateTimePickerIcon);
				RaisePropertyChanged(() => IsTimeOrTextInput);
			});
		}

		/// <summary>
		/// Reads TokenList, which queries the field manager on every access.
		/// </summary>
		public bool CanAddToken
		{
			get
			{
				return !IsReadOnly && Type != FieldType.FIELD_TYPE_LIST && TokenList.Count > 0;
			}
		}

		/// <summary>
		/// Depends on both the field type and IsImportEdoc, so the available tokens change with
		/// either one.
		/// </summary>
		public List<FieldTokenType> TokenList
		{
			get
			{
				return Mvx.IoCProvider.Resolve<IFieldManager>().GetAvailableTokens(Type, IsImportEdoc);
			}
		}

		public ICommand TokenAddCommand
		{
			get
			{
				return new MvxCommand(() =>
				{
					if (!CanAddToken)
					{
						return;
					}
					var tokenList = TokenList;
					// Each item's ItemId carries the enum value, which ApplyToken receives cast
					// back.
					var listPicker = new TextListPickerDialogViewModel()
					{
						Title = Resources.Strings.UI_TOKEN_LIST_TITLE,
						Items = tokenList.Select(t => new ListPickerDialogItem() { ItemId = (int)t, ItemText = t.ToFriendlyName() }).ToList()
					};
					DialogViewPresenter.ShowDialog(
						listPicker,
						result =>
						{
							if (!result.IsCanceled)
							{
								ApplyToken((FieldTokenType)result.SelectedItem.ItemId);
							}
						}
					);
				});
			}
		}

		public Action<FieldValueViewModel> ScrollToFieldAction { get; internal set; }
		public Func<FieldValueViewModel, FieldValueViewModel> JumpNext { get; internal set; }
		public Func<FieldValueViewModel, FieldValueViewModel> JumpPervious { get; internal set; }

		private void DummyEventHandler(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Writes the token as "%(name)" through the DisplayValue setter, so it reaches ServerValue
		/// and SetValueAction. That prefix also lets the text bypass the keystroke mask.
		/// </summary>
		private void ApplyToken(FieldTokenType type)
		{
			// Get a reference to the command first to ensure the same
			// command instance is used for both CanExecuteChanged
			// subscription and unsubscription
			var command = TokenAddCommand;
			command.CanExecuteChanged += DummyEventHandler;
			command.CanExecuteChanged -= DummyEventHandler;

			var tokenName = type.GetToken();

			string fieldValue = $"%({tokenName})";

			switch (Type)
			{
				case FieldType.FIELD_TYPE_STRING:
					{
						var countAndOrder = $"%({tokenName})";
						const string pattern = @"\[\[:[A-Za-z]+:\]\]";

						// With a constraint that contains no POSIX class, the token replaces the
						// whole value. Otherwise it replaces the selected range, or is appended
						// when nothing is selected.
						if (!string.IsNullOrWhiteSpace(Constraint) && !System.Text.RegularExpressions.Regex.IsMatch(Constraint, pattern))
						{
							DisplayValue = countAndOrder;
						}
						else if (GetSelectionPositionFunc != null)
						{
							var range = GetSelectionPositionFunc();
							// A selection with zero length counts as no selection, so the token is
							// appended rather than inserted at the caret.
							if (range.Item1 >= 0 && range.Item2 > 0)
							{
								DisplayValue = DisplayValue.Substring(0, range.Item1) + countAndOrder + DisplayValue.Substring(range.Item1 + range.Item2);
							}
							else
							{
								DisplayValue = DisplayValue + countAndOrder;
							}
						}
						else
						{
							DisplayValue = DisplayValue + countAndOrder;
						}
					}
					break;
				case FieldType.FIELD_TYPE_SHORT:
				case FieldType.FIELD_TYPE_LONG:
				case FieldType.FIELD_TYPE_NUMBER:
				case FieldType.FIELD_TYPE_DATE:
				case FieldType.FIELD_TYPE_TIME:
				case FieldType.FIELD_TYPE_DATETIME:
					// For numeric and date or time types the token replaces the whole value. LIST,
					// BLOB and other types are left unchanged.
					DisplayValue = fieldValue;
					break;
			}
		}

		/// <summary>
		/// Requires a writable field, platform support, a camera and a type whose value can be
		/// typed or picked from a list.
		/// </summary>
		public bool CanScanBarcode
		{
			get
			{
				return !IsReadOnly && BaseApp.SupportBarcodeScan && Mvx.IoCProvider.Resolve<IDeviceUtil>().HasCamera && (Type == FieldType.FIELD_TYPE_STRING || Type == FieldType.FIELD_TYPE_LIST || Type == FieldType.FIELD_TYPE_NUMBER || Type == FieldType.FIELD_TYPE_LONG || Type == FieldType.FIELD_TYPE_SHORT);
			}
		}

		public ICommand ScanCommand
		{
			get
			{
				return new MvxCommand(Scan);
			}
		}

		/// <summary>
		/// Scanned text for a LIST field is used only if it is one of the known values. Other types
		/// run it through the keystroke filter as a full replacement of the current text.
		/// </summary>
		public void Scan()
		{
			try
			{
				if (!BaseApp.SupportBarcodeScan)
				{
					return;
				}
				if (!Mvx.IoCProvider.Resolve<IDeviceUtil>().HasCamera)
				{
					ShowError(Resources.Strings.UI_CAMERA_NOT_FOUND_ERROR);
				}
				else
				{
					ScanBarcodeAsync(text =>
					{
						if (Type == FieldType.FIELD_TYPE_LIST)
						{
							if (ListValues.Contains(text))
							{
								DisplayValue = text;
							}
						}
						else
						{
							// Numeric types return true, and the text is then assigned. Masked
							// strings return false after writing the rebuilt text through the
							// setter callback.
							if (ShouldTextFieldChangeCharacters(DisplayValue, 0, DisplayValue.Length, text, s => DisplayValue = s, i => { }))
							{
								DisplayValue = text;
							}
						}
					});
				}
			}
			catch (Exception ex)
			{
				// Failures during setup are reported to the user instead of propagating.
				ShowError(ex.Message);
			}
		}

		/// <summary>
		/// One node of a parsed constraint tree. A node holds either a comparison of a number with
		/// the input, or an operator joining child nodes. Validate evaluates the children before
		/// the node itself.
		/// </summary>
		private class NumericValidator
		{
			private NumericValidator _lhs = null;
			private NumericValidator _rhs = null;

			private double _leftNum = 0.0;
			private double _rightNum = 0.0;

			/// <summary>
			/// True when the number comes before the operator, which reverses the comparison to
			/// number-operator-input.
			/// </summary>
			private bool _hasLeft = false;
			public bool Result = false;

			private double _input = 0.0;

			/// <summary>
			/// Stays "NaN" when the node is only a parenthesized group with no operator after it.
			/// </summary>
			private string _operator = "NaN";

			/// <summary>
			/// Expects the form produced by ParasNumConstraint and at least one character; the
			/// first character is read without a length check.
			/// </summary>
			public NumericValidator(string constraint, double input)
			{
				int position = 0;

				string opr = "><=|&";
				string num = "0123456789.";

				_input = input;

				int rightPosition;

				// A leading '(' starts a group: the scan finds the matching ')' and ends one past
				// it, and the group's contents become the left subtree.
				if (constraint[0] == '(')
				{
					rightPosition = 1;
					position = 1;
					while (rightPosition != 0)
					{
						if (constraint[position] == ')')
						{
							rightPosition--;
						}
						if (constraint[position] == '(')
						{
							rightPosition++;
						}
						position++;
					}
					String lhsString = constraint.Substring(1, position - 2);
					_lhs = new NumericValidator(lhsString, _input);
				}
				else
				{
					// Otherwise any leading digits and dots form the left number. With none,
					// _hasLeft stays false and the number follows the operator.
					string lvalue = "";
					for (; (position < constraint.Length && num.Contains(constraint[position].ToString())); position++)
					{
						lvalue += constraint[position];
						_hasLeft = true;
					}

					double.TryParse(lvalue, out _leftNum);
				}

				// The operator is one character, or two when the next character is also an
				// operator, as in ">=" or "<>".
				rightPosition = position;
				if (position + 1 < constraint.Length)
				{
					if (opr.Contains(constraint[position + 1].ToString()))
					{
						rightPosition++;
					}
				}

				if (position < constraint.Length)
				{
					_operator = constraint.Substring(position, rightPosition - position + 1);
				}

				rightPosition++;

				// A '(' after the operator makes everything to the end of the string the right
				// subtree; this is how "&", "|" and "!" join groups.
				if (rightPosition < constraint.Length && constraint[rightPosition] == '(')
				{
					_rhs = new NumericValidator(constraint.Substring(rightPosition, constraint.Length - rightPosition), _input);
				}
				else
				{
					string rValue = "";

					for (; (rightPosition < constraint.Length && num.Contains(constraint[rightPosition].ToString())); rightPosition++)
					{
						rValue += constraint[rightPosition];
					}

					double.TryParse(rValue, out _rightNum);
				}
			}

			/// <summary>
			/// Example: "(&gt;5)&amp;((&lt;10))" with input 7 gives 7 &gt; 5 and 7 &lt; 10, so the
			/// result is true.
			/// </summary>
			public void Validate()
			{
				if (_lhs != null)
				{
					_lhs.Validate();
				}

				if (_rhs != null)
				{
					_rhs.Validate();
				}

				switch (_operator)
				{
					// A pure group takes the result of its inner node.
					case "NaN":
						Result = _lhs.Result;
						break;
					// "(>5)" passes inputs above 5, while "(10>)" passes inputs below 10.
					case ">":
						if (_hasLeft)
						{
							Result = (_leftNum > _input);
						}
						else
						{
							Result = (_input > _rightNum);
						}
						break;
					case ">=":
						if (_hasLeft)
						{
							Result = (_leftNum >= _input);
						}
						else
						{
							Result = (_input >= _rightNum);
						}
						break;
					case "<":
						if (_hasLeft)
						{
							Result = (_leftNum < _input);
						}
						else
						{
							Result = (_input < _rightNum);
						}
						break;
					case "<=":
						if (_hasLeft)
						{
							Result = (_leftNum <= _input);
						}
						else
						{
							Result = (_input <= _rightNum);
						}
						break;
					case "<>":
						if (_hasLeft)
						{
							Result = !(_leftNum == _input);
						}
						else
						{
							Result = !(_input == _rightNum);
						}
						break;
					case "=":
						if (_hasLeft)
						{
							Result = _leftNum == _input;
						}
						else
						{
							Result = _input == _rightNum;
						}
						break;
					// The logical operators combine the child results. "!" negates its right
					// subtree, so "!(=5)" passes every input except 5.
					case "&":
						Result = _lhs.Result && _rhs.Result;
						break;
					case "|":
						Result = _lhs.Result || _rhs.Result;
						break;
					case "!":
						Result = !_rhs.Result;
						break;
				}
			}
		}
	}
}
