/*
 * Turns a single field search criterion into string key/value attributes and rebuilds the
 * criterion from them. It also gives the criterion an Id made from the field type and the field
 * name. The keys written depend on the field type: String, Number1/Number2, SpanType with Date or
 * relative keys, or Time1/Time2, each with a Comparison or SpanType. SetAttributesAsync reads the
 * same keys back into FieldSearchEntry. TemplateSearchAttribute uses both methods for each field
 * of a template.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Search
{
	public class FieldSearchAttribute : SearchAttribute
	{
		public override SearchType Type
		{
			get { return SearchType.Field; }
		}

		public FieldSearchEntry FieldSearchEntry { get; set; }

		/// <summary>
		/// Requires FieldSearchEntry and its Field to be set. Field types not listed in the switch
		/// add nothing beyond the base attributes.
		/// </summary>
		public override Dictionary<string, string> GetAttributes()
		{
			Dictionary<string, string> attributes = base.GetAttributes();

			switch (FieldSearchEntry.Field.Type)
			{
				case FieldType.FIELD_TYPE_STRING:
				case FieldType.FIELD_TYPE_LIST:
					// A null value is written as an empty string so the "String" key is always
					// present for string and list fields.
					attributes["String"] = FieldSearchEntry.Value ?? "";
					attributes["Comparison"] = "Standard";
					break;
				case FieldType.FIELD_TYPE_NUMBER:
				case FieldType.FIELD_TYPE_LONG:
				case FieldType.FIELD_TYPE_SHORT:
					// A blank first number means no number filter, so only Comparison "Any" is
					// written and the option is ignored.
					if (!string.IsNullOrWhiteSpace(FieldSearchEntry.NumberCriteria1))
					{
						attributes["Number1"] = FieldSearchEntry.NumberCriteria1;
						attributes["Comparison"] = FieldSearchEntry.NumberSearchOption.ToString();
						// Number2 is written only for Between. With any other option a stale
						// second number is not sent.
						if (FieldSearchEntry.NumberSearchOption == NumberFieldSearchOption.Between)
							attributes["Number2"] = FieldSearchEntry.NumberCriteria2;
					}
					else
						attributes["Comparison"] = "Any";
					break;
				case FieldType.FIELD_TYPE_DATE:
				case FieldType.FIELD_TYPE_DATETIME:
					// With no first date an option that takes a date (On, Before, After, Between) is
					// ignored and the span becomes "Any"; Past and Coming need only the amount.
					if (FieldSearchEntry.DateSearchOption == DateFieldSearchOption.None ||
						(FieldSearchEntry.DateCriteria1 == null && FieldSearchEntry.DateSearchOption != DateFieldSearchOption.Past &&
						FieldSearchEntry.DateSearchOption != DateFieldSearchOption.Coming))
					{
						attributes["SpanType"] = "Any";
						break;
					}
					else if (FieldSearchEntry.DateSearchOption == DateFieldSearchOption.On)
					{
						attributes["SpanType"] = "Exactly";
						// An exact date always uses the date-only format, even for a datetime
						// field.
						attributes["DateExact"] = ((DateTime)FieldSearchEntry.DateCriteria1).ToString("yyyy/MM/dd");
						break;
					}
					else
					{
						// For datetime fields, After with 2024-03-05 14:30:00 writes Date1
						// "2024/03/05 14:30:00". Date fields write "2024/03/05".
						string format = (FieldSearchEntry.Field.Type == FieldType.FIELD_TYPE_DATETIME) ? "yyyy/MM/dd HH:mm:ss" : "yyyy/MM/dd";
						if (FieldSearchEntry.DateSearchOption == DateFieldSearchOption.Before ||
							FieldSearchEntry.DateSearchOption == DateFieldSearchOption.After)
						{
							// The enum name is written as the span type, for example "Before" or
							// "After", and SetAttributesAsync parses it back with Enum.TryParse.
							attributes["SpanType"] = FieldSearchEntry.DateSearchOption.ToString();
							attributes["Date1"] = ((DateTime)FieldSearchEntry.DateCriteria1).ToString(format);
							break;
						}
						else if (FieldSearchEntry.DateSearchOption == DateFieldSearchOption.Between &&
							FieldSearchEntry.DateCriteria2 != null)
						{
							attributes["SpanType"] = FieldSearchEntry.DateSearchOption.ToString();
							attributes["Date1"] = ((DateTime)FieldSearchEntry.DateCriteria1).ToString(format);
							attributes["Date2"] = ((DateTime)FieldSearchEntry.DateCriteria2).ToString(format);
							break;
						}
						else if ((FieldSearchEntry.DateSearchOption == DateFieldSearchOption.Coming ||
							FieldSearchEntry.DateSearchOption == DateFieldSearchOption.Past) &&
							!string.IsNullOrWhiteSpace(FieldSearchEntry.RelativeTimeSpanAmount))
						{
							attributes["SpanType"] = "Relative";
							// Coming is written as "1" and Past as "0". The amount string is
							// passed through unchanged.
							attributes["IsFuture"] = (FieldSearchEntry.DateSearchOption == DateFieldSearchOption.Coming ? "1" : "0");
							attributes["Number"] = FieldSearchEntry.RelativeTimeSpanAmount;
							attributes["Unit"] = FieldSearchEntry.RelativeTimeSpanUnit.ToString();
							break;
						}
					}
					// This break is reached when Between has no second date, or when Past or
					// Coming has a blank amount. In those cases no SpanType key is written at all.
					break;
				case FieldType.FIELD_TYPE_TIME:
					{
						// Both times set and equal, for example 09:00 to 09:00, stay "Exactly".
						// Both set and different gives "Between". Only the first gives "After",
						// and only the second gives "Before".
						string comparison = "Exactly";
						if (FieldSearchEntry.TimeCriteria1 != null && FieldSearchEntry.TimeCriteria2 != null)
						{
							if (FieldSearchEntry.TimeCriteria1 != FieldSearchEntry.TimeCriteria2)
							{
								comparison = "Between";
							}
						}
						else
						{
							if (FieldSearchEntry.TimeCriteria1 != null)
								comparison = "After";
							else if (FieldSearchEntry.TimeCriteria2 != null)
								comparison = "Before";
							else
							{
								// With neither time set, only Comparison "Any" is written and no
								// time keys are added.
								attributes["Comparison"] = "Any";
								break;
							}
						}

						// Parts are not zero-padded, so 09:05:00 is written as "9:5:0".
						if (FieldSearchEntry.TimeCriteria1 != null)
							attributes["Time1"] = string.Format("{0}:{1}:{2}",
								FieldSearchEntry.TimeCriteria1.Value.Hours,
								FieldSearchEntry.TimeCriteria1.Value.Minutes,
								FieldSearchEntry.TimeCriteria1.Value.Seconds);

						if (FieldSearchEntry.TimeCriteria2 != null)
							attributes["Time2"] = string.Format("{0}:{1}:{2}",
								FieldSearchEntry.TimeCriteria2.Value.Hours,
								FieldSearchEntry.TimeCriteria2.Value.Minutes,
								FieldSearchEntry.TimeCriteria2.Value.Seconds);

						attributes["Comparison"] = comparison;
						break;
					}
			}

			return attributes;
		}

		/// <summary>
		/// Runs on a thread-pool task and writes directly into the existing FieldSearchEntry. Keys
		/// that are absent leave the matching criteria unchanged, so earlier values survive.
		/// </summary>
		public override async Task SetAttributesAsync(Dictionary<string, string> attributes)
		{
			await Task.Run(() =>
			{
				if (FieldSearchEntry == null)
					return;

				switch (FieldSearchEntry.Field.Type)
				{
					case FieldType.FIELD_TYPE_STRING:
					case FieldType.FIELD_TYPE_LIST:
						if (attributes.ContainsKey("String"))
							FieldSearchEntry.Value = attributes["String"];
						break;
					case FieldType.FIELD_TYPE_NUMBER:
					case FieldType.FIELD_TYPE_LONG:
					case FieldType.FIELD_TYPE_SHORT:
						if (attributes.ContainsKey("Number1"))
							FieldSearchEntry.NumberCriteria1 = attributes["Number1"];
						if (attributes.ContainsKey("Comparison"))
							FieldSearchEntry.NumberSearchOption = (NumberFieldSearchOption)Enum.Parse(typeof(NumberFieldSearchOption), attributes["Comparison"]);
						if (attributes.ContainsKey("Number2"))
							FieldSearchEntry.NumberCriteria2 = attributes["Number2"];
						break;
					case FieldType.FIELD_TYPE_DATE:
					case FieldType.FIELD_TYPE_DATETIME:
						if (attributes.ContainsKey("SpanType"))
						{
							string spanType = attributes["SpanType"];

							if (spanType == "Exactly")
							{
								FieldSearchEntry.DateSearchOption = DateFieldSearchOption.On;
								if (attributes.ContainsKey("DateExact"))
								{
									// The exact date is read only with the date-only format,
									// matching the way GetAttributes writes it.
									DateTime exactDate;
									// Dates are read with the current culture, as they are written;
									// the "/" in the format is the culture's date separator.
									if (DateTime.TryParseExact(attributes["DateExact"],
										"yyyy/MM/dd",
										System.Globalization.CultureInfo.CurrentCulture,
										System.Globalization.DateTimeStyles.None,
										out exactDate))
									{
										FieldSearchEntry.DateCriteria1 = exactDate;
									}
								}
							}
							else if (spanType == "Relative")
							{
								if (attributes.ContainsKey("IsFuture"))
								{
									FieldSearchEntry.DateSearchOption = attributes["IsFuture"] == "1" ? 
										DateFieldSearchOption.Coming : DateFieldSearchOption.Past;
									// The "Number" key is read with the indexer, so it must be
									// present whenever "IsFuture" is. An unparseable or missing
									// Unit leaves the previous unit in place.
									FieldSearchEntry.RelativeTimeSpanAmount = attributes["Number"];
									DateFieldSearchUnit relativeDateUnit;
									if (attributes.ContainsKey("Unit") && Enum.TryParse<DateFieldSearchUnit>(attributes["Unit"], out relativeDateUnit))
									{
										FieldSearchEntry.RelativeTimeSpanUnit = relativeDateUnit;
									}
								}
							}
							else
							{
								// This branch covers "Before", "After", "Between" and any other
								// name that parses as a DateFieldSearchOption. A span type that
								// does not parse changes nothing.
								DateFieldSearchOption tempSpanType;
								if (Enum.TryParse<DateFieldSearchOption>(spanType, out tempSpanType))
								{
									FieldSearchEntry.DateSearchOption = tempSpanType;

									// The format must match the one chosen in GetAttributes for
									// the same field type, or TryParseExact fails and the date is
									// left unchanged.
									string format = (FieldSearchEntry.Field.Type == FieldType.FIELD_TYPE_DATETIME) ? "yyyy/MM/dd HH:mm:ss" : "yyyy/MM/dd";
									DateTime date1;
									if (attributes.ContainsKey("Date1") &&
										DateTime.TryParseExact(attributes["Date1"],
										format,
										System.Globalization.CultureInfo.CurrentCulture,
										System.Globalization.DateTimeStyles.None,
										out date1))
									{
										FieldSearchEntry.DateCriteria1 = date1;
									}

									DateTime date2;
									if (attributes.ContainsKey("Date2") &&
										DateTime.TryParseExact(attributes["Date2"],
										format,
										System.Globalization.CultureInfo.CurrentCulture,
										System.Globalization.DateTimeStyles.None,
										out date2))
									{
										FieldSearchEntry.DateCriteria2 = date2;
									}
								}
							}
						}
						break;
					case FieldType.FIELD_TYPE_TIME:
						// TimeSpan.TryParse accepts the unpadded "H:m:s" text that GetAttributes
						// writes. The time Comparison key is not read back here.
						TimeSpan time1;
						if (attributes.ContainsKey("Time1") && TimeSpan.TryParse(attributes["Time1"], out time1))
							FieldSearchEntry.TimeCriteria1 = time1;

						TimeSpan time2;
						if (attributes.ContainsKey("Time2") && TimeSpan.TryParse(attributes["Time2"], out time2))
							FieldSearchEntry.TimeCriteria2 = time2;
						break;
				}
			});
		}

		/// <summary>
		/// Builds "f{type code}:{field name}". For example, a number field named Amount gives
		/// "f3:Amount". Types not listed keep code 0, and a missing entry or field gives an empty
		/// string.
		/// </summary>
		public override string Id
		{
			get
			{
				if (FieldSearchEntry == null || FieldSearchEntry.Field == null)
					return "";

				int type = 0;
				switch (FieldSearchEntry.Field.Type)
				{
					case FieldType.FIELD_TYPE_STRING:
						type = 1;
						break;
					case FieldType.FIELD_TYPE_LIST:
						type = 2;
						break;
					case FieldType.FIELD_TYPE_NUMBER:
						type = 3;
						break;
					case FieldType.FIELD_TYPE_DATE:
						type = 4;
						break;
					case FieldType.FIELD_TYPE_DATETIME:
						type = 5;
						break;
					case FieldType.FIELD_TYPE_TIME:
						type = 6;
						break;
					case FieldType.FIELD_TYPE_BLOB:
						type = 7;
						break;
					case FieldType.FIELD_TYPE_LONG:
						type = 8;
						break;
					case FieldType.FIELD_TYPE_SHORT:
						type = 9;
						break;
				}

				return string.Format("f{0}:{1}", type, FieldSearchEntry.Field.Name);
			}
		}
	}
}
