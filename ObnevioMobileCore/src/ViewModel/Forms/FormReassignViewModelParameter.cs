/*
 * Carries the values passed when opening the form reassignment screen: serialized work-resume
 * data, a team-only flag and task views.
 */
using System.Collections.Generic;
using Obnevio.Mobile.Core.Model.BusinessLayer;

namespace Obnevio.Mobile.Core.ViewModel.Forms
{
    public class FormReassignViewModelParameter : ContentViewModelParameter
    {
        public string SerializedWorkResumeDCs { get; set; }

        public bool TeamOnly { get; set; }
        
        public List<TaskView> PATasks { get; set; }
    }
}
