/*
 * Runs background operations through per-type queues that cap how many run at once. The
 * constructor walks the subclass's class chain for a BuildOwnQueue attribute and caches the chosen
 * queue per type, and types without one share a default queue that runs one operation at a time.
 * Enqueueing starts a task that waits for a free slot and then calls Start. Start must end by
 * setting IsDone, which frees the slot and raises completion, while Cancel frees the slot and
 * raises cancellation instead. Either outcome settles the task returned by WaitUntilFinished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross.Base;
using static MvvmCross.Mvx;

namespace Obnevio.Mobile.Core.Operation
{
    public abstract class ConcurrentOperation : MvxMainThreadDispatchingObject
    {
        /// <summary>
        /// Shared by every type whose class chain has no BuildOwnQueue, so those operations run
        /// strictly one after another.
        /// </summary>
        protected static OperationQueue DefaultTaskScheduler = new OperationQueue(1);
        /// <summary>
        /// Maps each constructed operation type to its queue. The constructor fills it under a lock
        /// on the dictionary, and only types already constructed appear in it.
        /// </summary>
        protected static Dictionary<Type, OperationQueue> TaskSchedulerCache = new Dictionary<Type, OperationQueue>();
        private bool _isDone;
        /// <summary>
        /// Settled once, true on completion and false on cancellation; TrySetResult turns any later
        /// second outcome into a no-op.
        /// </summary>
        private readonly TaskCompletionSource<bool> _waitTask = new TaskCompletionSource<bool>();

        protected abstract void Start();

        /// <summary>
        /// Its token is passed to the queue's task, so an operation canceled before its task begins
        /// never reaches Start.
        /// </summary>
        private CancellationTokenSource _source = new CancellationTokenSource();

        protected ConcurrentOperation()
        {
            lock (TaskSchedulerCache)
            {
                Type type = GetType();
                Type current = type;
                // Fast path for a type seen before; the walk below runs only on the first
                // construction of each type.
                if (TaskSchedulerCache.ContainsKey(current))
                {
                    Queue = TaskSchedulerCache[current];
                    return;
                }
                // Walks from the concrete type toward ConcurrentOperation. Example: B derives from
                // A, which has BuildOwnQueue(2). B has no attribute, so the walk moves to A,
                // builds a queue of 2 under A and caches it for B too, and A and B operations then
                // share those two slots.
                while (current != null && current != typeof(ConcurrentOperation))
                {
                    if (TaskSchedulerCache.ContainsKey(current))
                    {
                        TaskSchedulerCache[type] = Queue = TaskSchedulerCache[current];
                        return;
                    }

                    // inherit is false, so this loop checks each level itself and the nearest
                    // attributed class wins.
                    var ownQueueAttribute = current.GetTypeInfo().GetCustomAttribute<BuildOwnQueue>(false);

                    if (ownQueueAttribute != null)
                    {
                        Queue = TaskSchedulerCache[current] = new OperationQueue(ownQueueAttribute.MaxOperations);
                        if (type != current)
                        {
                            TaskSchedulerCache[type] = Queue;
                        }
                        return;
                    }
                    current = current.GetTypeInfo().BaseType;
                }

                TaskSchedulerCache[type] = Queue = DefaultTaskScheduler;
            }
        }

        protected OperationQueue Queue { get; set; }

        /// <summary>
        /// With cancelQueue true the operation leaves its queue and frees its slot if it had
        /// started; a Start already running is not interrupted. IsCanceled is set before IsDone so
        /// the IsDone setter skips dequeue and completion, and only the canceled event fires.
        /// </summary>
        public virtual void Cancel(bool cancelQueue = true)
        {
            _source.Cancel();
            if (cancelQueue)
            {
                Queue.Cancel(this);
            }
            IsCanceled = true;
            IsDone = true;
            OnOperationCanceled();
        }

        public static void CancelAllOperationsRecursive(bool recursive)
        {
            CancelAllOperationsRecursive(recursive, typeof(ConcurrentOperation));
        }

        /// <summary>
        /// Cancels the queue mapped to type, or the default queue for ConcurrentOperation itself.
        /// With recursive set it also cancels the queues of every cached subclass, which for
        /// ConcurrentOperation means every cached queue; the matches are copied with ToList before
        /// the loop.
        /// </summary>
        public static void CancelAllOperationsRecursive(bool recursive, Type type)
        {
            if (type == typeof(ConcurrentOperation))
            {
                DefaultTaskScheduler.CancelAll();
            }
            else if (TaskSchedulerCache.ContainsKey(type))
            {
                TaskSchedulerCache[type].CancelAll();
            }
            if (!recursive) { return; }

            foreach (OperationQueue oq in TaskSchedulerCache.Where((kvp) => kvp.Key.GetTypeInfo().IsSubclassOf(type)).Select((kvp) => kvp.Value).ToList())
            {
                oq.CancelAll();
            }
        }

        /// <summary>
        /// Enqueues on whatever queue the constructor chose for this type, which is the default
        /// queue only when no class in the chain has the attribute.
        /// </summary>
        public virtual void AddToDefaultQueue()
        {
            Queue.Enqueue(this, _source);
        }

        /// <summary>
        /// Describes the whole queue, not this operation: it is true while none of the queue's
        /// operations is running.
        /// </summary>
        public bool IsIdle => Queue.IsIdle;

        protected bool IsDone
        {
            get { return _isDone; }
            // Setting true on an operation that is not canceled releases its slot, marks it
            // completed and raises completion. If Start never sets it, the slot stays taken and
            // WaitUntilFinished never completes.
            set
            {
                _isDone = value;
                if (_isDone && !IsCanceled)
                {
                    Queue.Dequeue(this);
                    IsCompleted = true;
                    OnOperationCompleted();
                }
            }
        }

        public bool IsCanceled { get; set; }

        public bool IsCompleted { get; set; }

        public event EventHandler OperationCompleted;

        public event EventHandler OperationCanceled;

        public event EventHandler OperationEndBackgroundTaskEvent;

        public Task<bool> WaitUntilFinished()
        {
            return _waitTask.Task;
        }

        /// <summary>
        /// Runs on whichever thread set IsDone, and the handlers run there too.
        /// </summary>
        protected virtual void OnOperationCompleted()
        {
            _waitTask.TrySetResult(true);
            OperationCompleted?.Invoke(this, EventArgs.Empty);
            OperationEndBackgroundTaskEvent?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnOperationCanceled()
        {
            _waitTask.TrySetResult(false);
            OperationCanceled?.Invoke(this, EventArgs.Empty);
            OperationEndBackgroundTaskEvent?.Invoke(this, EventArgs.Empty);
        }

        protected ISecurityUtil SecurityUtil
        {
            get
            {
                return IoCProvider.Resolve<ISecurityUtil>();
            }
        }

        protected IDialogViewPresenter DialogViewPresenter
        {
            get
            {
                return IoCProvider.Resolve<IDialogViewPresenter>();
            }
        }

        protected void ShowError(string error, Action<MessageDialogResult> thenDoAction = null)
        {
            var reporter = IoCProvider.Resolve<IErrorReporter>();
            reporter.ReportError(new Error { Message = error, Source = ErrorSource.App }, thenDoAction);
        }

        /// <summary>
        /// Returns the presenter's token for the dialog; CloseDialog takes that token to close it.
        /// </summary>
        protected string ShowMessageDialog(string title, string message, Action<MessageDialogResult> callback = null, bool showCancel = false)
        {
            var dialogVM = new MessageDialogViewModel()
            {
                Title = title,
                Message = message,
                ShowCancel = showCancel
            };
            return DialogViewPresenter.ShowDialog(dialogVM, callback);
        }

        /// <summary>
        /// isCancellable is inverted into the view model's CancelDisabled flag.
        /// </summary>
        protected string ShowProgressDialog(string title = "", string message = "", Action<MessageDialogResult> callback = null, bool isCancellable = true)
        {
            var dialogVM = new ProgressDialogViewModel()
            {
                Title = title,
                Message = message,
                CancelDisabled = !isCancellable
            };
            return DialogViewPresenter.ShowDialog(dialogVM, callback);
        }

        protected void CloseDialog(string token)
        {
            DialogViewPresenter.CloseDialog(token);
        }

        protected void CloseProgressDialog()
        {
            // Closes every open progress dialog, not only the ones this operation opened.
            DialogViewPresenter.CloseAllDialogs(typeof(ProgressDialogViewModel));
        }

        protected void ShowToast(string text, ToastType tt, ToastDuration duration = ToastDuration.Long)
        {
            DialogViewPresenter.ShowToast(text, tt, duration);
        }

        protected void ShowLibraryPickerDialog(Action<LibraryPickerDialogResult> callback, LibraryPickerAction action = LibraryPickerAction.Add)
        {
            // The dialog is built and shown on the main thread, and the request is dropped if no
            // presenter resolves there.
            InvokeOnMainThread(() =>
            {
                if (DialogViewPresenter == null) { return; }
                LibraryPickerDialogViewModel viewModel = new LibraryPickerDialogViewModel(action);
                DialogViewPresenter.ShowDialog(viewModel, callback);
            });
        }

        /// <summary>
        /// includePages, excludeMyObnevio, includeWebViewableFiles and includeVideos name what the
        /// caller wants listed; the picker lists the folders and documents its folder listing holds.
        /// </summary>
        protected void ShowFolderPickerDialog(FolderPickerAction action, bool requireFolder, bool requireDoc, Entry rootFolder, List<int> prohibitedEntryIDs = null, List<int> recProhEntryIDs = null, Action<FolderPickerDialogResult> callback = null, bool canMove = true, bool canCopy = true, bool includePages = false, bool excludeMyObnevio = false, bool includeWebViewableFiles = false, bool includeVideos = false)
        {
            InvokeOnMainThread(() =>
            {
                if (DialogViewPresenter == null) { return; }
                // The view model finds its listing through this ID, which is derived from the root
                // folder's entry ID.
                string listingId = FolderListing.GetListingID(rootFolder.Entity.EntryID);
                FolderPickerDialogViewModel viewModel = new FolderPickerDialogViewModel()
                {
                    Action = action,
                    ProhibitedEntryIDs = prohibitedEntryIDs,
                    RecursiveProhibitedEntryIDs = recProhEntryIDs,
                    RequireCreateDocumentRight = requireDoc,
                    RequireCreateFolderRight = requireFolder,
                    CanMove = canMove,
                    CanCopy = canCopy
                };
                FolderListing fListing = IoCProvider.Resolve<IEntryListingManager>().GetListing<FolderListing>(listingId, false, true, null, SortType.Name_Asc_Repo);
                // A listing without a parent entry is given the root folder, and one that already
                // has a parent keeps it.
                if (fListing.ParentEntry == null)
                {
                    fListing.ParentEntry = rootFolder;
                }
                // Only the first page is requested, and only when the listing has not been
                // initialized.
                if (!fListing.Initialized)
                {
                    fListing.DownloadPage(0);
                }
                viewModel.Init(new EntryListingViewModelParameter()
                {
                    ListingID = listingId,
                    ShowDocument = true,
                    ShowFolder = true
                });
                DialogViewPresenter.ShowDialog(viewModel, callback);
            });
        }

        protected class OperationQueue
        {
            /// <summary>
            /// Counts operations that have started and not yet been dequeued or canceled; Enqueue
            /// compares it with Concurrency to decide whether to wait.
            /// </summary>
            int _runningOperationsCount = 0;
            public int Concurrency { get; }
            /// <summary>
            /// Starts unsignaled, and each Set releases a single waiting task, so one freed slot
            /// hands over to one waiter.
            /// </summary>
            private AutoResetEvent _handle = new AutoResetEvent(false);
            /// <summary>
            /// The value is false while an operation waits for a slot and true once it has started,
            /// which tells Cancel whether a slot must be freed.
            /// </summary>
            readonly Dictionary<ConcurrentOperation, bool> _operations = new Dictionary<ConcurrentOperation, bool>();
            public OperationQueue(int concur)
            {
                Concurrency = concur;
            }

            public bool IsIdle => _runningOperationsCount == 0;

            public void Enqueue(ConcurrentOperation operation, CancellationTokenSource source)
            {
                lock (_operations)
                {
                    _operations.Add(operation, false);
                }

                // LongRunning hints for a dedicated thread, so a task blocked in WaitOne does not
                // hold a pool thread. Example with Concurrency 1: the first operation sees a count
                // of 0, runs and raises it to 1, and the second sees 1 and waits. When the first
                // sets IsDone, Dequeue drops the count to 0 and signals, and the second starts.
                var newTask = new Task(() =>
                {
                    if (_runningOperationsCount >= Concurrency)
                    {
                        if (IoCProvider.CanResolve<INLogUtil>())
                            IoCProvider.Resolve<INLogUtil>().Trace($"Operation Waiting: {operation.ToString()}, running operation count is {_runningOperationsCount}");
                        _handle.WaitOne();
                        // A task canceled while it waited passes the signal on to the next waiter.
                        if (operation.IsCanceled)
                            _handle.Set();
                    }
                    else
                    {
                        // With a free slot, any leftover signal is cleared so it cannot later
                        // release a waiter beyond the limit.
                        _handle.Reset();
                    }
                    if (operation.IsCanceled)
                        return;

                    lock (_operations)
                    {
                        _operations[operation] = true;
                        _runningOperationsCount++;
                    }
                    if (IoCProvider.CanResolve<INLogUtil>())
                        IoCProvider.Resolve<INLogUtil>().Trace($"Operation Start: {operation.ToString()}");
                    operation.Start();

                }, source.Token, TaskCreationOptions.LongRunning);

                newTask.Start();
            }

            public void Dequeue(ConcurrentOperation operation)
            {
                lock (_operations)
                {
                    // An operation already removed by Cancel or CancelAll is ignored, so the count
                    // is not lowered twice.
                    if (!_operations.ContainsKey(operation))
                    {
                        return;
                    }
                    _operations.Remove(operation);
                    _runningOperationsCount--;
                    if (IoCProvider.CanResolve<INLogUtil>())
                        IoCProvider.Resolve<INLogUtil>().Trace($"Operation Dequeue: {operation.ToString()}");
                }
                // Signals after the lock is released and wakes at most one waiting task.
                _handle.Set();
            }

            public void CancelAll()
            {
                lock (_operations)
                {
                    // Each Cancel re-enters this lock through Queue.Cancel on the same thread and
                    // removes itself; looping over a ToList copy keeps that removal from
                    // disturbing the loop. The count and dictionary are then reset outright.
                    foreach (ConcurrentOperation operation in _operations.Keys.ToList())
                    {
                        operation.Cancel();
                    }
                    _runningOperationsCount = 0;
                    _operations.Clear();
                }
            }

            public void Cancel(ConcurrentOperation oper)
            {
                lock (_operations)
                {
                    if (_operations.ContainsKey(oper))
                    {
                        // Only a started operation holds a slot, so only then is the count lowered
                        // and a waiter signaled.
                        if (_operations[oper])
                        {
                            _runningOperationsCount--;
                            _handle.Set();
                        }
                        _operations.Remove(oper);
                    }
                }
            }
        }

        /// <summary>
        /// BuildOwnQueue(1) binds to the single-int constructor. With the named-argument
        /// constructor the largest value given wins, with a floor of 1: queueCapacity: 3 gives
        /// Max(1, Max(Max(0, 3), Max(0, 0))) = 3.
        /// </summary>
        protected class BuildOwnQueue : Attribute
        {
            public int MaxOperations { get; }
            public BuildOwnQueue(int maxOperations)
            {
                MaxOperations = maxOperations;
            }

            /// <summary>
            /// Callers name the limit in several ways; whichever one is given is the limit. With
            /// none given the queue runs one operation at a time.
            /// </summary>
            public BuildOwnQueue(int maxOpCount = 0, int queueCapacity = 0, int defaultMaxConcurrentOperations = 0, int maxCount = 0)
                : this(Math.Max(1, Math.Max(Math.Max(maxOpCount, queueCapacity), Math.Max(defaultMaxConcurrentOperations, maxCount))))
            {
            }
        }
    }
}
