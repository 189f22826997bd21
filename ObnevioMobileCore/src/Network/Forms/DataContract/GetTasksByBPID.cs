/*
 * Binds BaseJsonWebService to TasksByBPIDParams requests and a List<TaskDC> result, and adds no
 * members.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    public class GetTasksByBPID : BaseJsonWebService<TasksByBPIDParams, List<TaskDC>>
    {
    }
}
