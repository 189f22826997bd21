using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces
{
    /// <summary>
    /// Holds the documents opened in this session, keyed by entry id.
    /// </summary>
    public interface IDocumentManager
    {
        Dictionary<int, BusinessLayer.Document.Document> DocumentCache { get; }
    }
}
