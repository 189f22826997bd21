namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    /// <summary>
    /// A page tile of a document, keyed like every stored entity by Id.
    /// </summary>
    public interface ITileEntity : IEntity
    {
    }
}
