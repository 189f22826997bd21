/*
 * Lists the external databases attached to a form, with the form id in the path and the returned
 * JSON parsed by the base class into a list of ExternalDatabaseDC.
 */
using System;
using System.Collections.Generic;
using Obnevio.Mobile.Core.Network.Forms.DataContract;

namespace Obnevio.Mobile.Core.Network.Forms
{
    public class GetFormExternalDatabasesWS : BaseWebService<List<ExternalDatabaseDC>>
    {
        public override bool IsFormsApiCall => true;
        public int FormId { get; set; }
        public string WorkerResumeId { get; set; }
        public string DatabaseFields { get; set; }
        public override string ServiceRelativePath { get => $"webapi/v1/form/{this.FormId}/externaldatabases"; }
        /// <summary>
        /// Both filters are optional and sent only when non-blank, so the query can be empty; this
        /// endpoint names the field filter database_fields.
        /// </summary>
        public override Dictionary<String, Object> GetQueryParameters()
        {
            var parameters = new Dictionary<String, Object>();
            if(!String.IsNullOrWhiteSpace(this.DatabaseFields))
            {
                parameters["database_fields"] = this.DatabaseFields;
            }
            if(!String.IsNullOrWhiteSpace(this.WorkerResumeId))
            {
                parameters["workerResumeId"] = this.WorkerResumeId;
            }
                
            return parameters;
        }
    }
}
