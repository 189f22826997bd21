using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    /// <summary>
    /// Nearly all members are nullable, so a member missing from the payload can be told apart from
    /// false or 0.
    /// </summary>
    [DataContract(Name = "field", Namespace = "")]
    public class FieldDC
    {
        #region Common properties

        /// <summary>
        /// Only MemberId, MemberPath, MemberName and CustomErrorMsg have explicit Order values.
        /// Members without an Order are serialized first, in alphabetical order.
        /// </summary>
        [DataMember(Name = "id")]
        public int? Id { get; set; }

        [DataMember(Name = "label")]
        public string Label { get; set; }

        [DataMember(Name = "type")]
        public string Type { get; set; }

        [DataMember(Name = "subLabel")]
        public string SubLabel { get; set; }

        [DataMember(Name = "helpText")]
        public string Helptext { get; set; }

        [DataMember(Name = "tooltip")]
        public string ToolTip { get; set; }

        [DataMember(Name = "isReadonly")]
        public bool? IsReadonly { get; set; }

        [DataMember(Name = "isRequired")]
        public bool? IsRequired { get; set; }

        [DataMember(Name = "hideSectionLabel")]
        public bool? HideSectionLabel { get; set; }

        #endregion

        #region Text properties

        /// <summary>
        /// Text field: specify the number of characters that can be displayed at once. A text area size attribute. A scrollbar will be provided for text areas.
        /// </summary>
        [DataMember(Name = "size")]
        public int? Size { get; set; }

        /// <summary>
        /// Text field: specify the maximum number of characters allowed in the text element. Valid value must be greater than 0.
        /// </summary>
        [DataMember(Name = "characterLimit")]
        public int? CharacterLimit { get; set; }

        /// <summary>
        /// Text field: specify the width of a textarea - in units of character widths.
        /// </summary>
        [DataMember(Name = "columns")]
        public int? Columns { get; set; }

        /// <summary>
        /// Text field: specify the height of a textarea - in units of character heights.
        /// </summary>
        [DataMember(Name = "rows")]
        public int? Rows { get; set; }

        /// <summary>
        /// Text field: specify the default value for the text field. Valid value must satisfy the validation pattern.
        /// </summary>
        [DataMember(Name = "defaultvalue")]
        public string DefaultValue { get; set; }

        /// <summary>
        /// Text field: specify the validation pattern.
        /// </summary>
        [DataMember(Name = "validationPattern")]
        public string ValidationPattern { get; set; }

        /// <summary>
        /// Text field: specify if the text field is repeatable.
        /// </summary>
        [DataMember(Name = "isRepeatable")]
        public bool? IsRepeatable { get; set; }

        #endregion

        #region Number properties

        /// <summary>
        /// Number field property.
        /// </summary>
        [DataMember(Name = "position")]
        public int Position { get; set; }

        /// <summary>
        /// Number field: specify if the decimal value is enabled for the number field.
        /// </summary>
        [DataMember(Name = "isDecimalEnabled")]
        public bool IsDecimalEnabled { get; set; }

        /// <summary>
        /// Number field: specify the digit of the decimal places contained.
        /// </summary>
        [DataMember(Name = "maxDecimalPlaces")]
        public int? MaxDecimalPlaces { get; set; }

        /// <summary>
        /// Number field: specify if the separator is enabled for the number field.
        /// </summary>
        [DataMember(Name = "isSeparatorEnabled")]
        public bool IsSeparatorEnabled { get; set; }

        /// <summary>
        /// Number or date field: specify the format.
        /// </summary>
        [DataMember(Name = "format")]
        public string Format { get; set; }

        /// <summary>
        /// Number or date field: specify the minimum value. This attribute only works if rangeType is "Automatic".
        /// </summary>
        [DataMember(Name = "rangeMin")]
        public int? RangeMin { get; set; }

        /// <summary>
        /// Number or date field: specify the maximum value. This attribute only works if rangeType is "Automatic".
        /// </summary>
        [DataMember(Name = "rangeMax")]
        public int? RangeMax { get; set; }
        #endregion

        #region Date properties

        /// <summary>
        /// Date field: specify if showtime is enabled for the date field.
        /// </summary>
        [DataMember(Name = "showtime")]
        public bool? ShowTime { get; set; }

        /// <summary>
        /// Date field: specify the type of the range value needed to be calculated. Can be "Automatic" or "Manual".
        /// </summary>
        [DataMember(Name = "rangeType")]
        public string RangeType { get; set; }
        #endregion

        #region Multi choice properties

        /// <summary>
        /// Radio button, Checkbox, Drop down field: specify if allow the user to select the value choice as default answer when submitting the web access form.
        /// </summary>
        [DataMember(Name = "useValue")]
        public bool? UseValue { get; set; }

        /// <summary>
        /// Radio button, Checkbox fields: specify if allow the user to select "Other" as the answer for the field. If allowed, the form publisher is able to put a text prompt for the user's custom input instead of the given choices.
        /// </summary>
        [DataMember(Name = "allowOtherChoice")]
        public bool? AllowOther { get; set; }

        /// <summary>
        /// Radio button, Checkbox, Dropdown fields: specify the custom prompt text for the "Other" option.
        /// </summary>
        [DataMember(Name = "otherChoice")]
        public string OtherChoice { get; set; }

        /// <summary>
        /// Radio button, Checkbox, Dropdown fields: specify the map of the label/value given for a choice. If use value is enabled, this property should be a similar format of optionLabelEx; otherwise this will be a simple dictionary of text:value pair for the choice item.
        /// </summary>
        [DataMember(Name = "optionLabel")]
        public OptionLabelDictionary Option_Label { get; set; }

        /// <summary>
        /// Radio button, Checkbox, Dropdown fields: specify the extended map of the label/value given for a choice (createion from optionLabel).
        /// </summary>
        [DataMember(Name = "optionLabelEx")]
        public OptionLabelDictionary OptionLabelEx { get; set; }

        #endregion

        #region File attachments properties
        /// <summary>
        /// File attachments: allowed file extension.
        /// </summary>
        [DataMember(Name = "fileExtension")]
        public string FileExtension { get; set; }

        /// <summary>
        /// File attachment: max file size.
        /// </summary>
        [DataMember(Name = "fileMaxSize")]
        public int? FileMaxSize { get; set; }
        #endregion

        #region Currency field properties

        /// <summary>
        /// Currency field: specify the currency format in the currency field. This attribute only works for currency field type.
        /// </summary>
        [DataMember(Name = "currencyFormat")]
        public string CurrencyFormat { get; set; }
        #endregion

        /// <summary>
        /// Signature field: specify if a an initial signature will be attached on the signature field.
        /// </summary>
        [DataMember(Name = "loadDefaultSignature")]
        public bool? LoadDefaultSignature { get; set; }

        /// <summary>
        /// Lookup field: specify the external database table.
        /// </summary>
        [DataMember(Name = "lookupPopulatedParentList")]
        public List<LookupPopulatedParentFieldDC> LookupPopulatedParentList { get; set; }

        /// <summary>
        /// Sepcify the class name of the element, space-delimited string list of class name for CSS rendering.
        /// </summary>
        [DataMember(Name = "classNames")]
        public string ClassNames { get; set; }

        /// <summary>
        /// The field attribute id.
        /// </summary>
        [DataMember(Name = "attributeMapped")]
        public int? AttributeMapped { get; set; }

        /// <summary>
        /// The form id.
        /// </summary>
        [DataMember(Name = "formId")]
        public int? FormId { get; set; }

        /// <summary>
        /// The choices sample.
        /// </summary>
        [DataMember(Name = "choices")]
        public string Choices { get; set; }

        /// <summary>
        /// The property whether the previous data should be preserved.
        /// </summary>
        [DataMember(Name = "isPreviousDataPreserved")]
        public bool? IsPreviousDataPreserved { get; set; }

        /// <summary>
        /// Member ID, readonly.
        /// </summary>
        [DataMember(Name = "memberId", Order = 45)]
        public int? MemberId { get; set; }

        /// <summary>
        /// Member path, readonly.
        /// </summary>
        [DataMember(Name = "memberPath", Order = 46)]
        public string MemberPath { get; set; }

        /// <summary>
        /// Member Name, readonly.
        /// </summary>
        [DataMember(Name = "memberName", Order = 47)]
        public string MemberName { get; set; }

        /// <summary>
        /// Member parent name
        /// </summary>
        [DataMember(Name = "memberParentName")]
        public string MemberParentName { get; set; }

        /// <summary>
        /// Custom error message
        /// </summary>
        [DataMember(Name = "customErrorMsg", Order = 48)]
        public string CustomErrorMsg { get; set; }
    }

    /// <summary>
    /// Serialized as "option" items, each holding "text" as the key and "value" as the value.
    /// Duplicate text keys cannot coexist in the dictionary.
    /// </summary>
    [CollectionDataContract(ItemName = "option", KeyName = "text", ValueName = "value", Namespace = "")]
    public class OptionLabelDictionary : Dictionary<string, string>
    {
    }
}
