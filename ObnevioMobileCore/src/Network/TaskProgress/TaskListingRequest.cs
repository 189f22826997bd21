/*
 * Holds the collection of task tokens that DeleteTaskWS sends.
 */
using Obnevio.Mobile.Core.Network.Upload;
using Obnevio.Mobile.Core.Util;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.TaskProgress
{
    public class TaskListingRequest
    {
        public ICollection<string> tokenList { get; set; }
    }
}
