/*
 * Represents a template that is itself its list of fields, together with its name, colour, read
 * permission, rules, required field IDs and field groups. Update and UpdateAsync fetch the
 * template's definition from the server by ID, copy it in, and rebuild the field list from the
 * field manager. They report completion only after the manager has fetched definitions for those
 * field IDs. ParseFieldList also rebuilds the groups from each parsed item's group ID. When no
 * explicit colour is set, the colour falls back to a palette slot chosen from the ID. Managers are
 * resolved from the MvvmCross container at call time.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Metadata;
using static Obnevio.Mobile.Core.Network.Metadata.GetEntryMetadataResponse;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Metadata
{
    public class Template : FieldList
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public int Color { get; set; }

        public bool CanReadTemplate { get; set; }

        public Dictionary<int, List<int>> Rules { get; set; }

        /// <summary>
        /// HasError and Error are set only by Update's callback. UpdateAsync leaves them unchanged.
        /// </summary>
        public bool HasError { get; private set; }

        public Error Error { get; private set; }

        /// <summary>
        /// The list is cleared and refilled in place, so references held elsewhere stay current.
        /// </summary>
        public List<int> FieldIDsRequiredForThisTemplate { get; set; } = new List<int>();

        /// <summary>
        /// Maps group ID to its group entry. Update adds or overwrites entries without removing
        /// any, while ParseFieldList rebuilds the map from scratch.
        /// </summary>
        public Dictionary<int, TemplateGroupEntry> Groups = new Dictionary<int, TemplateGroupEntry>();

        public int GetGroupIdForField(int fieldId)
        {
            // Returns the first group that lists the field, or 0 when no group does. Parsed group
            // IDs are always above 0.
            TemplateGroupEntry groupForField = Groups.Values.FirstOrDefault(g => g.FieldIds.Contains(fieldId));
            return groupForField != null ? groupForField.GroupId : 0;

        }

        public int TemplateColor
        {
            get
            {
                // A Color of 0 means no explicit colour, so the palette fallback is used.
                if (this.Color != 0)
                {
                    return this.Color;
                }
                // ID minus one picks a ColorMap slot, wrapping by the map size. For example, with
                // 10 entries, IDs 1 and 11 both use slot 0.
                int templateColorIndex = Entry.ColorMap[(this.ID - 1).PositiveMod(Entry.ColorMap.Count)];
                return Mvx.IoCProvider.Resolve<ITemplateManager>().GetColorFromIndex(templateColorIndex);
            }
        }

        public int TemplateColorIndex
        {
            get
            {
                int templateColorIndex;
                if (this.Color != 0)
                {
                    // An explicit colour is converted back to a palette index by the template
                    // manager.
                    templateColorIndex = Mvx.IoCProvider.Resolve<ITemplateManager>().GetIndexFromColor(this.Color);
                }
                else
                {
                    templateColorIndex = Entry.ColorMap[(this.ID - 1).PositiveMod(Entry.ColorMap.Count)];
                }
                return templateColorIndex;
            }
        }

        public void Update(Action<Template> doneAction)
        {
            GetTemplateDefinitionsWS wsObj = new GetTemplateDefinitionsWS
            {
                RequestData = new GetTemplateDefinitionsRequest
                {
                    templateIDs = new List<int> { ID }
                },
                ShouldShowAlert = false
            };

            wsObj.AddResponseCallback(delegate (IWebService<List<GetTemplateDefinitionsResponseItem>> response)
            {
                this.HasError = response.HasError;
                this.Error = response.Error;

                // The response is used only if it holds exactly one item whose ID equals this
                // template's ID.
                if (!response.HasError && response.ResponseData.Count == 1 && response.ResponseData[0].ID == ID)
                {
                    var data = response.ResponseData[0];
                    Name = data.Name;
                    Color = data.Color ?? 0;
                    CanReadTemplate = data.CanReadTemplate;
                    Rules = data.Rules;
                    FieldIDsRequiredForThisTemplate.Clear();
                    if (data.FieldIDsRequiredForThisTemplate != null)
                    {
                        FieldIDsRequiredForThisTemplate.AddRange(data.FieldIDsRequiredForThisTemplate);
                    }

                    if (data.Groups != null)
                    {
                        foreach (var g in data.Groups)
                        {
                            // A group sent again replaces the stored one. Groups not in the
                            // response remain.
                            Groups[g.GroupId] = g;
                        }
                    }

                    // The field list is rebuilt from the returned IDs, and IDs of 0 or below are
                    // skipped.
                    this.Clear();
                    foreach (var id in data.FieldIDs)
                    {
                        if (id > 0)
                        {
                            this.Add(Mvx.IoCProvider.Resolve<IFieldManager>().GetFieldInfo(id));
                        }
                    }

                    // doneAction runs only once the field manager's callback fires, so callers see
                    // fully loaded field definitions.
                    Mvx.IoCProvider.Resolve<IFieldManager>().GetFieldDefinitions(data.FieldIDs, () =>
                    {
                        if (doneAction != null)
                        {
                            doneAction.Invoke(this);
                        }
                    }, false, null);
                }
                else
                {
                    // When there is no error but the response does not match, doneAction is never
                    // invoked.
                    if (response.HasError)
                    {
                        if (doneAction != null)
                        {
                            doneAction.Invoke(this);
                        }
                    }
                }
            });

            wsObj.Send();
        }

        /// <summary>
        /// Returns this template once it is updated and its field definitions are loaded. It
        /// returns null on a failed send or a mismatched response.
        /// </summary>
        public async Task<Template> UpdateAsync()
        {
            GetTemplateDefinitionsWS wsObj = new GetTemplateDefinitionsWS
            {
                RequestData = new GetTemplateDefinitionsRequest
                {
                    templateIDs = new List<int> { ID }
                },
                ShouldShowAlert = false
            };

            var error = await wsObj.SendAsync();
            if (!error && wsObj.ResponseData.Count == 1 && wsObj.ResponseData[0].ID == ID)
            {
                var data = wsObj.ResponseData[0];
                Name = data.Name;
                Color = data.Color ?? 0;
                CanReadTemplate = data.CanReadTemplate;
                Rules = data.Rules;
                FieldIDsRequiredForThisTemplate.Clear();
                if (data.FieldIDsRequiredForThisTemplate != null)
                {
                    FieldIDsRequiredForThisTemplate.AddRange(data.FieldIDsRequiredForThisTemplate);
                }

                if (data.Groups != null)
                {
                    foreach (var g in data.Groups)
                    {
                        Groups[g.GroupId] = g;
                    }
                }

                this.Clear();
                foreach (var id in data.FieldIDs)
                {
                    if (id > 0)
                    {
                        this.Add(Mvx.IoCProvider.Resolve<IFieldManager>().GetFieldInfo(id));
                    }
                }

                // The task completes only when the field manager invokes the callback, so this
                // await waits for that callback.
                var taskSource = new TaskCompletionSource<bool>();
                Mvx.IoCProvider.Resolve<IFieldManager>().GetFieldDefinitions(data.FieldIDs, () =>
                {
                    taskSource.SetResult(true);
                }, false, null);

                await taskSource.Task;
                return this;
            }

            return null;
        }

        public override void ParseFieldList(List<EntryFieldData.FieldDataItem> list)
        {
            // The base call clears and refills the fields and runs the field manager merge before
            // the groups are rebuilt.
            base.ParseFieldList(list);

            // Groups are cleared even when the list is null.
            Groups.Clear();
            if (list == null)
            {
                return;
            }

            foreach (var field in list)
            {
                // A group ID of 0 or below marks an ungrouped field. For example, items (field 5,
                // group 2), (field 7, group 2) and (field 9, group 0) produce Groups {2: [5, 7]}.
                if (field.GroupId > 0)
                {
                    if (!Groups.ContainsKey(field.GroupId))
                    {
                        Groups.Add(field.GroupId, new TemplateGroupEntry
                        {
                            GroupId = field.GroupId,
                            FieldIds = new List<int>()
                        });
                    }
                    Groups[field.GroupId].FieldIds.Add(field.FieldID);
                }
            }
        }
    }
}
