/*
 * Downloads the contents of one external database, using the same query and the same decryption
 * path as the definition request. The Base64 Data field of the JSON wrapper is decoded and then
 * decrypted with the fixed key string and the concatenated database, form and resume ids. The
 * resulting JSON is parsed by the base class into ResponseData.
 */
using System;
using System.Collections.Generic;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using MvvmCross;
using Obnevio.Mobile.Core.Util;
using Newtonsoft.Json;

namespace Obnevio.Mobile.Core.Network.Forms
{
    public class GetExternalDatabaseWS : BaseWebService<ExternalDatabaseDC>
    {
        public override bool IsFormsApiCall => true;
        public int ExternalDatabaseId { get; set; }
        public int FormId { get; set; }
        public String ResumeId { get; set; }
        /// <summary>
        /// Unlike the definition request, the path ends at the database id.
        /// </summary>
        public override string ServiceRelativePath { get => $"webapi/v1/externaldatabase/{this.ExternalDatabaseId}"; }
        public string DatabaseFields { get; set; }
        
        public override Dictionary<String, Object> GetQueryParameters()
        {
            var parameters = new Dictionary<String, Object>();
            if (!string.IsNullOrWhiteSpace(this.DatabaseFields))
            {
                parameters["db_fields"] = this.DatabaseFields;
            }
            // formId is always sent; db_fields and resumeId are sent only when non-blank.
            parameters["formId"] = this.FormId;
            if (!String.IsNullOrWhiteSpace(this.ResumeId))
            {
                parameters["resumeId"] = this.ResumeId;
            }
            return parameters;
        }

        protected override void ParseResponseJsonData(string jsonString)
        {
            // A response without Data fails at Base64 decoding, before any decryption.
            var data = JsonConvert.DeserializeObject<EncryptedDC>(jsonString).Data;
            var dataBytes = Convert.FromBase64String(data);
            var securityUtil = Mvx.IoCProvider.Resolve<ISecurityUtil>();
            string jsonStringDecrypted = securityUtil.Decrypt(dataBytes, "EXTERNAL_DATABASE_KEY_PLACEHOLDER", this.ExternalDatabaseId.ToString() + this.FormId.ToString() + this.ResumeId);

            //Parsing data to ExternalDatabaseDC
            base.ParseResponseJsonData(jsonStringDecrypted);
        }
    }
}
