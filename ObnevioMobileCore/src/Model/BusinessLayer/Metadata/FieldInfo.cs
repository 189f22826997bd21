using System;
using System.Collections.Generic;

using Obnevio.Mobile.Core.Util;
using Newtonsoft.Json;

using MvvmCross;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Metadata
{
	/// <summary>
	/// Stores field information
	/// </summary>
	public class FieldInfo
	{
		/// <summary>
		/// Indicates if the user has read permission for this field
		/// </summary>
		public bool CanReadField { get; set; }

		/// <summary>
		/// Indicates if the user has write permission for this field
		/// </summary>
		public bool CanWriteField { get; set; }

        /// <summary>
        /// Indicates if the user has write once permission for this field
        /// </summary>
        public bool CanWriteOnceField { get; set; }

        /// <summary>
        /// Indicates if the list values are capped at Entry List Max Size, if this field 
        /// has a table value as list value source.
        /// </summary>
        public bool ListValuesCapped { get; set; } = true;

        /// <summary>
        /// The field's ID
        /// </summary>
        public int ID { get; set; }

		/// <summary>
		/// The field's name
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// The name of the field to be displayed 
		/// </summary>
		public string DisplayName { get; set; }

		/// <summary>
		/// The field's type
		/// </summary>
		public FieldType Type { get; set; }
		
		/// <summary>
		/// Indicates if the field is multi-valued
		/// </summary>
		public bool MultiValued { get; set; }

		/// <summary>
		/// The field's default value
		/// </summary>
		public string DefaultValue { get; set; }

		/// <summary>
		/// The field's list of acceptable values. The order of 
		/// this list matches the one provided by the server.
		/// </summary>
		public List<string> ListValues { get; set; }

		/// <summary>
		/// The width of the field. If this value is -1, then the width of the field is 
		/// ignored and SQL Varchar(MAX) is used. If the width is set to 260, then SQL
		/// Varchar(260) is used.
		/// </summary>
		public int Width{ get; set; }

		/// <summary>
		/// Indicates if this field is required. If this value is true, then this field 
		/// must have a value. If empty, we throw ErrorCode.E_REQUIRED_FIELD while 
		/// commiting the entry.
		/// </summary>
		public bool Required { get; set; }

		/// <summary>
		/// This value is used to verify if the field value is valid. If the value is 
		/// invalid, then we throw ErrorConde.E_INVALID_CONSTRAINT while storing.
		/// </summary>
		public string Constraint { get; set; }

		/// <summary>
		/// The error message that is raised if the constraint evaluation failed 
		/// </summary>
		public string ConstraintErrorMsg { get; set; }

		/// <summary>
		/// Specifies the output format of a field
		/// </summary>
		public FieldFormat Format { get; set; }

		/// <summary>
		/// The formatted string of the field, only used for CameraXmlGenerator to put 
		/// into xmpmeta element
		/// </summary>
		public string FormatString { get; set; }

		/// <summary>
		/// Update all the attributes of this object to match the other object
		/// </summary>
		/// <param name="field">The FieldInfo object this object is supposed to match</param>
		public void Update(FieldInfo field)
		{
			// Updating from itself is a no-op, so the copy below never reads half-updated state.
			if (field == this)
				return;

			// Permissions and constraints are overwritten unconditionally, so a null or false in
			// the source replaces the current value.
			CanReadField = field.CanReadField;
			CanWriteField = field.CanWriteField;
			CanWriteOnceField = field.CanWriteOnceField;
			Constraint = field.Constraint;
			ConstraintErrorMsg = field.ConstraintErrorMsg;

			// Only copy defaultValue if it is actually set. Otherwise it will overwrite the default value from the caller class.
			if (field.DefaultValue != null)
				DefaultValue = field.DefaultValue; 
			// The list is shared by reference, not copied, so clearing it on either object (as
			// ResetValuesPropagate does) empties both.
			ListValues = field.ListValues;
			ListValuesCapped = field.ListValuesCapped;
			MultiValued = field.MultiValued;
			Name = field.Name;
			DisplayName = field.DisplayName;
			Required = field.Required;
			Type = field.Type;
			Width = field.Width;
		}

		/// <summary>
		/// The resource key is "UI_" plus the enum name, for example "UI_FIELD_TYPE_DATE"; a
		/// missing key yields an empty string.
		/// </summary>
		public string TypeString
		{
			get
			{
				return BaseApp.GetString ($"UI_{Type.ToString()}", "");
			}
		}

		/// <summary>
		/// Date, time and datetime fields are formatted by the resolved IDateTimeUtil; any other
		/// type passes through unless it looks like a date and time joined by 'T'.
		/// </summary>
		public string FormatValue(string value)
		{
			switch (Type)
			{
				case FieldType.FIELD_TYPE_DATE:
					// Resolving here requires the MvvmCross IoC container to have IDateTimeUtil
					// registered before any date field is formatted.
					return Mvx.IoCProvider.Resolve<IDateTimeUtil>().FormatDate(value);
				case FieldType.FIELD_TYPE_TIME:
					return Mvx.IoCProvider.Resolve<IDateTimeUtil>().FormatTime(value);
				case FieldType.FIELD_TYPE_DATETIME:
					return Mvx.IoCProvider.Resolve<IDateTimeUtil>().FormatDateTime(value);
				default:
					if (String.IsNullOrEmpty(value))
						return value;
					// A value such as "2020-01-02T10:30:00" splits into two parts and becomes
					// "2020-01-02 10:30:00"; anything with no 'T', or more than one, is returned
					// unchanged.
					string[] values = value.Split('T');
					if (values.Length != 2)
						return value;
					DateTime temp;
					// Both halves must parse on their own, so ordinary text that happens to
					// contain a single 'T' is left alone.
					if (DateTime.TryParse(values[0], out temp) && DateTime.TryParse(values[1], out temp))
						return values[0] + " " + values[1];
					return value;
			}
		}
	}
}
