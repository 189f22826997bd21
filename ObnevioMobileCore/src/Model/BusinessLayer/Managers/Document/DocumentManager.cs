/*
 * Holds a shared dictionary of documents keyed by integer id, reached through the static Instance.
 * The class adds no logic of its own, so callers read and fill DocumentCache directly.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Document
{
    public class DocumentManager : IDocumentManager
    {
        private static readonly DocumentManager _instance = new DocumentManager();
        public static DocumentManager Instance { get { return _instance; } }

        public Dictionary<int, BusinessLayer.Document.Document> DocumentCache { get; private set; } = new Dictionary<int, BusinessLayer.Document.Document>();

        public DocumentManager()
        {
        }
    }
}
