// Stands in for Mono.Android's Org.Json: JSONObject, JSONArray and JSONException (Android's JSON
// classes), over System.Text.Json nodes.
using System.Text.Json;
using System.Text.Json.Nodes;
using Android.Runtime;

namespace Org.Json
{
    [Register ("org/json/JSONException", DoNotGenerateAcw = true)]
    public class JSONException : Java.Lang.Exception
    {
        public JSONException (string s) : base (s) { }
    }

    [Register ("org/json/JSONObject", DoNotGenerateAcw = true)]
    public class JSONObject : Java.Lang.Object
    {
        readonly JsonObject node;

        public JSONObject () { node = new JsonObject (); }

        public JSONObject (string json)
        {
            try {
                node = JsonNode.Parse (json) as JsonObject ?? throw new JSONException ("Value " + json + " cannot be converted to JSONObject");
            } catch (JsonException e) {
                throw new JSONException (e.Message);
            }
        }

        internal JSONObject (JsonObject node) { this.node = node; }

        public int Length () => node.Count;
        public bool Has (string name) => node.ContainsKey (name);
        public bool IsNull (string name) => !node.TryGetPropertyValue (name, out var value) || value == null;

        JsonNode Value (string name) => node.TryGetPropertyValue (name, out var value) && value != null ? value : throw new JSONException ("No value for " + name);

        public string GetString (string name) => Value (name) is JsonValue v && v.TryGetValue (out string s) ? s : Value (name).ToJsonString ();
        /// <summary>
        /// A string such as "5" is not coerced to a number here, and a mismatch throws a .NET
        /// exception; Android coerces such strings and throws JSONException.
        /// </summary>
        public int GetInt (string name) => Value (name).GetValue<int> ();
        public long GetLong (string name) => Value (name).GetValue<long> ();
        public double GetDouble (string name) => Value (name).GetValue<double> ();
        public bool GetBoolean (string name) => Value (name).GetValue<bool> ();
        public JSONObject GetJSONObject (string name) => Value (name) is JsonObject o ? new JSONObject (o) : throw new JSONException ("Value at " + name + " is not a JSONObject");
        public JSONArray GetJSONArray (string name) => Value (name) is JsonArray a ? new JSONArray (a) : throw new JSONException ("Value at " + name + " is not a JSONArray");
        public string OptString (string name) => OptString (name, "");
        public string OptString (string name, string fallback) => Has (name) && !IsNull (name) ? GetString (name) : fallback;
        public int OptInt (string name, int fallback = 0) => Has (name) && !IsNull (name) ? GetInt (name) : fallback;
        public bool OptBoolean (string name, bool fallback = false) => Has (name) && !IsNull (name) ? GetBoolean (name) : fallback;
        public JSONObject OptJSONObject (string name) => node.TryGetPropertyValue (name, out var v) && v is JsonObject o ? new JSONObject (o) : null;
        public JSONArray OptJSONArray (string name) => node.TryGetPropertyValue (name, out var v) && v is JsonArray a ? new JSONArray (a) : null;

        public JSONObject Put (string name, string value) { node [name] = value; return this; }
        public JSONObject Put (string name, int value) { node [name] = value; return this; }
        public JSONObject Put (string name, long value) { node [name] = value; return this; }
        public JSONObject Put (string name, double value) { node [name] = value; return this; }
        public JSONObject Put (string name, bool value) { node [name] = value; return this; }
        /// <summary>
        /// Always returns null, whereas Android's remove returns the value that was removed.
        /// </summary>
        public Java.Lang.Object Remove (string name) { node.Remove (name); return null; }

        public override string ToString () => node.ToJsonString ();
        /// <summary>
        /// The indentSpaces argument is ignored and the default indent is used, whereas Android
        /// indents by the given number of spaces.
        /// </summary>
        public string ToString (int indentSpaces) => node.ToJsonString (new JsonSerializerOptions { WriteIndented = true });
    }

    [Register ("org/json/JSONArray", DoNotGenerateAcw = true)]
    public class JSONArray : Java.Lang.Object
    {
        readonly JsonArray node;

        public JSONArray () { node = new JsonArray (); }

        public JSONArray (string json)
        {
            try {
                node = JsonNode.Parse (json) as JsonArray ?? throw new JSONException ("Value " + json + " cannot be converted to JSONArray");
            } catch (JsonException e) {
                throw new JSONException (e.Message);
            }
        }

        internal JSONArray (JsonArray node) { this.node = node; }

        public int Length () => node.Count;
        public string GetString (int index) => node [index] is JsonValue v && v.TryGetValue (out string s) ? s : node [index]?.ToJsonString ();
        public int GetInt (int index) => node [index].GetValue<int> ();
        public JSONObject GetJSONObject (int index) => node [index] is JsonObject o ? new JSONObject (o) : throw new JSONException ("Value at " + index + " is not a JSONObject");
        public JSONArray Put (string value) { node.Add (value); return this; }
        public JSONArray Put (int value) { node.Add (value); return this; }
        public override string ToString () => node.ToJsonString ();
    }
}
