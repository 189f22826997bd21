namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    /// <summary>
    /// A page thumbnail of a document, keyed like every stored entity by Id.
    /// </summary>
    public interface IThumbnailEntity : IEntity
    {
    }
}
