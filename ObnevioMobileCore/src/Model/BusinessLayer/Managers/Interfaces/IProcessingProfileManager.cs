using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces
{
    /// <summary>
    /// Contract for image processing profiles, which are stored by id.
    /// </summary>
    public interface IProcessingProfileManager
    {
        /// <summary>
        /// default profile
        /// </summary>
        ProcessingProfile DefaultProcessingProfile { get; }

        /// <summary>
        /// The last selected profile
        /// </summary>
        ProcessingProfile PreviousProcessingProfile { get; }

        /// <summary>
        /// All the custimizable profiles end user can select
        /// </summary>
        List<ProcessingProfile> SelectableProfiles { get; }

        /// <summary>
        /// remove the processingProfile with the given id
        /// </summary>
        /// <param name="id">id of the profile we want to delete</param>
        void DeleteProfile(int id);

        /// <summary>
        /// clone the passeed in processingProfile an assign new id to it
        /// </summary>
        /// <param name="profile">processingProfile to be cloned</param>
        /// <returns>new prfile with different id</returns>
        ProcessingProfile ForkProfile(ProcessingProfile profile);

        /// <summary>
        /// create the description for the processingProfile with the given id according to what's been omitted
        /// </summary>
        /// <param name="id">id of profile with which we will create a description</param>
        /// <returns>description for the profil</returns>
        string GetProcessingProfileDescription(int id);

        /// <summary>
        /// get profile object with given id
        /// </summary>
        /// <param name="id">id of the profile we are looking for</param>
        /// <returns>ProcessingProfile with the given id</returns>
        ProcessingProfile GetProfile(int id);

        /// <summary>
        /// produce for that doesn't exist yet by appending a number to it
        /// </summary>
        /// <param name="name">profile name to check uniqueness and, if needed, append stuff to it.</param>
        /// <returns>Suggested unique name</returns>
        string GetSuggestedProfileName(string name);

        /// <summary>
        /// determine whether the given profile name is unique for existing profiles.
        /// </summary>
        /// <param name="name">The given profile name</param>
        /// <returns>unique or not</returns>
        bool ProfileNameExists(string name);

        /// <summary>
        /// save profile, overwrite existing one if  with the same id already existed or insert one with a new id
        /// </summary>
        /// <param name="profile">the processingProfile we want to save to db</param>
        /// <param name="isAnonymous">whether the profile being saved is anonymous</param>
        void SaveProfile(ProcessingProfile profile, bool isAnonymous = false);
    }
}
