using System.Collections.ObjectModel;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Upload
{
    /// <summary>
    /// Something signatures are placed on: a page image of a new document or an electronic
    /// document.
    /// </summary>
    public interface ISignatureContainer
    {
        ObservableCollection<Signature> Signatures { get; }
    }
}
