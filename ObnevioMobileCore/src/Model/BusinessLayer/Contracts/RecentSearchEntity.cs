/*
 * Stores one recent search per repository, user and text. The row key is a hash of those three
 * values joined together, so repeating a search updates the same row.
 */
using System;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross;
using Obnevio.Mobile.Core.Util;
using SQLite;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    public class RecentSearchEntity : IEntity
    {

        public RecentSearchEntity()
        {
        }

        [PrimaryKey]
        public int Id { get; set; }

        public string RepositoryKey { get; set; }

        public string UserKey { get; set; }

        public string Text { get; set; }

        public DateTime LastSearchTime { get; set; }

        /// <summary>
        /// RepositoryKey, UserKey and Text must be set before this call; they are concatenated in
        /// that order with no separator and then hashed.
        /// </summary>
        public void UpdateId()
        {
            Id = Mvx.IoCProvider.Resolve<IDeviceUtil>().ProduceHashCode(string.Format("{0}{1}{2}", RepositoryKey, UserKey, Text));
        }

        /// <summary>
        /// Builds the same key from the current settings' repository and user, so it matches a row
        /// only when those equal the row's stored keys.
        /// </summary>
        public static int GetCurrentEntityId(string text)
        {
            return Mvx.IoCProvider.Resolve<IDeviceUtil>().ProduceHashCode(string.Format("{0}{1}{2}", Mvx.IoCProvider.Resolve<IUserSettingsManager>().CurRepoId, Mvx.IoCProvider.Resolve<IUserSettingsManager>().CurUserId, text));
        }

    }
}
