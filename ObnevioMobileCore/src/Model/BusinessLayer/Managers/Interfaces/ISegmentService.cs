namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces
{
    /// <summary>
    /// Contract for the analytics identifiers that come from the access key.
    /// </summary>
    public interface ISegmentService
    {
        /// <summary>
        /// Gets and sets access key
        ///     In case of first login, we pass empty accesskey which doesn't capture repositoryId, groupId and userId, so we manually update the info with this method
        /// </summary>
        string AccessKey { get; set; }

        /// <summary>
        /// Gets form id
        /// </summary>
        string FormId { get; }

        /// <summary>
        /// Gets Group id
        /// </summary>
        string GroupId { get; }

        /// <summary>
        /// Gets repository id
        /// </summary>
        string RepositoryId { get; }

        /// <summary>
        /// Gets userID
        /// </summary>
        string UserId { get; }

        /// <summary>
        ///  In case of first login, we pass empty accesskey which doesn't capture repositoryId, groupId and userId, so we manually update the info with this method
        /// </summary>
        void UpdateIds();
    }
}
