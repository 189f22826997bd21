using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces
{
    /// <summary>
    /// Contract for creating NewBriefCase objects. Only the overload that takes a folder id is
    /// described as more than test support.
    /// </summary>
    public interface INewBriefCaseManager
    {
        /// <summary>
        /// Deprecated, used for existing Metadata tests
        /// </summary>
        /// <returns>A NewBriefcase instance</returns>
        NewBriefCase CreateBriefCase();

        /// <summary>
        /// Create a new brief case
        /// </summary>
        /// <param name="folderId">folder id where brief case should be created</param>
        /// <param name="name">name of brief case</param>
        /// <param name="isOfflineFile">If brief case is created in offline file</param>
        /// <param name="edoc">If brief case should directly downloads edoc or image to cache</param>
        /// <returns></returns>
        NewBriefCase CreateBriefCase(int folderId, string name, bool isOfflineFile = false, bool edoc = false);

        /// <summary>
        /// Deprecated, used for existing test
        /// </summary>
        /// <param name="name">name of briefcase</param>
        /// <returns></returns>
        NewBriefCase CreateBriefCase(string name);
    }
}
