/*
 * Requests one worker resume by id from webapi/v1/workerresume. Its mode and field options choose
 * which worker resume, worker and instance data the response includes.
 */
using System.Collections.Generic;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Network.Rest;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
namespace Obnevio.Mobile.Core.Network.Forms
{
	[BaseWebService.RelativePath("webapi/v1/workerresume")]
	public class GetWorkerResumeWS : BaseWebService<WorkerResumeDC>
	{
		public string WorkerResumeMode;

		public string WorkerResumeFields;

		public string WorkerMode;

		public string WorkerFields;

		public string InstanceMode;

		public string InstanceFields;

		public override bool IsFormsApiCall => true;

		public string Id { get; set; }

		public override Dictionary<string, object> GetQueryParameters()
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			// Id is assigned directly rather than through AddStringParameter, so the key is
			// present even when Id is null; the other options go through that helper.
			dictionary["id"] = Id;
			AddStringParameter(dictionary, "workerResumeMode", WorkerResumeMode);
			AddStringParameter(dictionary, "workerResume_fields", WorkerResumeFields);
			AddStringParameter(dictionary, "workerMode", WorkerMode);
			AddStringParameter(dictionary, "worker_fields", WorkerFields);
			AddStringParameter(dictionary, "instanceMode", InstanceMode);
			AddStringParameter(dictionary, "instance_fields", InstanceFields);
			return dictionary;
		}
	}
}
