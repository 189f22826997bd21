using Obnevio.Mobile.Core.Network.Forms.DataContract;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Forms
{
    /// <summary>
    /// Get a starting form by business process id.
    /// </summary>
    public class GetStartingFormWS : BaseWebService<FormDC>
    {
        public override bool IsFormsApiCall
        {
            get
            {
                return true;
            }
        }

        public int BusinessProcessId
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
        /// <seealso cref="FieldDC"/> field to select. Valid values are "*" (select all) or a comma-separated list of values.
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
        /// Whether the Fields returned in the form should contain lookupRules from the server. Used in combination with the "fields" parameter. By default, all Fields returned in the form will contain lookupRules.
        /// </summary>
        public string LookupRules
        {
            get;
            set;
        }

        /// <summary>
        /// <seealso cref="LookupRule"/> field to select. Valid values are "*" (select all) or a comma-separated list of values.
        /// </summary>
        public string LookupRuleFields
        {
            get;
            set;
        }

		 public override string ServiceRelativePath
        {
            get
            {
                return string.Format("webapi/v1/businessprocess/{0}/startingform", BusinessProcessId);
            }
        }

        /// <summary>
        /// Unlike GetFormWS, this request has no attribute, variable or worker resume options.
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

            if (!string.IsNullOrWhiteSpace(LookupRules))
            {
                parameters.Add("lookupRules", LookupRules);
            }

            if (!string.IsNullOrWhiteSpace(LookupRuleFields))
            {
                parameters.Add("lookupRule_fields", LookupRuleFields);
            }

            return parameters;
        }
    }
}
