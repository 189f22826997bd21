/*
 * Requests worker resumes from webapi/v1/workerresume and receives a WorkerResumeDCListResponse
 * holding a total count and the returned list. The request class gathers status, paging, sorting
 * and filter options and turns them into query parameters through the shared Add*Parameter
 * helpers, while team ids are joined directly.
 */
using System.Collections.Generic;
using System.Linq;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Network.Rest;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using System.Runtime.Serialization;
namespace Obnevio.Mobile.Core.Network.Forms
{
	[DataContract(Name = "workerresumeResponse", Namespace = "")]
	public class WorkerResumeDCListResponse
	{
		/// <summary>
		/// Nullable, so a total missing from the response deserializes as null rather than zero.
		/// </summary>
		[DataMember(Name = "totalCount")]
		public int? TotalCount { get; set; }

		[DataMember(Name = "workerresumes")]
		public List<WorkerResumeDC> WorkerResumeDCList { get; set; }
	}

	[BaseWebService.RelativePath("webapi/v1/workerresume")]
	public class GetWorkerResumesWS : BaseWebService<WorkerResumeDCListResponse>
	{
		public string WorkerResumeMode;

		public string WorkerResumeFields;

		public string WorkerStatus;

		public string WorkerMode;

		public string WorkerFields;

		public string InstanceMode;

		public string InstanceFields;

		public string InstanceStatus;

		/// <summary>
		/// Limit, Offset and FilterOr are nullable, so an unset value can be told apart from zero
		/// or false when it is passed to the helpers.
		/// </summary>
		public int? Limit;

		public int? Offset;

		public string Sort;

		public string SortThenBy;

		public string FilterByTaskOwner;

		public string FilterByAssignedUsers;

		public string FilterByStepName;

		public string FilterByBPName;

		public string FilterByInstanceName;

		public string FilterByInitiatorName;

		public bool? FilterOr;

		/// <summary>
		/// Passed on as a string, so the caller chooses its format.
		/// </summary>
		public string LastQueryTime;

		public List<int> TeamIds;

		public string Offline;

		public override bool IsFormsApiCall => true;

		public override Dictionary<string, object> GetQueryParameters()
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			AddStringParameter(dictionary, "workerResumeMode", WorkerResumeMode);
			AddStringParameter(dictionary, "workerResume_fields", WorkerResumeFields);
			AddStringParameter(dictionary, "workerStatus", WorkerStatus);
			AddStringParameter(dictionary, "workerMode", WorkerMode);
			AddStringParameter(dictionary, "worker_fields", WorkerFields);
			AddStringParameter(dictionary, "instanceMode", InstanceMode);
			AddStringParameter(dictionary, "instance_fields", InstanceFields);
			AddStringParameter(dictionary, "instanceStatus", InstanceStatus);
			AddIntegerParameter(dictionary, "limit", Limit);
			AddIntegerParameter(dictionary, "offset", Offset);
			AddStringParameter(dictionary, "sort", Sort);
			AddStringParameter(dictionary, "sortThenBy", SortThenBy);
			AddStringParameter(dictionary, "filterByTaskOwner", FilterByTaskOwner);
			AddStringParameter(dictionary, "filterByAssignedUsers", FilterByAssignedUsers);
			AddStringParameter(dictionary, "filterByStepName", FilterByStepName);
			AddStringParameter(dictionary, "filterByBPName", FilterByBPName);
			AddStringParameter(dictionary, "filterByInstanceName", FilterByInstanceName);
			AddStringParameter(dictionary, "filterByInitiatorName", FilterByInitiatorName);
			// This key is FilterOr with a capital F, unlike the camel-case keys around it.
			AddBoolParameter(dictionary, "FilterOr", FilterOr);
			AddStringParameter(dictionary, "lastQueryTime", LastQueryTime);
			AddStringParameter(dictionary, "offline", Offline);
			// Team ids are sent only when the list has at least one entry, joined with commas, so
			// [4, 9] becomes "4,9". A null or empty list adds no key.
			if (TeamIds != null && TeamIds.Count > 0)
			{
				dictionary["teamIds"] = string.Join(",", TeamIds);
			}
			return dictionary;
		}
	}
}
