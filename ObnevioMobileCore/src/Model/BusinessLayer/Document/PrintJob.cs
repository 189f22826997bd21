/*
 * Tracks one document's print preparation and turns its download progress into bindable text. The
 * document is fetched through IEntryManager at construction. NumDownloadedPages moves from -1
 * (preparing) up to PrintPages.Count (ready), and ProgressText picks its message from that value.
 * Change notifications are delivered on the main thread, and CancelCommand forwards cancellation
 * to the attached PrintOperation.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Operation;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Resources;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Document
{
    public class PrintJob : UpdatableObject, System.ComponentModel.INotifyPropertyChanged
    {
        private float _downloadProgress;

        public Entry Document
        {
            get; set;
        }

        public PrintOperation Operation
        {
            get;
            set;
        }

        public bool ShouldShowAsPrint
        {
            // True only when an operation is attached and its AllInOne is false; with no operation
            // it is false.
            get => Operation != null && !Operation.AllInOne;
        }

        public PrintJob(int documentId)
        {
            // GetEntry is called with null as its second argument. IEntryManager must be
            // registered in the MvvmCross container.
            Document = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(documentId, null);
        }

        /// <summary>
        /// Public field that starts empty. Its Count is the target that IsReadyToPrint compares
        /// against.
        /// </summary>
        public List<PrintPage> PrintPages = new List<PrintPage>();

        public List<string> AvailableWatermarks { get; set; }

        public string SelectedWatermark { get; set; }

        public Dictionary<int, string> AuditReasons { get; set; }

        public int AuditReasonId { get; set; }

        public string Comment { get; set; }

        public int Type { get; set; }

        /// <summary>
        /// -1 marks the preparing state, before any page has been counted.
        /// </summary>
        private int _numDownloadedPages = -1;

        public int NumDownloadedPages
        {
            get
            {
                return _numDownloadedPages;
            }

            set
            {
                _numDownloadedPages = value;

                // Only ProgressText is re-raised after OnRefreshed, so its three-way choice is
                // re-evaluated.
                OnRefreshed();
                OnPropertyChanged(nameof(ProgressText));
            }
        }

        public float DownloadProgress
        {
            get
            {
                return _downloadProgress;
            }

            set
            {
                _downloadProgress = value;

                OnRefreshed();
                OnPropertyChanged(nameof(DownloadProgress));
                OnPropertyChanged(nameof(ProgressText));
                OnPropertyChanged(nameof(DownloadProgressString));
            }
        }

        public string DownloadProgressString
        {
            get
            {
                // Shows the page after those already downloaded: 2 downloaded of 5 pages gives the
                // arguments 3, 5 and the document name. Document and its Entity must be non-null.
                return string.Format(Strings.UI_PRINT_DOWNLOAD_PROGRESS_FORMATTER, NumDownloadedPages + 1, PrintPages.Count, Document.Entity.Name);
            }
        }

        public bool IsPreparingPrinting
        {
            get => NumDownloadedPages == -1;
        }

        public bool IsReadyToPrint
        {
            get => NumDownloadedPages == PrintPages.Count;
        }

        public string PreparingPrintingText
        {
            get
            {
                return string.Format(Strings.UI_PREPARING_TO_PRINT_FORMATTER, Document.Entity.Name);
            }
        }

        public string ReadyToPrintText
        {
            get
            {
                return string.Format(Strings.UI_READY_TO_PRINT_FORMATTER, Document.Entity.Name);
            }
        }

        public string ProgressText
        {
            get
            {
                // Order matters here: -1 is tested first, so an empty PrintPages still shows
                // preparing at -1, and 0 downloaded of 0 pages shows ready.
                if (IsPreparingPrinting)
                {
                    return PreparingPrintingText;
                }

                if (IsReadyToPrint)
                {
                    return ReadyToPrintText;
                }

                return DownloadProgressString;
            }
        }

        public override event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The handler list is captured now but invoked later on the main thread, so
            // subscribers added in between miss this change. With no subscribers, the dispatcher
            // is never resolved.
            var handler = PropertyChanged;
            if (handler != null)
            {
                var dispatcher = Mvx.IoCProvider.Resolve<IMvxMainThreadDispatcher>();
                dispatcher.RequestMainThreadAction(() => 
                    handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName))
                );
            }
        }

        public string CancelText
        {
            get => Strings.UI_CANCEL;
        }

        public ICommand CancelCommand
        {
            // Each read builds a new command. Running it cancels the operation's download, or does
            // nothing when Operation is null.
            get => new MvxCommand(() => { Operation?.CancelDownload(); });
        }
    }
}
