using Obnevio.Mobile.Core.Network.Forms.DataContract;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Forms
{
    /// <summary>
    /// Get a form by form id.
    /// </summary>
    public class GetFormWS : BaseWebService<FormDC>
    {
        /// <summary>
        /// Every call is flagged as a forms API call; BaseWebService decides what that flag does.
        /// </summary>
        public override bool IsFormsApiCall
        {
            get
            {
                return true;
            }
        }

        public int FormId
        {
            get;
            set;
        }

        /// <summary>
        /// <see cref="FormDC"/> field to select. Valid values are "*" (select all) or a comma-separated list of values.
        /// </summary>
        public string FormFields
        {
            get;
            set;
        }

        /// <summary>
        /// Format of the fields to be returned. Valid values are: full, shallow, or unprocessed.
        /// </summary>
        public string Fields
        {
            get;
            set;
        }

        /// <summary>
        /// <see cref="FieldDC"/> field to select. Valid values are "*" (select all) or a comma-separated list of values.
        /// </summary>
        public string FieldFields
        {
            get;
            set;
        }

        /// <summary>
        /// Whether the Fields returned in the form should contain fieldRules from the server. Used in combination with the "fields" parameter. By default, all Fields returned in the form will contain fieldRules.
        /// </summary>
        public string FieldRules
        {
            get;
            set;
        }

        /// <summary>
        /// Format of the attributes to be returned. Valid values are: full, shallow, or unprocessed.
        /// </summary>
        public string Attributes
        {
            get;
            set;
        }

        /// <summary>
        /// <see cref="AttributeDC"/> field to select. Valid values are "*" (select all) or a comma-separated list of values.
        /// </summary>
        public string AttributeFields
        {
            get;
            set;
        }

        /// <summary>
        /// Format of the variables to be returned. Valid values are: full, shallow, or unprocessed.
        /// </summary>
        public string Variables
        {
            get;
            set;
        }

        /// <summary>
        /// <see cref="VariableDC"/> field to select. Valid values are "*" (select all) or a comma-separated list of values.
        /// </summary>
        public string VariableFields
        {
            get;
            set;
        }

        /// <summary>
        /// Whether the Fields returned in the form should contain lookupRules from the server. Used in combination with the "fields" parameter. By default, all Fields returned in the form will contain lookupRules.
        /// </summary>
        public string LookupRules
        {
            get;
            set;
        }

        /// <summary>
        /// <see cref="LookupRule"/> field to select. Valid values are "*" (select all) or a comma-separated list of values.
        /// </summary>
        public string LookupRuleFields
        {
            get;
            set;
        }

        public string WorkerResumeId
        {
            get;
            set;
        }

        public override string ServiceRelativePath
        {
            get
            {
                // FormId is put directly into the path. The default of 0 produces
                // "webapi/v1/form/0".
                return string.Format("webapi/v1/form/{0}", FormId);
            }
        }

        /// <summary>
        /// Only options that are set and not whitespace are sent, so the server applies its own
        /// default to any option left out.
        /// </summary>
        public override Dictionary<string, object> GetQueryParameters()
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();

            if (!string.IsNullOrWhiteSpace(FormFields))
            {
                parameters.Add("form_fields", FormFields);
            }

            if (!string.IsNullOrWhiteSpace(Fields))
            {
                parameters.Add("fields", Fields);
            }

            if (!string.IsNullOrWhiteSpace(FieldFields))
            {
                parameters.Add("field_fields", FieldFields);
            }

            if (!string.IsNullOrWhiteSpace(FieldRules))
            {
                parameters.Add("fieldRules", FieldRules);
            }

            if (!string.IsNullOrWhiteSpace(Attributes))
            {
                parameters.Add("attributes", Attributes);
            }

            if (!string.IsNullOrWhiteSpace(AttributeFields))
            {
                parameters.Add("attribute_fields", AttributeFields);
            }

            if (!string.IsNullOrWhiteSpace(Variables))
            {
                parameters.Add("variables", Variables);
            }

            if (!string.IsNullOrWhiteSpace(VariableFields))
            {
                parameters.Add("variable_fields", VariableFields);
            }

            if (!string.IsNullOrWhiteSpace(LookupRules))
            {
                parameters.Add("lookupRules", LookupRules);
            }

            if (!string.IsNullOrWhiteSpace(LookupRuleFields))
            {
                parameters.Add("lookupRule_fields", LookupRuleFields);
            }

            if (!string.IsNullOrWhiteSpace(WorkerResumeId))
            {
                // A worker resume ID can pick up the form as saved for that worker.
                parameters.Add("workerResumeId", WorkerResumeId);
            }

            return parameters;
        }
    }
}
