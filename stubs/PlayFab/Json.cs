// Stand-in for the PlayFab SDK's JSON helpers (PlayFab.Json): JsonWrapper on Newtonsoft.Json and
// JsonObject, the dictionary that a cloud script's FunctionResult arrives as.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PlayFab.Json
{
    public static class JsonWrapper
    {
        // Like PlayFab's own serializer: date-like strings stay strings; loops are skipped.
        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            DateParseHandling = DateParseHandling.None,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        public static string SerializeObject(object obj)
        {
            return JsonConvert.SerializeObject(obj, Settings);
        }

        public static T DeserializeObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, Settings);
        }
    }

    /// <summary>A JSON object as a dictionary; ToString gives its JSON text.</summary>
    public class JsonObject : Dictionary<string, object>
    {
        public override string ToString()
        {
            return JsonWrapper.SerializeObject(this);
        }
    }
}
