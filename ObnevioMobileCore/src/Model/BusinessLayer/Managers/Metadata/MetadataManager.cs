/*
 * Holds a shared metadata cache and a table of link definitions keyed by ID. GetAllLinkDefinitions
 * empties the table, marks the download as running and sends a request. The callback fills the
 * table, clears the flag and raises LinkTypesDownloadComplete.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Metadata;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Metadata
{
    public class MetadataManager : IMetadataManager
    {
        #region Private Members

        /// <summary>
        /// Exposed as it is through MetadataCache; this class itself never reads from it or adds to
        /// it.
        /// </summary>
        private readonly ConcurrentDictionary<int, Model.BusinessLayer.Metadata.Metadata> _metadataCache = new ConcurrentDictionary<int, Model.BusinessLayer.Metadata.Metadata>();
        /// <summary>
        /// Created once, when the class is first used.
        /// </summary>
        private static readonly MetadataManager _instance = new MetadataManager();
        private Dictionary<int, LinkDefinition> _linkTypes = new Dictionary<int, LinkDefinition>();

        #endregion Private Members

        #region Public Properties

        public static MetadataManager Instance => _instance;

        public ConcurrentDictionary<int, Model.BusinessLayer.Metadata.Metadata> MetadataCache => _metadataCache;

        public Dictionary<int,LinkDefinition> LinkTypes
        {
            get { return _linkTypes; }
            // The setter replaces the whole table; the response callback locks and fills whichever
            // dictionary is current when it runs.
            set { _linkTypes = value; }
        }

        
        public bool LinkTypesDownloadProgress { get; set; }

        #endregion Public Properties

        public void GetAllLinkDefinitions(bool shouldShowError = false)
        {
            // Entries are removed before the request is sent, so LinkTypes stays empty until a
            // successful response arrives.
            LinkTypes.Clear();
            LinkTypesDownloadProgress = true;
            var request = new GetAllLinkDefinitionsWS { ShouldShowAlert = shouldShowError };
            request.AddResponseCallback(GetAllLinkDefinitionsResponseReceived);
            request.Send();
        }



        private void GetAllLinkDefinitionsResponseReceived(IWebService<GetAllLinkDefinitionsResponseItem[]> response)
        {
            if (!response.HasError)
            {
                lock (LinkTypes)
                {
                    foreach (var linkInfo in response.ResponseData)
                    {
                        // An ID that is already present is overwritten, for
                        // example when the response repeats one.
                        LinkTypes[linkInfo.id] = new LinkDefinition
                        {
                            description = linkInfo.description,
                            sourceName = linkInfo.sourceName,
                            targetName = linkInfo.targetName,
                            id = linkInfo.id
                        };
                    }
                }
            }
            // Runs on error too, so the flag is reset and listeners are notified in both cases.
            LinkTypesDownloadProgress = false;
            OnLinkDefinitionsDownloadComplete();
        }

        public event EventHandler LinkTypesDownloadComplete;
        protected virtual void OnLinkDefinitionsDownloadComplete()
        {
            LinkTypesDownloadComplete?.Invoke(this, EventArgs.Empty);
        }
    }
}
