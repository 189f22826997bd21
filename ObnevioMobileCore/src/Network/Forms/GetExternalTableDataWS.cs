/*
 * Downloads an external table's rows from a handler endpoint as an encrypted binary stream and
 * turns them into Rows, one list of values per row. An HTML response is treated as a form error as
 * soon as the text body is stored. For the stream, HandleStream decrypts through ISecurityUtil
 * with the fixed key string and the concatenated database, form and resume ids. The callback then
 * reads the decrypted stream as a sequence of concatenated JSON arrays through ReadJson.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obnevio.Mobile.Core.Network.Rest;
using MvvmCross;
using Newtonsoft.Json;
using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Core.Network.Forms
{
    [BaseWebService.RelativePath("handlers/downloadExternalTable.ashx")]
    public class GetExternalTableDataWS : BaseWebService
    {
        public override bool IsFormsApiCall => true;
        public int ExternalDatabaseId { get; set; }
        public int FormId { get; set; }
        public String ResumeId { get; set; }
        /// <summary>
        /// Each element is one decoded JSON array; the property is assigned from inside the decrypt
        /// callback.
        /// </summary>
        public List<List<Object>> Rows { get; set; }
        public override bool ExpectTextResponse => true;
        public override string ResponseData
        {
            get => base.ResponseData;
            set
            {
                base.ResponseData = value;
                // Contains is used because a content type header can carry parameters such as a
                // charset after the media type.
                if (this.ResponseContentType.Contains("text/html"))
                    this.HandleFormError(base.ResponseData);
            }
        }

        public override Dictionary<String, Object> GetQueryParameters()
        {
            var parameters = new Dictionary<String, Object>();
            // This handler takes short names: tid for the database, fid for the form and rid for
            // the resume id, the last sent only when non-blank.
            parameters["tid"] = this.ExternalDatabaseId;
            parameters["fid"] = this.FormId;
            if (!String.IsNullOrWhiteSpace(this.ResumeId))
            {
                parameters["rid"] = this.ResumeId;
            }

            return parameters;
        }

        protected override void HandleStream(RestResponse response)
        {
            if (this.ResponseContentType != "application/octet-stream")
            {
                base.HandleStream(response);
            }
            var securityUtil = Mvx.IoCProvider.Resolve<ISecurityUtil>();
            securityUtil.Decrypt(response.Stream, "EXTERNAL_DATABASE_KEY_PLACEHOLDER", this.ExternalDatabaseId.ToString() + this.FormId.ToString() + this.ResumeId, (stream) =>
            {
                // ToList runs the lazy ReadJson to completion inside the callback, so every row is
                // read before Rows is assigned.
                var list = ReadJson<List<Object>>(stream).ToList();
                this.Rows = list;
            });
        }

        /// <summary>
        /// Reads consecutive top-level JSON values from one stream: Read moves to the start of the
        /// next value and Deserialize consumes it. Iteration ends at end of input or at the first
        /// exception, so a malformed value ends the sequence with the rows read so far. Disposing
        /// the StreamReader also disposes the stream.
        /// </summary>
        public IEnumerable<TResult> ReadJson<TResult>(Stream stream) where TResult : class
        {
            var serializer = new JsonSerializer();

            using (var sr = new StreamReader(stream))
            using (var jsonReader = new JsonTextReader(sr) { SupportMultipleContent = true })
            {
                var read = false;
                TResult ret = null;
                do
                {
                    try
                    {
                        read = jsonReader.Read();
                        ret = serializer.Deserialize<TResult>(jsonReader);
                    }
                    catch (Exception)
                    {
                        read = false;
                    }
                    if (read) yield return ret;
                } while (read);

            }
        }
    }
}
