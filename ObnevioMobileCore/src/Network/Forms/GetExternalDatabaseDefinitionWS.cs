/*
 * Fetches the definition of one external database for a form. The response is a JSON wrapper whose
 * Data field is Base64 text. ParseResponseJsonData decodes it and decrypts it through the
 * ISecurityUtil resolved from the MvvmCross container. Only then does it pass the decrypted JSON
 * to the base parser, so ResponseData is built from plaintext. Decryption uses a fixed key string
 * plus the database id, form id and resume id concatenated, so these three properties must still
 * hold the request's values when the response is parsed.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using MvvmCross;
using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Core.Network.Forms
{
    public class GetExternalDatabaseDefinitionWS : BaseWebService<ExternalDatabaseDefinitionDC>
    {
        public override bool IsFormsApiCall => true;
        public int ExternalDatabaseId { get; set; }
        public int FormId { get; set; }
        public String ResumeId { get; set; }
        /// <summary>
        /// The database id is part of the path rather than the query.
        /// </summary>
        public override string ServiceRelativePath { get => $"webapi/v1/externaldatabase/{this.ExternalDatabaseId}/definition";}
        public string DatabaseFields { get; set; }
        
        public override Dictionary<String, Object> GetQueryParameters()
        {
            var parameters = new Dictionary<String, Object>();
            if(!string.IsNullOrWhiteSpace(this.DatabaseFields))
            {
                parameters["db_fields"] = this.DatabaseFields;
            }
            parameters["formId"] = this.FormId;
            // resumeId is sent only when non-blank, while formId is always sent, 0 included.
            if (!String.IsNullOrWhiteSpace(this.ResumeId))
            {
                parameters["resumeId"] = this.ResumeId;
            }

            return parameters;
        }

        protected override void ParseResponseJsonData(string jsonString)
        {
            var encryptedDC = JsonConvert.DeserializeObject<EncryptedDC>(jsonString);
            var data = encryptedDC.Data;
            var dataBytes = Convert.FromBase64String(data);
            var securityUtil = Mvx.IoCProvider.Resolve<ISecurityUtil>();
            // A null ResumeId concatenates as nothing; for example database 12, form 7 and no
            // resume id give 127.
            string jsonStringDecrypted = securityUtil.Decrypt(dataBytes, "EXTERNAL_DATABASE_KEY_PLACEHOLDER", this.ExternalDatabaseId.ToString() + this.FormId.ToString() + this.ResumeId);

            //Parsing data to ExternalDatabaseDefinitionDC
            base.ParseResponseJsonData(jsonStringDecrypted);
        }
    }
}
