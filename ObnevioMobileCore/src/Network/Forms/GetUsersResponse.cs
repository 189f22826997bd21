/*
 * Holds a list of users with an optional total count. It carries no data-contract attributes.
 */
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Forms
{
    public class GetUsersResponse
    {
        public int? TotalCount
        {
            get;
            set;
        }

        public List<UserDC> Users
        {
            get;
            set;
        }
    }
}
