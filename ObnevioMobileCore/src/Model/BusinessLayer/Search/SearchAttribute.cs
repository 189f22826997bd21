/*
 * Models search criteria as attribute objects that turn into key-value pairs and XML. Subclasses
 * supply Type, GetAttributes and SetAttributesAsync, and the base class derives Id and ToXml from
 * them. CreateSearchAttributeObjectAsync maps an id string to the matching subclass and then fills
 * it from a dictionary. For field ids, it takes the field type from the field manager or from a
 * digit in the id. The basic and within-folder attributes encode their options as "1"/"0" flags
 * and as indexed Items_n keys, which SetAttributesAsync reads back.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using Obnevio.Mobile.Core.Util;
using MvvmCross;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Search
{
    public static class SearchAttributeExtension
    {
        /// <summary>
        /// Gives the id string used in attribute XML and matched by the factory: WithinFolder maps
        /// to "SearchFolder", and every other value maps to its enum name.
        /// </summary>
        public static string ToSearchAttributeIdString(this SearchType type)
        {
            switch (type)
            {
                case SearchType.WithinFolder:
                    return "SearchFolder";
                default:
                    return type.ToString();
            }
        }
    }

    /// <summary>
    /// Generic search atttribute
    /// </summary>
    /// <remarks>
    /// Subclass needs to overide Type property, GetAttributes and SetAttributes to customize
    /// </remarks>
    public class SearchAttribute
    {
        /// <summary>
        /// The base type reports Custom. The factory returns a bare SearchAttribute for
        /// unrecognised ids, and such an attribute writes no child elements.
        /// </summary>
        public virtual SearchType Type { get { return SearchType.Custom; } }

        /// <summary>
        /// Serializes the search options to a list of key-value pairs.
        /// </summary>
        /// <returns>List of key-value pairs.</returns>
        public virtual Dictionary<string, string> GetAttributes()
        {
            // A new dictionary is returned on each call, so subclasses add their keys straight to
            // the result of base.GetAttributes().
            return new Dictionary<string, string>();
        }

        /// <summary>
        /// Deserializes the attributes parameter to fill in search options.
        /// </summary>
        /// <param name="attributes"></param>
        public virtual async Task SetAttributesAsync(Dictionary<string, string> attributes)
        {
            // Does nothing for the base type and completes at once.
            await Task.FromResult<object>(null);
        }

        /// <summary>
        /// Gets the search attribute Id.
        /// </summary>
        public virtual string Id
        {
            get
            {
                // Id is derived from Type, so a subclass only needs to override Type to get its
                // id.
                return Type.ToSearchAttributeIdString();
            }
        }

        /// <summary>
        /// Converts this object to XML.
        /// </summary>
        /// <returns>The XML for this search attribute.</returns>
        public string ToXml()
        {
            // Only Id and the values pass through EscapeXml. Keys become element names unchanged,
            // so every key a subclass returns has to be a valid XML name.
            var xml = "<Attribute ID=\"" + Id.EscapeXml() + "\">";
            foreach (var attribute in GetAttributes())
            {
                // Each pair becomes one child element, for example <SearchText>1</SearchText>,
                // inside the single Attribute element.
                xml += "<" + attribute.Key + ">" + attribute.Value.EscapeXml() + "</" + attribute.Key + ">";
            }
            xml += "</Attribute>";
            return xml;
        }

        /// <summary>
        /// Use this method to create a concrete search attribute object.
        /// </summary>
        /// <param name="id">Id of the search attribute.</param>
        /// <param name="attributes">Extra data for attribute.</param>
        /// <returns>A concrete search attribute object</returns>
        public static async Task<SearchAttribute> CreateSearchAttributeObjectAsync(string id, Dictionary<string, string> attributes)
        {
            // If no branch below matches, the result stays this generic attribute.
            var attribute = new SearchAttribute();
            if (id == SearchType.Basic.ToSearchAttributeIdString())
            {
                attribute = new BasicSearchAttribute();
            }
            else if (id == SearchType.WithinFolder.ToSearchAttributeIdString())
            {
                attribute = new WithinFolderSearchAttribute();
            }
            else if (id.StartsWith("f"))
            {
                // if it is a field
                // The second character is the type. 1 - string, 2 - list, 3 - number
                var type = int.Parse(id[1].ToString());
                // The type digit is at index 1 and the field name starts at index 3, so the
                // character at index 2 is skipped. An id shorter than three characters, or with a
                // non-digit second character, throws here or on the parse just above.
                var fieldName = id.Substring(3);
                var fieldManager = Mvx.IoCProvider.Resolve<IFieldManager>();
                // An unknown field name falls back to an empty FieldInfo.
                var defaultFieldInfo = fieldManager.GetFieldInfo(fieldName) ?? new FieldInfo();

                // The digit from the id is used only when the field manager's type is unknown, so
                // a type the field manager knows always wins.
                if (defaultFieldInfo.Type == FieldType.FIELD_TYPE_UNKNOWN)
                {
                    // Digits 1 to 9 map to string, list, number, date, datetime, time, blob, long
                    // and short in that order. Any other digit leaves the type unknown.
                    switch (type)
                    {
                        case 1:
                            defaultFieldInfo.Type = FieldType.FIELD_TYPE_STRING;
                            break;
                        case 2:
                            defaultFieldInfo.Type = FieldType.FIELD_TYPE_LIST;
                            break;
                        case 3:
                            defaultFieldInfo.Type = FieldType.FIELD_TYPE_NUMBER;
                            break;
                        case 4:
                            defaultFieldInfo.Type = FieldType.FIELD_TYPE_DATE;
                            break;
                        case 5:
                            defaultFieldInfo.Type = FieldType.FIELD_TYPE_DATETIME;
                            break;
                        case 6:
                            defaultFieldInfo.Type = FieldType.FIELD_TYPE_TIME;
                            break;
                        case 7:
                            defaultFieldInfo.Type = FieldType.FIELD_TYPE_BLOB;
                            break;
                        case 8:
                            defaultFieldInfo.Type = FieldType.FIELD_TYPE_LONG;
                            break;
                        case 9: // 9 - Short
                            defaultFieldInfo.Type = FieldType.FIELD_TYPE_SHORT;
                            break;
                        default:
                            break;
                    }
                }

                attribute = new FieldSearchAttribute
                {
                    FieldSearchEntry = new FieldSearchEntry(defaultFieldInfo, 0)
                };
            }
            else if (id == SearchType.Template.ToSearchAttributeIdString())
            {
                attribute = new TemplateSearchAttribute();
            }
            else if (id == SearchType.GeoLocation.ToSearchAttributeIdString())
            {
                attribute = new GeoLocationSearchAttribute();
            }

            // The basic and within-folder attributes look keys up in this dictionary, so it must
            // be non-null for them.
            await attribute.SetAttributesAsync(attributes);
            return attribute;
        }
    }

    public class BasicSearchAttribute : SearchAttribute
    {
        public override SearchType Type { get { return SearchType.Basic; } }

        public string BasicString { get; set; }
        public bool SearchText { get; set; }
        public bool SearchNames { get; set; }
        public bool SearchFields { get; set; }
        public bool SearchAnnotations { get; set; }

        public override Dictionary<string, string> GetAttributes()
        {
            var attributes = base.GetAttributes();
            // BasicString is always written, even when null. Each flag is written as "1" only when
            // true, so a false flag is left out rather than written as "0".
            attributes["BasicString"] = BasicString;
            if (SearchText)
            {
                attributes["SearchText"] = "1";
            }
            if (SearchNames)
            {
                attributes["SearchNames"] = "1";
            }
            if (SearchFields)
            {
                attributes["SearchFields"] = "1";
            }
            if (SearchAnnotations)
            {
                attributes["SearchAnnotations"] = "1";
            }
            return attributes;
        }

        public override async Task SetAttributesAsync(Dictionary<string, string> attributes)
        {
            // Parsing runs on a thread-pool task. A missing BasicString key keeps the current
            // value. Each flag becomes true only for an exact "1", so a missing key or any other
            // value resets it to false.
            await Task.Run(() =>
            {
                if (attributes.ContainsKey("BasicString"))
                {
                    BasicString = attributes["BasicString"];
                }
                SearchText = attributes.ContainsKey("SearchText") && attributes["SearchText"] == "1";
                SearchNames = attributes.ContainsKey("SearchNames") && attributes["SearchNames"] == "1";
                SearchFields = attributes.ContainsKey("SearchFields") && attributes["SearchFields"] == "1";
                SearchAnnotations = attributes.ContainsKey("SearchAnnotations") && attributes["SearchAnnotations"] == "1";
            });
        }
    }

    public class WithinFolderSearchAttribute : SearchAttribute
    {
        public override SearchType Type { get { return SearchType.WithinFolder; } }

        public string Path { get; set; }

        //Item1 - whether it is a folder, Item2 - the id
        public List<System.Tuple<bool, string>> Items { get; set; }
        public bool ExcludeSubfolders { get; set; }

        public override Dictionary<string, string> GetAttributes()
        {
            var attributes = base.GetAttributes();
            // When any items exist, Path is not written. For example, items (true,"12") and
            // (false,"40") give Items_0="1,12" and Items_1="2,40"; "1" marks a folder and "2"
            // anything else.
            if (Items != null && Items.Count > 0)
            {
                for (var i = 0; i < Items.Count; i++)
                {
                    attributes[$"Items_{i}"] = (Items[i].Item1 ? "1" : "2") + "," + Items[i].Item2;
                }
            }
            else
            {
                attributes["Path"] = Path;
            }
            if (ExcludeSubfolders)
            {
                // Only exclusion is written, as Subfolders="0"; including subfolders leaves the
                // key out.
                attributes["Subfolders"] = "0";
            }
            return attributes;
        }

        public override async Task SetAttributesAsync(Dictionary<string, string> attributes)
        {
            await Task.Run(() =>
            {
                // Reading prefers Path over items. When neither key is present, Path and Items
                // keep their current values.
                if (attributes.ContainsKey("Path"))
                {
                    Path = attributes["Path"];
                }
                else if (attributes.ContainsKey("Items_0"))
                {
                    Items = new List<System.Tuple<bool, string>>();
                    var i = 0;
                    // Reads indexes upward from Items_0 until the first missing one, so a gap in
                    // the numbering ends the list.
                    do
                    {
                        // An id that contains a comma is cut at the first comma. Entries without a
                        // comma throw on values[1], and prefixes other than "1" or "2" are
                        // skipped.
                        var values = attributes[$"Items_{i}"].Split(',');
                        if (values[0] == "1")
                        {
                            Items.Add(new System.Tuple<bool, string>(true, values[1]));
                        }
                        else if (values[0] == "2")
                        {
                            Items.Add(new System.Tuple<bool, string>(false, values[1]));
                        }
                        i++;
                    } while (attributes.ContainsKey($"Items_{i}"));
                }
                // A missing Subfolders key resets ExcludeSubfolders to false.
                ExcludeSubfolders = attributes.ContainsKey("Subfolders") && attributes["Subfolders"] == "0";
            });
        }
    }
}
