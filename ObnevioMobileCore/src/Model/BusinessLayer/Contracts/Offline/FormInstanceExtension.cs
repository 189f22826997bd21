/*
 * Turns a form instance's offline status into the localized label the UI shows. The one extension
 * method switches on the status and returns a resource string, so labels follow the current UI
 * language.
 */
using Obnevio.Mobile.Core.Resources; 

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline
{
    public static class FormInstanceExtension
    {
        public static string ToFriendlyString(this FormInstanceEntity.Status status)
        {
            switch (status)
            {
                case FormInstanceEntity.Status.ReadyToSubmit:
                    return Strings.UI_READY_TO_SUBMIT;
                case FormInstanceEntity.Status.Draft:
                    return Strings.UI_OFFLINE_DRAFTS;
                case FormInstanceEntity.Status.Uploading:
                    return Strings.UI_UPLOADING;
                case FormInstanceEntity.Status.Error:
                    return Strings.UI_ERROR;
                // Any status not handled above, including an integer cast to the enum with no
                // named member, gives an empty label rather than throwing.
                default:
                    return "";
            }
        }
    }
}
