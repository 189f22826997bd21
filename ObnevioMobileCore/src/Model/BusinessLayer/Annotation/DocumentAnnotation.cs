using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Annotation;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Annotation
{
    /// <summary>
    /// The annotations of one version of a document, and whether they are burned onto the page
    /// images. Refreshed is raised with DocumentAnnotationRefreshedEventArgs telling what changed:
    /// the burn-on switch or the list of annotations.
    /// </summary>
    public class DocumentAnnotation : UpdatableObject
    {
        private bool _burnOnAnnotation;
        private GetAllAnnotationsWS _inflightWs;

        public DocumentAnnotation(int documentId, int versionNum)
        {
            DocumentId = documentId;
            VersionNum = versionNum;
        }

        public int DocumentId { get; private set; }

        /// <summary>
        /// Version whose annotations RefreshAllAnnotations loads.
        /// </summary>
        public int VersionNum { get; set; }

        public ObservableCollection<AnnotationInfo> Annotations { get; } = new ObservableCollection<AnnotationInfo>();

        /// <summary>
        /// True until the annotations were loaded once by RefreshAllAnnotations.
        /// </summary>
        public bool NeedsDownload { get; private set; } = true;

        /// <summary>
        /// The stamps the user can put on the document, recent ones first; null until
        /// DownloadRecentAndAllStamps has got them.
        /// </summary>
        public List<Stamp> AllStamps { get; private set; }

        /// <summary>
        /// Whether the annotations are drawn into the page images.
        /// </summary>
        public bool BurnOnAnnotation
        {
            get { return _burnOnAnnotation; }
            set
            {
                if (_burnOnAnnotation == value)
                {
                    return;
                }
                _burnOnAnnotation = value;
                OnRefreshed(new DocumentAnnotationRefreshedEventArgs
                {
                    RefreshedObject = DocumentAnnotationRefreshedEventArgs.RefreshedObjectType.BurnOnSwitch
                });
            }
        }

        /// <summary>
        /// Loads every annotation of the document version from the server and replaces the list
        /// with them. On an error the list stays as it was. A refresh still running is cancelled.
        /// callback runs when the answer arrived, whatever it was.
        /// </summary>
        public void RefreshAllAnnotations(Action callback)
        {
            _inflightWs?.Cancel();
            var ws = new GetAllAnnotationsWS
            {
                RequestData = new GetAllAnnoatioinsRequest
                {
                    documentId = DocumentId,
                    versionNum = VersionNum
                }
            };
            _inflightWs = ws;
            ws.AddResponseCallback(response =>
            {
                if (_inflightWs == ws)
                {
                    _inflightWs = null;
                }
                if (!response.HasError && response.ResponseData?.Annotations != null)
                {
                    NeedsDownload = false;
                    Annotations.Clear();
                    foreach (var info in response.ResponseData.Annotations)
                    {
                        Annotations.Add(info);
                    }
                    OnRefreshed(new DocumentAnnotationRefreshedEventArgs
                    {
                        RefreshedObject = DocumentAnnotationRefreshedEventArgs.RefreshedObjectType.AnnotationList
                    });
                }
                callback?.Invoke();
            });
            ws.Send();
        }

        /// <summary>
        /// Loads the repository's stamps and the user's recent stamps into AllStamps (recent ones
        /// first, each stamp once). On an error AllStamps stays as it was.
        /// </summary>
        public void DownloadRecentAndAllStamps()
        {
            var ws = new GetStampListingWS
            {
                RequestData = new GetStampListingRequest()
            };
            ws.AddResponseCallback(response =>
            {
                if (response.HasError || response.ResponseData == null)
                {
                    return;
                }
                var stamps = new List<Stamp>();
                foreach (var item in (response.ResponseData.RecentStamps ?? new ColorStampGridItem[0]).Cast<StampGridItem>()
                    .Concat(response.ResponseData.Stamps ?? new StampGridItem[0]))
                {
                    var stamp = Stamp.FromGridItem(item);
                    if (stamp != null && stamps.All(s => s.StampId != stamp.StampId || s.Color != stamp.Color))
                    {
                        stamps.Add(stamp);
                    }
                }
                AllStamps = stamps;
            });
            ws.Send();
        }

        /// <summary>
        /// Loads the repository's annotation reasons; the service keeps them in the user settings.
        /// </summary>
        public void RefreshAnnotationReasons()
        {
            new GetAllAnnotationReasonsWS
            {
                RequestData = new GetAllAnnotationReasonsRequest()
            }.Send();
        }
    }
}
