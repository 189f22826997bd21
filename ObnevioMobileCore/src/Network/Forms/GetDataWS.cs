/*
 * Requests a form dataset and flattens its nested JSON answer tree into a flat list of
 * VariableEntry records on ResponseData.Entries. After the base parse, TraverseStart walks DataSet
 * in key order. It sends arrays (repeated groups) to TraverseArray and objects to TraverseObject,
 * which recurses until it reaches a node whose @type it knows and emits one entry per answer.
 * TraverseArray runs TraverseObject once per repeat and merges the results by answer Id, so each
 * entry's Values holds one value per repeat, padded with a no-change string where a repeat lacked
 * that answer. Checkbox and file answers are serialized to JSON as a single value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Obnevio.Mobile.Core.Network.Forms
{
    public class VariableEntry
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public List<string> Values { get; set; }
    }

    [BaseWebService.RelativePath("webapi/v1/Data")]
    public class GetDataWS : BaseWebService<DatasetResponse>
    {
        public int? InstanceId { get; set; }
        public int? SubmissionId { get; set; }
        public string Mode { get; set; }
        public bool? OnlySummaryVariables { get; set; }
        public bool? SingleSubmission { get; set; }

        public override bool IsFormsApiCall => true;
        
        /// <summary>
        /// Builds the query from the five optional filters, each added through the base helper that
        /// matches its type.
        /// </summary>
        public override Dictionary<string, object> GetQueryParameters()
        {
            var parameters = new Dictionary<string, object>();
            AddIntegerParameter(parameters, "instanceId", InstanceId);
            AddIntegerParameter(parameters, "submissionId", SubmissionId);
            AddStringParameter(parameters, "mode", Mode);
            AddBoolParameter(parameters, "onlySummaryVariables", OnlySummaryVariables);
            AddBoolParameter(parameters, "singleSubmission", SingleSubmission);
            return parameters;
        }

        protected override void ParseResponseJsonData(string jsonString)
        {
            base.ParseResponseJsonData(jsonString);
            // Entries is only rebuilt when DataSet is present; with no DataSet it stays as the
            // base parse left it.
            if (this.ResponseData.DataSet == null) return;
            TraverseStart();
        }

        private void TraverseStart()
        {
            // Entries is replaced rather than appended to, so parsing again does not duplicate
            // entries.
            this.ResponseData.Entries = new List<VariableEntry>();
            var dataset = this.ResponseData.DataSet;
            // Sorting by key makes the entry order independent of the JSON property order.
            var orderedDataset = dataset.OrderBy(data => data.Key);
            foreach (var data in orderedDataset)
            {
                // An array is a repeated group whose repeats TraverseArray merges. A plain object
                // is flattened with an empty prefix, so names start at its key. Values of any
                // other kind at this level are skipped.
                if (data.Value is JArray)
                {
                    this.ResponseData.Entries.AddRange(TraverseArray(data.Key, ((JArray)data.Value)));
                }
                else if (data.Value is JObject)
                {
                    var tempList = new List<VariableEntry>();
                    TraverseObject(data.Key, data.Value as JObject, "", tempList);
                    this.ResponseData.Entries.AddRange(tempList);
                }
            }
        }

        private IEnumerable<VariableEntry> TraverseArray(string key, JArray values)
        {
            // Repeats are sorted by @repeat_id read as an integer; repeats without it sort as 0,
            // and non-object elements are dropped.
            var orderedValues = values.OfType<JObject>().OrderBy(obj =>
            {
                if (obj["@repeat_id"] is JValue e)
                {
                    return int.Parse((string)e.Value);
                }
                else
                {
                    return 0;
                }
            });

            var variableEntryList = new List<VariableEntry>();
            // repeatId counts repeats in sorted order (0, 1, 2...), not the @repeat_id values, and
            // is the index at which each repeat's value lands in Values.
            int repeatId = 0;
            foreach (var obj in orderedValues.ToList())
            {
                var curVariableEntries = new List<VariableEntry>();
                // Only object-valued children are traversed, with the group key as prefix, so
                // answer Q inside group G is named G/Q; scalar properties such as @repeat_id are
                // skipped.
                foreach (var property in obj.Properties().Where(property => property.Value is JObject))
                {
                    string name = key;
                    TraverseObject(property.Name, property.Value as JObject, name, curVariableEntries);
                }

                // The first repeat seeds the list as is, since no padding is needed before index
                // 0.
                if (variableEntryList.Count == 0)
                {
                    variableEntryList.AddRange(curVariableEntries);
                }
                else
                {
                    foreach (var value in curVariableEntries)
                    {
                        var existingVariableEntry =
                            variableEntryList.FirstOrDefault(entry => entry.Id == value.Id);
                        if (existingVariableEntry != null)
                        {
                            // Pads the repeats that lacked this answer. Example: Id 5 is answered
                            // a in repeat 0, absent in repeat 1 and answered c in repeat 2. At
                            // repeatId 2, Values is [a], which is padded to [a, no-change] and
                            // then becomes [a, no-change, c].
                            while (existingVariableEntry.Values.Count < repeatId)
                            {
                                existingVariableEntry.Values.Add(Resources.Strings.UI_VARIABLE_NO_CHANGE);
                            }
                            existingVariableEntry.Values.AddRange(value.Values);
                            // A text type is replaced by a later repeat's type, so for example a
                            // text answer that later holds a PNG data URI becomes signature.
                            if (existingVariableEntry.Type == "text")
                            {
                                existingVariableEntry.Type = value.Type;
                            }
                        }
                        else
                        {
                            var noChangeString = Resources.Strings.UI_VARIABLE_NO_CHANGE;
                            var originalValues = value.Values;
                            // An answer first seen in a later repeat gets repeatId no-change
                            // strings in front so its values still line up by index; first seen at
                            // repeatId 3 gives three no-change strings, then its value.
                            value.Values = Enumerable.Repeat(noChangeString, repeatId).ToList();
                            value.Values.AddRange(originalValues);
                            variableEntryList.Add(value);
                        }
                    }
                }

                ++repeatId;
            }

            // Answers missing from the trailing repeats are not padded, so Values can be shorter
            // than the number of repeats.
            return variableEntryList;
        }

        private bool IsSignaturePrefix(string val)
        {
            var signaturePrefix = "data:image/png;base64";
            // Detects a PNG data URI, which marks a text answer as a signature; null gives false.
            return val != null && val.StartsWith(signaturePrefix);
        }

        /// <summary>
        /// Any failure, such as a null or non-value token, a null value or non-numeric text, yields
        /// 0 instead of throwing.
        /// </summary>
        private int GetInt(JToken value)
        {
            try
            {
                return int.Parse(((JValue)value).Value.ToString());
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Same fallback as GetInt: any failure to read the token as a value yields an empty
        /// string, which never matches checked or unchecked.
        /// </summary>
        private string GetString(JToken value)
        {
            try
            {
                return ((JValue)value).Value.ToString();
            }
            catch (Exception)
            {
                return "";
            }
        }

        private JToken GetLastToken(JToken token)
        {
            JToken t = token;
            //due to array format of checkbox responses, we need to grab only the last element of the array
            if(token is JArray)
            {
                // Last is null for an empty array, and GetString then returns an empty string.
                t = ((JArray)token).Last;
            }
            return t;
        }

        private void TraverseObject(string key, JObject value, string name, List<VariableEntry> variableEntries)
        {
            //Get type from response
            var typeObject = value.GetValue("@type") as JValue;
            if (typeObject == null) return;
            var type = (string)typeObject.Value;
            // Path example: prefix empty and key Q1 give Q1; prefix G/Sub and key Q1 give
            // G/Sub/Q1.
            if (name.Length == 0)
            {
                name = key;
            }
            else
            {
                name = name + "/" + key;
            }

            var textValue = value.GetValue("#text") as JValue;
            string text = textValue == null ? "" : textValue.Value.ToString();
            var idValue = value.GetValue("@a_id") as JValue;
            // A missing @a_id gives Id 0; a non-numeric one throws, because this parse has no
            // try/catch as GetInt has.
            int answerId = idValue == null ? 0 : int.Parse(idValue.Value.ToString());
            if (type == "text" || type == "integer" || type == "float" || type == "currency" || type == "boolean" || type == "datetime")
            {
                var entry = new VariableEntry() { Id = answerId };
                // Signature detection applies only to text answers; datetime is renamed DateTime
                // and every other scalar keeps its server type.
                if (type == "text" && textValue != null && IsSignaturePrefix(text))
                {
                    entry.Type = "signature";
                }
                else if (type == "datetime")
                {
                    entry.Type = "DateTime";
                }
                else
                {
                    entry.Type = type;
                }
                entry.Name = name;
                entry.Values = new List<string>();
                // Exactly one value is stored, empty when #text is absent, so TraverseArray can
                // line values up by repeat.
                if (textValue != null)
                {
                    entry.Values.Add(text);
                }
                else
                {
                    entry.Values.Add("");
                }
                variableEntries.Add(entry);
            }
            else if (type == "file")
            {
                var entry = new VariableEntry() { Id = answerId, Type = "File", Name = name, Values = new List<string>() };
                var attachmentList = new List<AttachmentEntry>();
                // Each non-scalar child holds attachments, either as an array of objects or as one
                // object; each one yields an id from @attachment_id (0 when missing or
                // unparseable) and a name from #text.
                foreach (var property in value.Properties().Where(property => !(property.Value is JValue))) //attachment_id
                {
                    if (property.Value is JArray)
                    {
                        IEnumerable<JObject> subvalues = ((JArray)property.Value).OfType<JObject>();
                        foreach (var subvalue in subvalues)
                        {
                            int attachmentId = GetInt(subvalue["@attachment_id"] as JValue);
                            var attachmentName = ((JValue)subvalue["#text"]).Value.ToString();
                            attachmentList.Add(new AttachmentEntry() { Id = attachmentId, Name = attachmentName });
                        }
                    }
                    else if (property.Value is JObject)
                    {
                        int attachmentId = GetInt(property.Value["@attachment_id"] as JValue);
                        var attachmentName = ((JValue)property.Value["#text"]).Value.ToString();
                        attachmentList.Add(new AttachmentEntry() { Id = attachmentId, Name = attachmentName });
                    }
                }

                // All attachments go into one JSON-serialized value, which is [] when there are
                // none.
                entry.Values.Add(Newtonsoft.Json.JsonConvert.SerializeObject(attachmentList));
                variableEntries.Add(entry);
            }
            else if (type == "list")
            {
                var entry = new VariableEntry() { Id = answerId, Name = name, Values = new List<string>() };
                // A list with no #text but with an _other child is read as a checkbox group whose
                // options are the child properties; otherwise it is a single-choice list stored
                // like a scalar.
                if (textValue == null && value["_other"] != null)
                {
                    entry.Type = "Checkbox";
                    var optionValues = new CheckboxValue()
                    {
                        Checked = new List<string>(),
                        Unchecked = new List<string>()
                    };
                    // Each property's last value decides: checked adds the name to Checked,
                    // unchecked adds it to Unchecked, and anything else (such as @type, @a_id or
                    // _other_data) is ignored.
                    foreach(var property in value.Properties())
                    {
                        //handle "other" differently as it has a linked _other_data property
                        if(property.Name == "_other")
                        {
                            if (GetString(GetLastToken(property.Value)) == "checked")
                            {
                                // Other is set only when _other is checked; it starts empty and
                                // gets the last _other_data value appended when that property
                                // exists.
                                optionValues.Other = "";
                                if(value["_other_data"] != null)
                                {
                                    optionValues.Other += GetString(GetLastToken(value["_other_data"]));
                                }
                            }
                        }
                        else
                        {
                            if (GetString(GetLastToken(property.Value)) == "checked")
                            {
                                optionValues.Checked.Add(property.Name);
                            }
                            else if (GetString(GetLastToken(property.Value)) == "unchecked")
                            {
                                optionValues.Unchecked.Add(property.Name);
                            }
                        }
                    }
                    // The whole checkbox state is stored as one JSON value.
                    entry.Values.Add(Newtonsoft.Json.JsonConvert.SerializeObject(optionValues));
                }
                else
                {
                    entry.Type = type;
                    if (textValue != null)
                    {
                        entry.Values.Add(text);
                    }
                    else
                    {
                        entry.Values.Add("");
                    }
                }
                variableEntries.Add(entry);
            }
            else
            {
                // Unknown types are containers: only object children are visited, under this
                // node's path, and scalar children are dropped.
                foreach (var property in value.Properties().Where(property => property.Value is JObject))
                {
                    TraverseObject(property.Name, property.Value as JObject, name, variableEntries);
                }
            }
        }
    }
}
