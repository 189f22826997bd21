using Obnevio.Mobile.Core.Network.Forms.DataContract;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Forms
{

    /// <summary>
    /// Fetches a user by Sid, optionally with drafts, teams and worker resumes.
    /// </summary>
    public class GetUserWS : BaseWebService<UserDC>
    {

        public string Mode
        {
            get;
            set;
        }

        /// <summary>
        /// <see cref="UserDC"/> field to select. Valid values are "*" (select all) or a comma-separated list of values.
        /// </summary>
        public string UserFields
        {
            get;
            set;
        }

        /// <summary>
        /// Draft options are public fields, unlike the properties around them.
        /// </summary>
        public string DraftMode;

        public string DraftFields;

        public string DraftSort;

        public string TeamMode
        {
            get;
            set;
        }

        /// <summary>
        /// <see cref="TeamDC"/> field to select. Valid values are "*" (select all) or a comma-separated list of values.
        /// </summary>
        public string TeamFields
        {
            get;
            set;
        }

        public string WorkerResumeMode
        {
            get;
            set;
        }

        /// <summary>
        /// <see cref="WorkerResumeDC"/> field to select. Valid values are "*" (select all) or a comma-separated list of values.
        /// </summary>
        public string WorkerResumeFields
        {
            get;
            set;
        }

        public string  Sid
        {
            get;
            set;
        }

        public override string ServiceRelativePath
        {
            get
            {
                // Sid is appended as it is. If Sid is null the path ends at "webapi/v1/user/".
                return "webapi/v1/user/" + Sid;
            }
        }

        public override Dictionary<string, object> GetQueryParameters()
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();

            AddStringParameter(parameters, "mode", Mode);
            AddStringParameter(parameters, "user_fields", UserFields);
            AddStringParameter(parameters, "draftMode", DraftMode);
            AddStringParameter(parameters, "draft_fields", DraftFields);
            AddStringParameter(parameters, "draft_sort", DraftSort);
            AddStringParameter(parameters, "teamMode", TeamMode);
            AddStringParameter(parameters, "team_fields", TeamFields);
            AddStringParameter(parameters, "workerResumeMode", WorkerResumeMode);
            AddStringParameter(parameters, "workerResume_fields", WorkerResumeFields);
            return parameters;
        }

        public override bool IsFormsApiCall
        {
            get
            {
                return true;
            }
        }
    }
}
