/*
 * Keeps a map from integer handler ids to relative paths for the server-side handlers the server
 * reports as available. Feature checks answer by testing whether certain ids are in that map.
 * RetrieveApiList fills the map and Reset empties it, so every check depends on which of the two
 * ran last. The class also runs an export flow. GetExportRequest starts the export, and
 * GetExportResult polls WaitForExportToComplete and then fetches a download link. If the server is
 * waiting for an audit reason, it shows the reasons dialog, posts the chosen reason, and polls
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using Obnevio.Mobile.Core;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Edoc;
using Obnevio.Mobile.Core.Network.Metadata;
using Obnevio.Mobile.Core.ViewModel.Dialog;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Setting
{
	public class RwsManager : IRwsManager
	{
		/// <summary>
		/// Each value is turned into an id check in ShouldUseRWS; a value with no case there falls
		/// to default and reports false.
		/// </summary>
		public enum WebServices
		{
			RecycleBin_Purge,
			RecycleBin_Restore,
			SetAutoVersionChildren,
            CancelTask,
            RotateImage
        }

		/// <summary>
		/// Returns one shared static instance, but the constructor is public, so other instances
		/// with their own separate maps can still be created.
		/// </summary>
		public static RwsManager Instance { get { return Manager; } }

		private static readonly RwsManager Manager = new RwsManager();
		/// <summary>
		/// The map is replaced wholesale by RetrieveApiList and Reset rather than edited in place.
		/// </summary>
		private Dictionary<int, string> RwsApiMap = new Dictionary<int, string>();

		public RwsManager()
		{

		}

		public async Task RetrieveApiList (string customerId)
		{
			var webservice = new GetRwsAvailableHandlersWS ()
			{
				ShouldShowAlert = false,
				CustomerId = customerId
			};
			// An error or a null response installs an empty map, which makes every map-based check
			// below false and IsRwsOn false.
			webservice.AddResponseCallback(currWebService =>
			{
				if(currWebService.HasError || currWebService.ResponseData == null)
				{
					RwsApiMap = new Dictionary<int, string> ();
				}
				else
				{
					if (!currWebService.HasError)
						RwsApiMap = currWebService.ResponseData.list;
				}
			});
			await webservice.SendAsync ();
		}

        public void UpdateApiList()
		{
		}

		public bool ShouldDownloadFileFromS3
		{
			// Both ids must be present; one of them alone is not enough.
			get { return RwsApiMap.ContainsKey (2293762) 
				&& RwsApiMap.ContainsKey (2293764); }
		}

        public bool ShouldUseRwsUpload
        {
            get
            {
                // An active CIS upload turns this off even when all four handlers are present.
                return !IsDoingCisUpload && 
                    RwsApiMap.ContainsKey(3670021) &&
                    RwsApiMap.ContainsKey(3670020) &&
                    RwsApiMap.ContainsKey(3670022) &&
                    RwsApiMap.ContainsKey(3997702);
            }
        }

        /// <summary>
        /// Set from outside this class; Reset clears it back to false.
        /// </summary>
        public bool IsDoingCisUpload
        {
            get; set;
        }

		public bool ShouldUseRWSSearch
		{
			get { return RwsApiMap.ContainsKey (1900548); }
		}

		public bool ShouldUseRWSLock
		{
			get { return RwsApiMap.ContainsKey (2162690); }
		}

		public bool ShouldUseRWS (RwsManager.WebServices ws)
		{
			switch (ws) {
			case WebServices.RecycleBin_Purge:
				return RwsApiMap.ContainsKey (2686985);
			case WebServices.RecycleBin_Restore:
				return RwsApiMap.ContainsKey (2686984);
			case WebServices.SetAutoVersionChildren:
				return RwsApiMap.ContainsKey (2490378);
                case WebServices.CancelTask:
                    return RwsApiMap.ContainsKey(3342356);
				case WebServices.RotateImage:
					// Requires the same id that ShouldUseRWSLock checks, plus one more.
					return RwsApiMap.ContainsKey(2162690) && RwsApiMap.ContainsKey(2162710);
				default:
				return false;
			}
		}

		public bool SHouldUseRwsMoveCopy
		{
			get { return RwsApiMap.ContainsKey (3276817) 
					&& RwsApiMap.ContainsKey (3276816); }
		}

		public bool SHouldUseRwsDelete
		{
			get { return RwsApiMap.ContainsKey (3342344); }
		}

		public bool ShouldUseRwsGetTileData
		{
			get { return RwsApiMap.ContainsKey (2162741); }
		}

		/// <summary>
		/// Unlike most checks here, this reads only the server context and ignores the handler map.
		/// </summary>
		public bool ShouldUseRwsGetRepoAndFormList
		{
			get { return Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud; }
		}

		public bool IsRwsHandlerAvailable (int id)
		{
			return RwsApiMap.ContainsKey (id);
		}

		/// <summary>
		/// Removes at most one leading slash, so "/a/b" gives "a/b" and "//x" gives "/x"; an
		/// unknown id gives null.
		/// </summary>
		public string RwsRelativePath (int id)
		{
			if (RwsApiMap.ContainsKey (id) )
			{
				var path = RwsApiMap [id];
				if (path.StartsWith ("/") )
				{
					path = path.Substring (1);
				}
				return path;
			}
			return null;
		}

		public bool IsRwsOn
		{
			get
			{
				// Being connected to the cloud is not enough; at least one handler must also have
				// been retrieved.
				return Mvx.IoCProvider.Resolve<IContextManager> ().ServerContext.IsConnectingToCloud
					&& RwsApiMap.Count > 0;
			}
		}

		/// <summary>
		/// Pages is sent only for a positive pageNum: 3 gives ["3"], while the default -1 leaves it
		/// null. The retry flag is passed through so GetExportResult can tell a first attempt from
		/// a repeat.
		/// </summary>
		public async Task<DownloadFileWS> GetExportRequest (int[] entryIds, ExportType exportType, DocumentFormat format,int pageNum=-1, int compressQuality = 100, Action succeessAction = null, Action failAction = null, bool retry = false,Edoc edoc = null)
		{
			var ws = new ExportEntryWS () 
			{RequestData = new ExportEntryRequest()
				{
					EntryIds=entryIds,
					ExportType=exportType,
					Formats = new int[]{(int)format},
					Pages = pageNum>0?new string[] {pageNum.ToString ()}:null,
					CompressionQuality =compressQuality,
					Print = true}
			};

			await ws.SendAsync();
			return await GetExportResult (ws,entryIds, exportType, format, pageNum, compressQuality, succeessAction, failAction, retry, edoc);
		}

		public async Task SetAuditReasonIfRequired(string token, int entryId, Dictionary<int,string> ExportReasons, Action succeessAction, Action failAction)
		{
			var GetExportStateWS=new GetExportStatusWS()
			{RequestData=new TokenParameter()
				{Token=token}
			};
			await GetExportStateWS.SendAsync();
			if (GetExportStateWS.HasError || GetExportStateWS.ResponseData == null)
			{
				failAction?.Invoke ();
				return;
			}
			// Only the waiting-for-audit-reason state opens the dialog flow; every other state
			// goes straight to succeessAction.
			if (GetExportStateWS.ResponseData.State == ExportState.WAITING_FOR_AUDIT_REASON)
			{
				await SetAuditReason (token, entryId, ExportReasons, succeessAction, failAction);
			}
			else
			{
				succeessAction ();
			}
		}

		public UpdateMetadataRequest.MetadataChanges GetRwsMetaData(Core.Model.BusinessLayer.Metadata.Metadata metadata)
		{
			// A missing template or a negative ID becomes 0. With ID -1 and no field changes the
			// method returns null; with ID 5 and no field changes it still returns changes
			// carrying templateID 5.
			var templateId = metadata.Fields.TemplateFields == null || metadata.Fields.TemplateFields.ID < 0 ? 0 : metadata.Fields.TemplateFields.ID;
			if (metadata.Fields.FieldChanges == null || metadata.Fields.FieldChanges.Count ==0)
			{
				if (templateId == 0)
					return null;
			}

			return new UpdateMetadataRequest.MetadataChanges ()
			{
				fieldChanges = metadata.Fields.FieldChanges,
				tagChanges = metadata.TagsChange,
				templateID = templateId
			};
		}

		/// <summary>
		/// Latitude is taken from the point's Y and longitude from its X. Any exception is
		/// swallowed and whatever entries were already added are returned.
		/// </summary>
		public Dictionary<string,object> GetRwsGeoLocation(Core.Model.BusinessLayer.Metadata.Metadata metadata)
		{
			var retVal = new Dictionary<string, object> ();
			try
			{
				if (metadata.Properties?.GeometryObject is Point2D)
				{
					if (!(metadata.Properties?.GeometryObject as Point2D).IsEmpty)
					{
						var p2d = metadata.Properties?.GeometryObject as Point2D;
						retVal.Add ("latitude", p2d.P.Y);
						retVal.Add ("longitude", p2d.P.X);
					}
				}
				if (!string.IsNullOrWhiteSpace (metadata.Properties?.GeometryText))
				{
					retVal.Add ("locationDescription", metadata.Properties?.GeometryText);
				}
			}
			catch(Exception)
			{
				//ignored
			}

			return retVal;
		}

		public async Task SetAuditReason(string token, int entryId, Dictionary<int,string> ExportReasons, Action succeessAction,Action failAction)
		{
			// Caller-supplied reasons are used as given; the server is asked only when none were
			// passed in.
			Dictionary <int,string> audits = ExportReasons;
			if (ExportReasons==null)
			{
				var GetEdocInfoWS = new GetEdocInfoWS()
				{
					RequestData = new GetEdocInfoRequest()
					{
						entryId = entryId
					}
				};

				await GetEdocInfoWS.SendAsync();
				if (GetEdocInfoWS.HasError || GetEdocInfoWS.ResponseData == null)
				{
					failAction?.Invoke();
					return;
				}
				var reasons = GetEdocInfoWS.ResponseData.reasons;
				if (reasons!=null && reasons.Count>0)
				{
					audits = new Dictionary<int, string> (reasons.Count);
					foreach (var auditItem in reasons)
					{
						// The server's reasons are keyed by text with a numeric value, so they are
						// inverted into an id-to-text map by parsing each value.
						audits.Add(int.Parse(auditItem.Value.ToString()),auditItem.Key);
					}
				}
			}

			// Cancelling the dialog reports failure and sends nothing to the server.
			var result = await Mvx.IoCProvider.Resolve<IDialogViewPresenter> ().ShowDialogAsync<AuditReasonDialogResult> (new AuditReasonDialogViewModel (audits));
			if (result.IsCanceled)
			{
				failAction?.Invoke();
				return;
			}

			// The chosen reason's key is sent as the id and its text as auditReasonComment; the
			// user's free text goes in reasonComment.
			SetAuditReasonWS SetAuditReasonWS =new SetAuditReasonWS()
			{
				RequestData=new SetAuditReasonParams()
				{
					Token=token,
					auditReasonComment=result.AuditReason.Value,
					auditReasonId=result.AuditReason.Key,
					reasonComment=result.AuditComment
				}
			};
			await SetAuditReasonWS.SendAsync();
			if (SetAuditReasonWS.HasError)
			{
				failAction?.Invoke ();
			}
			else
			{
				succeessAction ();
			}

		}

		/// <summary>
		/// The outcome of polling picks one of three branches: download on success, the
		/// audit-reason flow, or a single re-export.
		/// </summary>
		public async Task<DownloadFileWS> GetExportResult (ExportEntryWS ws, int[] entryIds, ExportType exportType, DocumentFormat format,int pageNum=-1, int compressQuality = 100, Action succeessAction = null, Action failAction = null, bool retry = false, Edoc edoc = null)
		{
			if (!ws.HasError)
			{
				// Item1 is true only for an exported state; Item2 carries either the waiting
				// marker or a failure message.
				var exportStatus =await WaitForExportToComplete (ws.ResponseData,succeessAction,failAction);
				// Once exported then download
				if (exportStatus.Item1)
				{
					var DownloadLinkWS = new GetDownloadLinkWS()
						{
							RequestData = new TokenParameter () {
								Token = ws.ResponseData
							}
						};
					await DownloadLinkWS.SendAsync();
					if (!DownloadLinkWS.HasError)
					{
						succeessAction?.Invoke ();
						return new DownloadFileWS(DownloadLinkWS.ResponseData);
					}
					else
					{
						failAction?.Invoke ();
						return null;
					}
				}
				else if(exportStatus.Item2.Equals("WAITING_FOR_AUDIT_REASON"))
				{
					//Showing reasons to user.
					var exportReasons = edoc?.ExportReasons;
					// Reasons fetched here are stored on the edoc when one was given, so a later
					// pass can skip this request.
					if (exportReasons == null)
					{
						// Reasons are looked up for the first entry id only, even when several
						// entries are being exported.
						var GetEdocInfoWS = new GetEdocInfoWS ()
						{
							RequestData = new GetEdocInfoRequest ()
							{
								entryId = ws.RequestData.EntryIds[0]
							}
						};

						await GetEdocInfoWS.SendAsync ();
						if (GetEdocInfoWS.HasError || GetEdocInfoWS.ResponseData == null)
						{
							failAction ?.Invoke ();
							return null;
						}
						var reasons = GetEdocInfoWS.ResponseData.reasons;
						if (reasons != null && reasons.Count > 0)
						{
							exportReasons = new Dictionary<int, string> (reasons.Count);
							foreach (var auditItem in reasons)
							{
								exportReasons.Add (int.Parse (auditItem.Value.ToString ()), auditItem.Key);
							}
							if (edoc != null)
								edoc.ExportReasons = exportReasons;
						}
					}
					// The dialog receives whatever exportReasons ends up as, including the case
					// where the server returned no reasons.
					var audits = Mvx.IoCProvider.Resolve<IDialogViewPresenter> ().ShowDialogAsync<AuditReasonDialogResult> (new AuditReasonDialogViewModel (exportReasons));
					await audits;
					// The dialog is awaited above, so Result does not block. SetAuditReason
					// awaits the dialog as well.
					if (audits.Result.IsCanceled)
					{
						failAction ?.Invoke ();
						return null;
					}

					var SetAuditReasonWS = new SetAuditReasonWS ()
					{
						RequestData = new SetAuditReasonParams ()
						{
							Token = ws.ResponseData,
							auditReasonComment = audits.Result.AuditReason.Value,
							auditReasonId = audits.Result.AuditReason.Key,
							reasonComment = audits.Result.AuditComment
						}
					};
					await SetAuditReasonWS.SendAsync ();
					if (SetAuditReasonWS.HasError)
					{
						failAction ?.Invoke ();
						return null;
					}
					else
					{
						// After the reason is accepted, the method polls once here and then
						// recurses, which polls again before downloading.
						await WaitForExportToComplete (ws.ResponseData, succeessAction, failAction);
						return await GetExportResult(ws,entryIds,exportType,format,pageNum,compressQuality, succeessAction, failAction, retry, edoc);
					}
				}
				else if (retry == false)
				{
					// A non-exported, non-audit result triggers one fresh export with retry set to
					// true; a second such result falls through to failure. Edoc is not forwarded
					// to that call.
					return await GetExportRequest (entryIds,exportType,format,pageNum,compressQuality, succeessAction, failAction, true);
				}
				else
				{
					failAction ?.Invoke ();
					return null;
				}
			}
			else
			{
				failAction ?.Invoke ();
				return null;
			}
		}

		/// <summary>
		/// Waits 500 ms before each status request. Any state other than exported, failed or
		/// waiting for an audit reason recurses, so polling repeats until one of those states or an
		/// error comes back.
		/// </summary>
		private async Task<Tuple<bool,string>> WaitForExportToComplete(string token,Action successAction, Action failAction)
		{

			// Wait between status calls to prevent over polling
			await Task.Delay (500);
			var wsobj = new GetExportStatusWS ()
				{
					RequestData = new TokenParameter () {
						Token = token
					}
				};
			await wsobj.SendAsync ();
			if (!wsobj.HasError)
			{
				if (wsobj.ResponseData == null)
				{
					failAction ?.Invoke ();
					return new Tuple<bool,string>(false,"");
				}
				else
				{
					switch (wsobj.ResponseData.State)
					{
					case ExportState.EXPORTED:
						return new Tuple<bool,string>(true,"");
					case ExportState.FAILED:

						failAction ?.Invoke ();
						return new Tuple<bool,string>(false,wsobj.ResponseData.FailMsg);
					case ExportState.WAITING_FOR_AUDIT_REASON:
						// This marker string must match the literal that GetExportResult compares
						// Item2 against.
						return new Tuple<bool,string>(false,"WAITING_FOR_AUDIT_REASON");
					default:
						return await WaitForExportToComplete (token, successAction, failAction);
					}
				}
			}
			else
			{
				failAction ?.Invoke ();
				// On a request error the error's message is returned as Item2, after failAction
				// has already run here.
				return new Tuple<bool, string>(false,wsobj.Error.Message);
			}
		}

		/// <summary>
		/// Clearing the map makes every map-based feature check false until RetrieveApiList runs
		/// again.
		/// </summary>
		public void Reset ()
		{
			RwsApiMap = new Dictionary<int, string>();
			IsDoingCisUpload = false;
		}
	}
}
