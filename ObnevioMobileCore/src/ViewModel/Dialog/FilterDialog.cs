/*
 * Lets the user choose a template id as a filter, where an id of 0 or less means no template.
 * TemplateName resolves the id through ITemplateManager on every read. ChooseTemplateCommand opens
 * a template picker listing a "clear filter" entry with Id 0, followed by the templates. The
 * picker preselects the entry whose name matches the current TemplateName. A non-canceled pick
 * writes the chosen Id back, and OK returns that id.
 */
using System.Collections.Generic;
using MvvmCross;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross.Commands;
using Obnevio.Mobile.Core.Resources;

using System.Linq;
using MvvmCross.Localization;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
	public class FilterDialogResult: BaseDialogResult
	{
		public int TemplateId { get; set; }
	}

	public class FilterDialogViewModel : BaseDialogViewModel<FilterDialogResult>
	{

		private int _templateId;
		public  int TemplateId {
			get { return _templateId;  }
			set {
				_templateId = value;
				RaisePropertyChanged(() => TemplateId);
				// TemplateName is derived from the id, so it is notified with it.
				RaisePropertyChanged(() => TemplateName);
			}
		}

		public string TemplateName
		{
			get
			{
				// Any id of 0 or less, including the clear-filter entry's 0, shows the "no
				// template assigned" text.
				if (TemplateId <= 0)
				{
					return Strings.UI_NO_TEMPLATE_ASSIGNED;
				}
				var templates = Mvx.IoCProvider.Resolve<ITemplateManager>().GetTemplate(TemplateId);
				return templates.Name;

			}
		}

		public string Message => Strings.UI_TEMPLATE;

		protected override void OK()
		{
			Result = new FilterDialogResult
			{
				TemplateId = TemplateId
			};
			base.OK();
		}

		public System.Windows.Input.ICommand ChooseTemplateCommand
		{
			get
			{
				return new MvvmCross.Commands.MvxCommand(() =>
				{

					var picker = new TemplatePickerDialogViewModel();
					// This entry is preselected exactly when TemplateName is the no-template text,
					// that is, when the id is 0 or less.
					var clearFilterEntry = new TemplatePickerDialogEntryViewModel  {
						Name = Strings.UI_CLEAR_FILTER,
						Id = 0,
						ShowColor = false,
						IsSelected = Strings.UI_NO_TEMPLATE_ASSIGNED.Equals(TemplateName)
					};

					picker.Listing = new List<TemplatePickerDialogEntryViewModel>{ clearFilterEntry };
					picker.Title = Strings.UI_CHOOSE_A_TEMPLATE;

					var templates = Mvx.IoCProvider.Resolve<ITemplateManager>().AllTemplates;

					//Remove the first entry which should be ""
					if (templates.Count > 0 && string.IsNullOrEmpty((templates[0]).Name))
					{
						// Drops only the first element. For example, 5 templates with a blank
						// first name leave 4.
						templates = templates.GetRange(1, templates.Count - 1);
					}

					picker.Listing.AddRange(templates.Select(t => new TemplatePickerDialogEntryViewModel
					{
						Name = t.Name,
						Id = t.ID,
						TemplateColor = t.TemplateColor,
						IsSelected = t.Name.Equals(TemplateName)
					}));

					// Matching is by name, so when several entries are selected the first one
					// wins. When none is selected, IndexOf(null) returns -1.
					picker.InitialScrollPosition = picker.Listing.IndexOf(picker.Listing.FirstOrDefault(item => { return item.IsSelected; }));
					if (picker.InitialScrollPosition < 0)
					{
						picker.InitialScrollPosition = 0;
					}
					// The listing always contains the clear-filter entry, so index 0 is valid
					// after clamping.
					picker.SelectedEntry = picker.Listing[picker.InitialScrollPosition];


					Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialog(picker, (TemplatePickerDialogResult result) =>
					{
						if (result.IsCanceled)
						{
							return;
						}
						TemplateId = result.SelectedEntry.Id;

					});
				});
			}
		}
	}
}
