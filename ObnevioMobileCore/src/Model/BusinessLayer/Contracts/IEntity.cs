namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    /// <summary>
    /// A row stored in the local database; every entity is keyed by an int Id.
    /// </summary>
    public interface IEntity
    {
        /// <summary>
        /// Key of the row in its table.
        /// </summary>
        int Id { get; set; }
    }
}
