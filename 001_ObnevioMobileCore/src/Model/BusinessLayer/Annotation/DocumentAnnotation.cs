using System;
using System.Collections.ObjectModel;
using Obnevio.Mobile.Core.Network;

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
    }
}
