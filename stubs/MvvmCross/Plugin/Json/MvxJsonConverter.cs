// Stands in for MvvmCross 6.4: MvvmCross.Plugin.Json.MvxJsonConverter (namespace MvvmCross.Plugin.Json), on Newtonsoft.Json.
using System;
using MvvmCross.Base;
using Newtonsoft.Json;

namespace MvvmCross.Plugin.Json
{
    /// <summary>
    /// JSON through Newtonsoft.Json; reference loops are left out instead of failing.
    /// </summary>
    public class MvxJsonConverter : IMvxJsonConverter
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            DateFormatHandling = DateFormatHandling.IsoDateFormat,
        };

        public T DeserializeObject<T>(string inputText)
        {
            return JsonConvert.DeserializeObject<T>(inputText, Settings);
        }

        public string SerializeObject(object toSerialise)
        {
            return JsonConvert.SerializeObject(toSerialise, Formatting.None, Settings);
        }

        public object DeserializeObject(Type type, string inputText)
        {
            return JsonConvert.DeserializeObject(inputText, type, Settings);
        }
    }
}
