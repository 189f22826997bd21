/*
 * Represents a search on one template, made of field criteria, and turns it into a flat attribute
 * dictionary and back. GetAttributes writes TemplateID and then each field's FieldSearchAttribute
 * keys under a prefix of "f{field id}.". SetAttributesAsync groups those prefixed keys by field id
 * and loads the template through ITemplateManager. It fetches dynamic value lists for the
 * template's fields, then builds a fresh FieldSearchEntry for every field and hands each one its
 * own key group.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using Obnevio.Mobile.Core.Network.Metadata;
using MvvmCross;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Search
{
	public class TemplateSearchAttribute : SearchAttribute
	{
		public override SearchType Type
		{
			get { return SearchType.Template; }
		}

		public Template Template { get; set; }

		public IEnumerable<FieldSearchEntry> FieldSearchEntries { get; set; }

		public override Dictionary<string, string> GetAttributes()
		{
			Dictionary<string, string> attributes = base.GetAttributes();

			// A missing template is written as TemplateID "0", which SetAttributesAsync treats as
			// no template.
			attributes["TemplateID"] = (Template == null ? 0 : Template.ID).ToString();
			
			if (FieldSearchEntries != null)
			{
				foreach (FieldSearchEntry entry in FieldSearchEntries)
				{
					FieldSearchAttribute fieldSearchAttribute = new FieldSearchAttribute();
					fieldSearchAttribute.FieldSearchEntry = entry;
					foreach (KeyValuePair<string, string> pair in fieldSearchAttribute.GetAttributes())
					{
						// Field 12's Comparison key becomes "f12.Comparison". Dictionary.Add
						// throws if a key is already present.
						attributes.Add(string.Format("f{0}.{1}", entry.Field.ID, pair.Key), pair.Value);
					}
				}
			}

			return attributes;
		}
		
		/// <summary>
		/// Asks the form-logic service for value lists with no entry and no field changes, and
		/// shows no alert. Lists are kept only for ids the template actually contains. A null or
		/// empty template, or a SendAsync result of true, returns an empty dictionary.
		/// </summary>
		private async Task<Dictionary<int, List<string>>> LoadDynamicFieldsAsync(Template template)
		{
			var dynamicLists = new Dictionary<int, List<string>>();

			if (template == null || template.Count == 0)
				return dynamicLists;

			GetFormLogicValuesWS wsObj = new GetFormLogicValuesWS
			{
				RequestData = new GetFormLogicValuesRequest
				{
					entryId = 0,
					templateId = template.ID,
					fieldChanges = new List<GetFormLogicValuesRequest.FieldChange>()
				},
				ShouldShowAlert = false
			};

			if (await wsObj.SendAsync() == false)
			{
				foreach (KeyValuePair<int, List<string>> pair in wsObj.ResponseData)
				{
					if (template.GetField(pair.Key) != null)
						dynamicLists.Add(pair.Key, pair.Value);
				}
			}

			return dynamicLists;
		}

		public async override Task SetAttributesAsync(Dictionary<string, string> attributes)
		{
			if (attributes.ContainsKey("TemplateID"))
			{
				int templateId = 0;
				if (int.TryParse(attributes["TemplateID"], out templateId) && templateId > 0)
				{
					var fieldDefinitions = new Dictionary<string, Dictionary<string, string>>();
					foreach (KeyValuePair<string, string> pair in attributes)
                    {
                        string key = pair.Key;

                        // "f12.Comparison" splits into field id "12" and attribute "Comparison".
                        // Keys that start with "f" but have no period after the first character
                        // are skipped.
                        if (key.StartsWith("f"))
                        {
                            int periodLocation = key.IndexOf('.');

                            if (periodLocation > 0)
                            {
                                string fieldId = key.Substring(1, periodLocation - 1);
                                string attribute = key.Substring(periodLocation + 1);

                                if (!fieldDefinitions.ContainsKey(fieldId))
                                    fieldDefinitions.Add(fieldId, new Dictionary<string, string>());

                                fieldDefinitions[fieldId].Add(attribute, pair.Value);
                            }
                        }
					}

					// The template is reloaded and replaces Template before any entries are built.
					Template = await Mvx.IoCProvider.Resolve<ITemplateManager>().GetTemplate(templateId).UpdateAsync();

					var dynamicLists = await LoadDynamicFieldsAsync(Template);

					// When the template has no fields, FieldSearchEntries is left as it was.
					if (Template.Count == 0)
						return;

					var entriesList = new List<FieldSearchEntry>();
					foreach (FieldSearchEntry entry in Template.Select(f => new FieldSearchEntry(f, templateId)))
					{
						// A dynamic list is attached only when it is non-empty. Otherwise the
						// entry keeps whatever list its constructor gave it.
						if (dynamicLists.ContainsKey(entry.Field.ID) && dynamicLists[entry.Field.ID] != null && dynamicLists[entry.Field.ID].Count > 0)
							entry.DynamicFieldList = dynamicLists[entry.Field.ID];

						// Fields with no saved keys keep the defaults from the FieldSearchEntry
						// constructor. Every template field gets an entry, whether or not it had
						// saved criteria.
						if (fieldDefinitions.ContainsKey(entry.Field.ID.ToString()))
							await new FieldSearchAttribute
							{
                                FieldSearchEntry = entry
							}.SetAttributesAsync(fieldDefinitions[entry.Field.ID.ToString()]);

						entriesList.Add(entry);
					}

					FieldSearchEntries = new List<FieldSearchEntry>(entriesList);
				}
			}
		}
	}
}
