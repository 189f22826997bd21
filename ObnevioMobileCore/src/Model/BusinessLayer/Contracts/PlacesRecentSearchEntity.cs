/*
 * Stores one recent place search per repository, user and text. The row key is a hash of those
 * three values joined together, so searching the same text again maps to the same row.
 */
using System;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross;
using Obnevio.Mobile.Core.Util;
using SQLite;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    public class PlacesRecentSearchEntity : IEntity
    {
        public PlacesRecentSearchEntity()
        {
        }

        [PrimaryKey]
        public int Id { get; set; }

        public string RepositoryKey { get; set; }

        public string UserKey { get; set; }

        public string Text { get; set; }

        public DateTime LastSearchTime { get; set; }

        /// <summary>
        /// RepositoryKey, UserKey and Text must be set before this call, because the Id is hashed
        /// from them in that order with no separator.
        /// </summary>
        public void UpdateId()
        {
            Id = Mvx.IoCProvider.Resolve<IDeviceUtil>().ProduceHashCode(string.Format("{0}{1}{2}", RepositoryKey, UserKey, Text));
        }

        /// <summary>
        /// Builds the same key as UpdateId, but from the repository and user in the current
        /// settings, so it finds a stored row only while those match the row's keys.
        /// </summary>
        public static int GetCurrentEntityId(string text)
        {
           return Mvx.IoCProvider.Resolve<IDeviceUtil>().ProduceHashCode(string.Format("{0}{1}{2}", Mvx.IoCProvider.Resolve<IUserSettingsManager>().CurRepoId, Mvx.IoCProvider.Resolve<IUserSettingsManager>().CurUserId, text));
        }

    }
}
