/*
 * Tracks long-running server operations by token: it polls the server for their statuses, runs a
 * callback per token and drives a progress dialog. Callers register a token through PrepareTask or
 * PrepareRwsTask. That adds the token to tokenlist, stores its callback, shows the dialog and arms
 * a one-shot one-second timer. The timer calls StartGettingTaskList, which sends either an RWS or
 * a legacy status request. taskStatusesReceived then merges the reply into _statusDict, runs the
 * callbacks, and either re-arms the timer or closes the dialog once nothing is pending. The
 * collections are shared between the timer thread and callers, and most public methods guard them
 * with statusLock.
 */
using MvvmCross;
using MvvmCross.ViewModels;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Setting;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.TaskProgress;
using Obnevio.Mobile.Core.Network.Upload;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.TaskProcess;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.TaskManager
{
	public class TaskManager : UpdatableObject, ITaskManager
	{
		#region Singleton implementation
		// Thread safe 
		private static readonly TaskManager _instance = new TaskManager();
		/// <summary>
		/// The single shared instance, created when the type is initialised. Several methods also
		/// resolve ITaskManager from the container, so progress stays consistent only when that
		/// registration is this same object.
		/// </summary>
		public static TaskManager Instance
		{
			get { return _instance; }
		}
		#endregion

		private PclTimer _timer;
		/// <summary>
		/// Added to tokenlist.Count when deciding whether all work is done, so uploads still being
		/// prepared keep the dialog open and polling alive. Never goes below zero.
		/// </summary>
		private int prepareuploadnumber; // number of objects which are being prepared for upload when cancelling(not in server status list)

		private int nopreparenumber; // number of objects which are in server progress list, but in public cache status

		/// <summary>
		/// Filename per token, set by AddToken (empty by default). CancelTask drops a single entry;
		/// CloseTaskDialog and CancelAll empty it.
		/// </summary>
		public Dictionary<string, string> token_filename_map { get; } = new Dictionary<string, string>();

		#region total processing progress
		// return total progress, which is the average progress of all the active tasks
		public event EventHandler ProcessingNumberChanged;
		protected virtual void OnProcessingNumberChanged(ProcessingNumberArgs args)
		{
			// Subscribers receive a null sender; the value is carried only in
			// ProcessingNumberArgs.
			EventHandler handler = ProcessingNumberChanged;
			if (handler != null)
				handler(null, args);
		}
		private int _processingNumber = 0;
		public int ProcessingNumber
		{
			get
			{
				lock (statusLock)
				{
					// Averages Progress over every tracked status. For example, statuses at 100
					// and 50 give 150 / 2 = 75, and an empty dictionary gives 0. Every read also
					// raises ProcessingNumberChanged while holding the lock.
					_processingNumber = Convert.ToInt32(_statusDict.Count == 0 ? 0 : _statusDict.Values.Sum(item => item.Progress) / _statusDict.Count);
					OnProcessingNumberChanged(new ProcessingNumberArgs
					{
						ProcessingNumber = _processingNumber
					});
					return _processingNumber;
				}
			}
		}
		#endregion

		#region synchronized task container
		// there are 3 pieces of info for one task 
		//taskcontainer: server end status info
		//tokenlist: 	 internal useful token info
		//_tokenActionDict: the action to execute according to the status returned from status query

		// mobile end view which reveals server task status info
		private List<AsyncOpStatusForClient> taskcontainer = new List<AsyncOpStatusForClient>(); // items received from ws

		// token list used for task synchronization, containing tokens corresponding to status to be queried from server
		private List<string> tokenlist = new List<string>(); // token list use for task synchronization

		// token action dict used for task synchronization, containing command to execute for each token 
		private Dictionary<string, Func<AsyncOpStatusForClient, Task>> _tokenActionDict = new Dictionary<string, Func<AsyncOpStatusForClient, Task>>();  // actions for tokens to run when complete

		//synchronized tasks
		private object statusLock = new object();

		/// <summary>
		/// Statuses keyed by token, filled from server replies and from AddStatus. It feeds
		/// Listing, ProcessingNumber and rwsTokenDict.
		/// </summary>
		private Dictionary<string, OperationStatus> _statusDict = new Dictionary<string, OperationStatus>();
		#endregion

		#region private methods for task management

		//Add task without sending request to server
		private void AddToken(string token, string filename = "")
		{
			// The check is against _statusDict, so a token that already has a status is not listed
			// twice. A token added again before any status arrives is appended again.
			if (!(_statusDict.ContainsKey(token)))
			{
				tokenlist.Add(token);
			}
			token_filename_map[token] = filename;
			// When the dialog already exists only the listing is refreshed; otherwise the dialog
			// is created.
			if (_detailprogressViewModel != null)
			{
				OnPropertyChanged("Listing", true);
			}
			else
				ShowTaskDialog();
		}

		public void RemoveToken(string token)//remove tokens from pending query list
		{
			if (tokenlist.Contains(token))
			{
				tokenlist.Remove(token);
			}
			if (_detailprogressViewModel != null)
			{
				OnPropertyChanged("Listing", true);
			}
		}

		private void SubscribeTokenAction(string key, Func<AsyncOpStatusForClient, Task> value)
		{
			_tokenActionDict[key] = value;
		}

		private void UnsubstribeTokenAction(string key)
		{
			if (_tokenActionDict.ContainsKey(key))
			{
				_tokenActionDict.Remove(key);
			}
			if (rwsTokenDict.ContainsKey(key))
			{
				rwsTokenDict.Remove(key);
			}
		}

		/// <summary>
		/// Adds the key to both tokenlist and _statusDict only when it is new; an existing status
		/// is never overwritten here. This method does not take statusLock, so callers use
		/// GetStatusLock when they need the lock.
		/// </summary>
		public void AddStatus(string key, OperationStatus val)
		{
			if (_statusDict == null)
			{
				_statusDict = new Dictionary<string, OperationStatus>();
			}
			if (!(_statusDict.ContainsKey(key)))
			{
				tokenlist.Add(key);
				_statusDict.Add(key, val);
			}
		}
		public bool ContainsStatus(string key)
		{
			return _statusDict.ContainsKey(key);
		}
		public OperationStatus GetStatus(string key)
		{
			OperationStatus result = null;
			_statusDict.TryGetValue(key, out result);
			return result;
		}
		/// <summary>
		/// Without removestatus the token leaves Listing, but its status still counts toward
		/// ProcessingNumber.
		/// </summary>
		public void RemoveStatus(string key, bool removestatus = false)
		{
			tokenlist.Remove(key);
			if (removestatus)
			{
				_statusDict.Remove(key);
			}
		}

		public object GetStatusLock()
		{
			return statusLock;
		}

		// dictionary which is needed for sending tokens information to the server 
		private Dictionary<string, MobileEndStatus.RwsTaskType> rwsTokenDict
		{
			// Rebuilt from _statusDict on every read, mapping operation-type text to RwsTaskType.
			// Unmatched types hit the continue in the default case, which skips to the next entry,
			// so for example "Import" statuses are not sent.
			get
			{
				Dictionary<string, MobileEndStatus.RwsTaskType> result = new Dictionary<string, MobileEndStatus.RwsTaskType>();
			    foreach(KeyValuePair<string, OperationStatus> item in _statusDict)
				{
					MobileEndStatus.RwsTaskType type = MobileEndStatus.RwsTaskType.Copy;
					switch (item.Value.OperationType)
					{
                        case "Import e-Document":
                            type = MobileEndStatus.RwsTaskType.ImportEDoc;
                            break;
                        case "Move":
							type = MobileEndStatus.RwsTaskType.Move;
							break;
						case "Copy":
							type = MobileEndStatus.RwsTaskType.Copy;
							break;
						case "Delete":
							type = MobileEndStatus.RwsTaskType.Delete;
							break;
						case "Export":
							type = MobileEndStatus.RwsTaskType.Export;
							break;
					    case "Import Briefcase":
                            type = MobileEndStatus.RwsTaskType.ImportBriefcase;
                            break;
                        default:
							continue;
					}
					result.Add(item.Key, type);

				}
				return result;
			}
		}

		//download the task status from the server and do corresponding task when finish
		private async void taskStatusesReceived(IWebService wsResult)
		{
			// Runs as the response callback of each status request. On success it replaces the
			// server view, runs the callbacks, then decides whether to poll again or close the
			// dialog.
			if (!wsResult.HasError)
			{
				nopreparenumber = 0;
				int downloadingbc = 0;
				lock (statusLock)
				{
					// Below server version 1021 only server-reported statuses survive. From 1021
					// onward, local entries are kept and overwritten per token.
					if (! Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1021AndUp)
						_statusDict.Clear();
					taskcontainer.Clear();
					taskcontainer = null;
					if (wsResult is RwsTaskStatusesWS)
					{
						taskcontainer = ( (RwsTaskStatusesWS) wsResult).ResponseData;
					}
					else if (wsResult is TaskStatusesWS)
					{
						taskcontainer = ( (TaskStatusesWS) wsResult).ResponseData;
					}
					// A response of another type, or one with no data, leaves an empty list, so
					// the loops below simply do nothing.
					if (taskcontainer == null)
					{
						taskcontainer = new List<AsyncOpStatusForClient>();
					}
					foreach (AsyncOpStatusForClient stat in taskcontainer)
					{
						_statusDict[stat.Token] = stat;
					}
					// The fired one-shot timer is dropped so StartTimer, which only creates a
					// timer when _timer is null, can arm a new one.
					if (_timer != null)
					{
						_timer.Dispose();
						_timer = null;
					}
				}
				Func<AsyncOpStatusForClient, Task> action = null;

				// Iterates a snapshot because callbacks and EndTask can remove entries from
				// taskcontainer during the loop.
				foreach (AsyncOpStatusForClient status in taskcontainer.ToList())
				{
					lock (statusLock)
					{
						switch (status.OperationType)
						{
						    case "Import":
						    case "Import e-Document":
				                nopreparenumber++;
								// For RWS uploads the upload queue gets the server document id. At
								// 100 the parent folder listing is refreshed using the
								// ParentFolderId read from the ExtraInfo JSON. A non-empty Error
								// is reported and the token is ended.
								if (Mvx.IoCProvider.Resolve<IRwsManager>().ShouldUseRwsUpload)
								{
									Mvx.IoCProvider.Resolve<IUploadQueueManager>().UpdateDocumentIdForRws(status);
									if (status.Progress == 100)
									{
										
										int parentId = JsonConvert.DeserializeObject<ImportImageStatusExtraInfo>(status.ExtraInfo).ParentFolderId;
										Mvx.IoCProvider.Resolve<IEntryListingManager>().RefreshListingsIfExist(FolderListing.GetListingID(parentId));
									}
									else if (!string.IsNullOrEmpty(status.Error))
									{
										Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(status.Error);
										EndTask(status.Token);
									}
								}
								break;
							case "Export":
								downloadingbc++;
								break;
							default:
								break;
						}
						// Tokens without a callback skip the await, so a callback from an earlier
						// iteration is never run for them.
						if (!_tokenActionDict.ContainsKey(status.Token))
							continue;
						action = _tokenActionDict[status.Token];
					}
					if (action != null)
					{
						// Awaited outside the lock because await is not allowed inside a lock
						// block.
						await action(status);
					}
					lock (statusLock)
					{
						// A callback runs on every poll while its token is reported and is removed
						// only after it has seen 100.
						if (status.Progress == 100)
						{
							_tokenActionDict.Remove(status.Token);
						}
					}
				}
				lock (statusLock)
				{
					if (_detailprogressViewModel != null)
					{
						// On the iOS app (not an extension) the percent is left unchanged while
						// any Export is running.
						if (downloadingbc == 0 || BaseApp.Platform != PlatformType.iOS || BaseApp.IsExtension)
						{
							_detailprogressViewModel.ProgressPercent = Mvx.IoCProvider.Resolve<ITaskManager>().ProcessingNumber;
						}
					}
					OnPropertyChanged("Listing", true);
				}
				// Done when no export runs and the average is 100, or when nothing is pending. For
				// example, tokenlist.Count 0 plus prepareuploadnumber 0 counts as done even if
				// statuses remain.
				if ((downloadingbc == 0 && ProcessingNumber == 100) || tokenlist.Count + prepareuploadnumber == 0)
				{

					// While UrlViewModel reports running, polling continues instead of closing.
					if (!UrlViewModel.isRunning)
					{
						Mvx.IoCProvider.Resolve<IRwsManager>().IsDoingCisUpload = false;
						lock (statusLock)
						{
							if (_timer != null)
							{
								_timer.Dispose();
								_timer = null;
							}
						}
						if (_detailprogressViewModel != null)
						{
							OnPropertyChanged("Listing", true);
							// Pauses one second so the final state stays visible before the dialog
							// closes.
							await Task.Delay(1000);
							CloseTaskDialog();
						}

					}
					else
					{
						StartTimer();
					}
				}
				else
				{
					StartTimer();
				}
			}
			else
			{
				// On a failed request polling stops. If the dialog stays open, no timer is
				// re-armed here; polling resumes only when something calls StartTimer again.
				lock (statusLock)
				{
					if (_timer != null)
					{
						_timer.Dispose();
						_timer = null;
					}
				}
				if (_detailprogressViewModel != null)
				{
					OnPropertyChanged("Listing", true);
					await Task.Delay(1000);
					if (_detailprogressViewModel.ProgressPercent == 100 || tokenlist.Count + prepareuploadnumber == 0)
					{

						CloseTaskDialog();
					}
				}
			}
		}

		//start a timer to periodically download the task status from the server and do corresponding task when finish
		private void StartTimer()
		{
			// The timer fires once after 1000 ms with period Timeout.Infinite, so each response
			// must re-arm it.
			if (_timer == null)
			{
				lock (statusLock)
				{
					if (Mvx.IoCProvider.CanResolve<IBackgroundUtil>())
					{
						Mvx.IoCProvider.Resolve<IBackgroundUtil>().RunActionBackgroundSafe(delegate {
							PclTimer timer = new PclTimer(ignore => { StartGettingTaskList(); }, null, 1000, Timeout.Infinite);
							// If another timer was stored first, the newer one is disposed so only
							// one poll chain runs.
							if (Interlocked.CompareExchange(ref _timer, timer, null) != null)
							{
								timer.Dispose();
							}
						});
					}
					else
					{
						_timer = new PclTimer(ignore => { StartGettingTaskList(); }, null, 1000, Timeout.Infinite);
					}
				}
			}
		}

		//send the ws request to the server
		private void StartGettingTaskList(bool start=false)
		{
			IWebService ws;
			// RWS requests send token types taken from _statusDict; legacy requests send the
			// tokenlist itself.
			if (Mvx.IoCProvider.Resolve<IRwsManager>().ShouldUseRwsUpload)
			{
				ws = new RwsTaskStatusesWS()
				{
					RequestData = new RWSTaskListingRequest()
					{
						tokenDict = rwsTokenDict
					}
				};
				((RwsTaskStatusesWS)ws).AddResponseCallback(taskStatusesReceived);
			}
			else
			{
				ws = new TaskStatusesWS()
				{
					RequestData = new TaskListingRequest()
					{
						tokenList = tokenlist
					}
				};
				((TaskStatusesWS)ws).AddResponseCallback(taskStatusesReceived);
			}
			ws.Send();
		}
		#endregion

		#region UI shows the processing dialog or not
		/// <summary>
		/// Creates the dialog view model only once, and refreshes its percent on every call.
		/// </summary>
		private void ShowTaskDialog()
		{
			if (_detailprogressViewModel == null)
			{
				_detailprogressViewModel = new DetailProcessViewModel()
				{
					Max = 100,
					Progress = 0
				};
				_detailprogressViewModel.ShowDetails = false;
				OnPropertyChanged("ShouldShowTask", true);
			}
			_detailprogressViewModel.ProgressPercent = Mvx.IoCProvider.Resolve<ITaskManager>().ProcessingNumber;
		}

		public void CloseTaskDialog()
		{
			// clear cancelled stats but not operation queue stats 
			lock (statusLock)
			{
				// Empties all tracking state and the prepare count. The timer is not touched here.
				_statusDict.Clear();
				token_filename_map.Clear();
				taskcontainer.Clear();
				_tokenActionDict.Clear();
				tokenlist.Clear();
				prepareuploadnumber = 0;
				if (_detailprogressViewModel != null)
				{
					_detailprogressViewModel.ShowDetails = true;
					// BackCommand runs and the field is cleared on the main thread, so
					// _detailprogressViewModel stays non-null until that delegate runs.
					InvokeOnMainThread(delegate
					{
						_detailprogressViewModel.BackCommand.Execute(null);
						_detailprogressViewModel = null;
					});
				}
				OnPropertyChanged("ShouldShowTask", true);
			}
		}

		public DetailProcessViewModel _detailprogressViewModel
		{
			get; private set;
		}
		#endregion

		#region UI prepare before sending request but after adding item e.g. photo taking, photo selecting from gallery   
		// the prepare number adding by the select from gallery could be more than 1
		// when it comes to selecting from camera, because this step is executed in serial, prepare process is just adding 1
		public void AddPrepareNum()
		{
			// Does nothing below server version 1020. The placeholder Import entry with an empty
			// token lives in taskcontainer only until the next successful reply replaces that
			// list.
			if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1020AndUp)
			{
				lock (statusLock)
				{
					prepareuploadnumber++;
					AsyncOpStatusForClient _asyncstatus = new AsyncOpStatusForClient();
					_asyncstatus.Token = "";
					_asyncstatus.OperationType = "Import";
					taskcontainer.Add(_asyncstatus);
					OnPropertyChanged("Listing", true);
					ShowTaskDialog();
					StartTimer();
				}
			}
		}

		// if get exception in the prepare process, does not increase the prepare number
		public void RemovePrepareNum()
		{
			if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1020AndUp)
			{
				lock (statusLock)
				{
					prepareuploadnumber--;
					if (prepareuploadnumber < 0)
					{
						prepareuploadnumber = 0;
					}
				}
			}
		}

		public void RemovePrepareNum(string token)
		{
			if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1020AndUp)
			{
				lock (statusLock)
				{
					// The prepare count drops only when the token was still listed, so repeated
					// calls for one token decrement once.
					if (tokenlist.Contains(token))
					{
						prepareuploadnumber--;
						tokenlist.Remove(token);
					}
					if (_statusDict.ContainsKey(token))
					{
						_statusDict.Remove(token);
					}
					if (prepareuploadnumber < 0)
					{
						prepareuploadnumber = 0;
					}
				}
			}
		}


		#endregion

		#region UI listing of all the tasks
		public List<OperationStatus> Listing
		{
			get
			{
				// Returns a new list in tokenlist order; tokens that have no status yet are left
				// out.
				List<OperationStatus> result = new List<OperationStatus>();
				lock (statusLock)
				{
					foreach (string token in tokenlist)
					{
						OperationStatus status = null;

						if (_statusDict.TryGetValue(token, out status))
						{
							result.Add(status);
						}
					}
				}
				return result;
			}
		}
		#endregion

		#region external commands for task cancellation, view restore 
		public void HideTaskDialog()
		{
			// hide task dialog to background
			try
			{
				// A missing dialog view model throws, and the catch swallows it. On success the
				// view model is kept so ResumeTaskDialog can reopen it.
				InvokeOnMainThread(() => { _detailprogressViewModel.BackCommand.Execute(null); });
				_detailprogressViewModel.ShowDetails = false;
				OnPropertyChanged("ShouldShowTask", true);
			}
			catch
			{
				//task==null
			}
		}

		public void ResumeTaskDialog()
		{
			lock (statusLock)
			{
				if (_detailprogressViewModel != null)
				{
					_detailprogressViewModel.Subscribe();
					_detailprogressViewModel.NavigatePublic<DetailProcessViewModel>();
					_detailprogressViewModel.ProgressPercent = Mvx.IoCProvider.Resolve<ITaskManager>().ProcessingNumber;
				}
				OnPropertyChanged("Listing", true);
			}
		}

		public void CancelAll()
		{
			lock (statusLock)
			{
				// Local state is cleared before cancel requests go out, so the later EndTask
				// callbacks find little or nothing left to remove. The loop walks a copy because
				// tokenlist is cleared right after.
				UrlViewModel.ClearReq();
				_statusDict.Clear();
				token_filename_map.Clear();
				_tokenActionDict.Clear();
				foreach(string token in tokenlist.ToList())
				{
					CancelAllTaskCommand(token);
				}
				tokenlist.Clear();
				this.rwsTokenDict.Clear();
				taskcontainer.Clear();
				prepareuploadnumber = 0;
				if (_detailprogressViewModel != null)
				{
					_detailprogressViewModel.ShowDetails = true;
					InvokeOnMainThread(delegate
					{
						_detailprogressViewModel.BackCommand.Execute(null);
						_detailprogressViewModel = null;
					});
				}
				OnPropertyChanged("Listing", true);
			}
		}

		//cancel the specific task, by removing in all the queues
		public void CancelTask(string token)
		{
			// Removes the token from every local collection without contacting the server.
			// SingleOrDefault throws if taskcontainer holds more than one entry with this token.
			lock (statusLock)
			{
				_statusDict.Remove(token);
				token_filename_map.Remove(token);
				_tokenActionDict.Remove(token);
				tokenlist.Remove(token);
                this.rwsTokenDict.Remove(token);
                taskcontainer.Remove(taskcontainer.SingleOrDefault(x => x.Token == token));
            }
		}

		//choose the rws or cis ws to cancel the task, for cancelling all the tasks
		public void CancelAllTaskCommand(string token)
		{
			// Picks the RWS or the legacy cancel service, based on RwsManager for the CancelTask
			// service.
			if (Mvx.IoCProvider.Resolve<IRwsManager>().ShouldUseRWS(RwsManager.WebServices.CancelTask))
			{
				CallRwsCancelTaskWS(token);
			}
			else
			{
				CallCancelTaskWS(token);
			}
		}

		//send rws task cancellation cmd, for cancelling all the tasks
		public void CallRwsCancelTaskWS(string token)
		{
			CancelTaskRWS ws = new CancelTaskRWS()
			{
				RequestData = new CancelRequest()
				{
					token = token
				}
			};
			// Only a successful cancel ends the task locally; a failed one leaves it tracked.
			ws.AddResponseCallback((wsResult) =>
			{
				if (!wsResult.HasError)
				{
					Mvx.IoCProvider.Resolve<ITaskManager>().EndTask(token);
				}
			});
			ws.Send();
		}

		//send cis task cancellation cmd, for cancelling all the tasks
		public void CallCancelTaskWS(string token)
		{
			CancelTaskWS ws = new CancelTaskWS()
			{
				RequestData = new ImportContextRequest()
				{
					token = token
				}
			};
			ws.AddResponseCallback((wsResult) =>
			{
				if (!wsResult.HasError)
				{
					Mvx.IoCProvider.Resolve<ITaskManager>().EndTask(token);
				}
			});
			ws.Send();
		}

		// prepare for calling 'start getting task status'
		public void PrepareTask(string token, Func<AsyncOpStatusForClient, Task> action, string filename = "")
		{
			// Does nothing below server version 1020, so no polling starts on older servers.
			if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1020AndUp)
			{
				lock (statusLock)
				{
					AddToken(token, filename);
					SubscribeTokenAction(token, action);
					ShowTaskDialog();
					StartTimer();
				}
			}
		}

		// end task from pending query list and internal storage
		public void EndTask(string token)
		{
			// Like the other version-gated methods, this is a no-op below server version 1020.
			if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1020AndUp)
			{
				lock (statusLock)
				{
					CancelTask(token);
					UnsubstribeTokenAction(token);
					RemoveToken(token);
					OnPropertyChanged("Listing", true);
				}
			}
		}

		public void UpdateProgress()
		{
			if (_detailprogressViewModel != null)
			{
				// Reading ProcessingNumber here also raises ProcessingNumberChanged.
				_detailprogressViewModel.ProgressPercent = ProcessingNumber;

				OnPropertyChanged("Progress", true);
			}
		}
		#endregion

		#region internal mappings for rws integration

		//map from internal task status to server enum type: RwsTaskType which is needed for sending tokens information to the server 
		public Dictionary<string, MobileEndStatus.RwsTaskType> rws_task_type_dict { get; set; }

		/// <summary>
		/// Same sequence as PrepareTask, but it also records the task's RwsTaskType.
		/// </summary>
		public void PrepareRwsTask(string token, MobileEndStatus.RwsTaskType type, Func<AsyncOpStatusForClient, Task> action, string filename = "")
		{
			if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1020AndUp)
			{
				lock (statusLock)
				{
					AddToken(token, filename);
					AddTokenToRwsDict(token, type);
					SubscribeTokenAction(token, action);
					ShowTaskDialog();
					StartTimer();
				}
			}
		}

		public void AddTokenToRwsDict(string token, MobileEndStatus.RwsTaskType type)
		{
			// Replaces any earlier type for the token. The property has no initializer, so it must
			// be assigned before this runs.
			if (rws_task_type_dict.ContainsKey(token))
			{
				rws_task_type_dict.Remove(token);
			}
			rws_task_type_dict.Add(token, type);
		}

		#endregion
	}
}
