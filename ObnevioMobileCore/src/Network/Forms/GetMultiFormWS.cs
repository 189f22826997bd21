using Obnevio.Mobile.Core.Network.Forms.DataContract;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms
{
    /// <summary>
    /// One request entry for GetMultiFormWS: a form ID, with an optional worker resume ID.
    /// </summary>
    [DataContract(Namespace = "", Name = "formWorker")]
    public class FormWorker
    {
        /// <summary>
        /// Gets or sets the form ID.
        /// </summary>
        [DataMember(Name = "formId")]
        public string FormId
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the worker resume ID. Can be either the resume id of the current worker or a worker that's attached to the instance.
        /// </summary>
        [DataMember(Name = "workerResumeId")]
        public string WorkerResumeId
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Get forms by ID
    /// </summary>
    [BaseWebService.RelativePath("webapi/v1/form/GetMultiple")]
    public class GetMultiFormWS : JsonWebService<List<FormWorker>, List<FormDC>>
    {
        public override bool IsFormsApiCall
        {
            get
            {
                return true;
            }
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
        /// Format of the fields to be returned. Valid values are: full, shallow, unprocessed.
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

        /// <summary>
        /// Builds the same query options as GetFormWS except workerResumeId, which is sent for each
        /// entry in the request body instead.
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

            return parameters;
        }
    }
}
