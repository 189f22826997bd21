/*
 * Sends a task's new due date to the FORMS API as JSON. The task id is used twice: Id goes into
 * the URL path and id goes into the body, and the two are set separately.
 */
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using System;
using System.Xml.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms
{
    public class EditDueDateTaskRequest
    {
        public string dueDate { get; set; }
        public string id { get; set; }
    }

    /// <summary>
    /// Implements the edit due date action performed against the FORMS server.
    /// </summary>
    public class EditDueDateTaskWS : JsonWebService<EditDueDateTaskRequest>
    {
        public string Id { get; set; }

        public override string ServiceRelativePath
        {
            get
            {
                // For Id "42" the path is webapi/v1/workerresume/42/editduedatetask.
                return String.Format("webapi/v1/workerresume/{0}/editduedatetask", Id);
            }
        }

        public override bool IsFormsApiCall => true;
    }
}
