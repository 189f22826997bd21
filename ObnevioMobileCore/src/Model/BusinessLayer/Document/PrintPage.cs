/*
 * Fetches one printable rendition of a document page into the file cache and reports progress,
 * success and failure through the three Action callbacks, each of which receives this instance.
 * Download chooses between a single LFMS print export and the RWS chain. The RWS chain runs
 * export, then audit-reason check, then status polling, then download link, then file download,
 * then a rename to the extension Type implies. FilePath or Error is assigned before the matching
 * callback runs, so handlers can read it.
 */
using System;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Edoc;
using Obnevio.Mobile.Core.Network.Print;
using Obnevio.Mobile.Core.Operation;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Document
{
	public class PrintPage
	{
		public int DocumentId { get; private set; }
		public string PageId { get; private set; }
		public int PageNum { get; private set; }
		public string Watermark { get; set; }
		public string Name { get; set; }

		public string FilePath { get; private set; }
		public Error Error { get; private set; }
		public Action<PrintPage> DownloadSuccessAction { get; set; }
		public Action<PrintPage> DownloadFailAction { get; set; }
		public Action<PrintPage, float> DownloadProgressAction { get; set; }
		public int Type { get; set; }

		public int CompressionQuality { get; set; }

		public string Token { get; set; }

		/// <summary>
		/// Updated only when a progress event reports a non-zero total, so both stay 0 while the
		/// size is unknown.
		/// </summary>
		public long TotalBytes = 0;
		public long BytesReceived = 0;

		/// <summary>
		/// Builds a new request on each read. Page "p7", empty watermark, type 2 and quality 100
		/// give the key "pageId=p7&amp;watermark=&amp;type=2&amp;compress=100"; PageNum and Token
		/// are not part of the key.
		/// </summary>
		public FileCacheRequest NewRequest
		{
			get
			{
				return new FileCacheRequest(DocumentId, FileCacheType.Print,
						$"pageId={PageId}&watermark={Watermark}&type={Type}&compress={CompressionQuality}");
			}
		}

		/// <summary>
		/// Watermark defaults to empty and quality to 100; Type stays 0 and Token null until the
		/// caller sets them.
		/// </summary>
		public PrintPage(int docId, string pageId, int pageNum)
		{
			DocumentId = docId;
			PageId = pageId;
			PageNum = pageNum;
			Watermark = string.Empty;
			CompressionQuality = 100;

		}

		public void Download()
		{
			if (MvvmCross.Mvx.IoCProvider.Resolve<IRwsManager>().ShouldDownloadFileFromS3)
			{
				StartRWSExport();
			}
			else
			{
				StartLFMSExport();
			}
		}

		/// <summary>
		/// A single request carries page id, type, quality and token, with alerts suppressed. The
		/// progress handler is attached before the request is handed to the file cache manager.
		/// </summary>
		public void StartLFMSExport()
		{
			var http = new GetExportFilePrintWS()
			{
				RequestData = new GetExportFilePrintRequest()
				{
					DocumentId = DocumentId,
					PageId = PageId,
					Type = Type,
					CompressionQuality = CompressionQuality,
					Token = Token
				},
				ShouldShowAlert = false
			};
			http.DownloadProgressChanged += HandleDownloadProgressChanged;

			var req = NewRequest;
			req.HttpRequest = http;
			MvvmCross.Mvx.IoCProvider.Resolve<IFileCacheManager>().RequestFile(req, (result) =>
			{
				FilePath = result.Path;
				DownloadSuccessAction?.Invoke(this);
			}, (err) =>
			{
				Error = err;
				DownloadFailAction?.Invoke(this);
			}, null, true);
		}

		/// <summary>
		/// Type selects the export kind. Any other Type value sends an empty ExportEntryRequest,
		/// and Watermark and Token are not sent on this path.
		/// </summary>
		public void StartRWSExport()
		{
			ExportEntryRequest json = new ExportEntryRequest();

			if (Type == (int)PrintType.TIFF)//images
			{
				json = new ExportEntryRequest()
				{
					EntryIds = new int[] { DocumentId },
					ExportType = ExportType.IMAGE,
					Formats = new int[1],
					Pages = PageNum > 0 ? new string[] { PageNum.ToString() } : null,
					CompressionQuality = CompressionQuality
				};
			}
			else if (Type == (int)PrintType.Text)//text
			{
				json = new ExportEntryRequest()
				{
					EntryIds = new int[] { DocumentId },
					ExportType = ExportType.TEXT,
					Formats = new int[] { (int)DocumentFormat.DOCUMENT_FORMAT_UTF8_TEXT },
					CompressionQuality = CompressionQuality
				};
			}
			else if (Type == (int)PrintType.PDF)//pdf
			{
				json = new ExportEntryRequest()
				{
					EntryIds = new int[] { DocumentId },
					ExportType = ExportType.IMAGE,
					Formats = new int[] { (int)DocumentFormat.DOCUMENT_FORMAT_PDF },
					CompressionQuality = CompressionQuality
				};
			}

			ExportEntryWS http = new ExportEntryWS()
			{
				RequestData = json
			};

			http.AddResponseCallback<string>(res =>
			{
				if (!res.HasError)
				{
					// On success the export token goes on to polling. The failure path calls
					// DownloadFailAction without assigning Error.
					MvvmCross.Mvx.IoCProvider.Resolve<IRwsManager>().SetAuditReasonIfRequired(res.ResponseData, DocumentId, null, () => 
					{
						WaitForExportToComplete(res.ResponseData);
					}, () => 
					{
						DownloadFailAction?.Invoke(this);
					});
				}
				else
				{
					Error = res.Error;
					DownloadFailAction?.Invoke(this);
				}
			});

			http.Send();
		}

		/// <summary>
		/// Any state other than EXPORTED or FAILED sends another status request at once. Polling
		/// therefore continues until the server reports one of those states or a request errors.
		/// </summary>
		private void WaitForExportToComplete(string token)
		{
			var http = new GetExportStatusWS()
			{
				RequestData = new TokenParameter()
				{
					Token = token
				}
			};

			http.AddResponseCallback<ExportStatus>(res =>
			{
				if (!res.HasError)
				{
					switch (res.ResponseData.State)
					{
						case ExportState.EXPORTED:
							StartDownload(token);
							break;
						case ExportState.FAILED:
							Error = new Error(res.ResponseData.FailMsg);
							DownloadFailAction?.Invoke(this);
							break;
						default:
							WaitForExportToComplete(token);
							break;
					}
				}
				else
				{
					Error = res.Error;
					DownloadFailAction?.Invoke(this);
				}
			});

			http.Send();
		}

		public void StartDownload(string token)
		{
			var http = new GetDownloadLinkWS()
			{
				RequestData = new TokenParameter()
				{
					Token = token
				}
			};

			// A failed link request reports failure; otherwise a download is created from
			// ResponseData.
			http.AddResponseCallback<string>(re =>
			{
				if (re.HasError)
				{
					Error = re.Error;
					DownloadFailAction?.Invoke(this);
					return;
				}

				var download = new DownloadFileWS(re.ResponseData);
				download.DownloadProgressChanged += HandleDownloadProgressChanged;

				var req = NewRequest;
				req.HttpRequest = download;
				MvvmCross.Mvx.IoCProvider.Resolve<IFileCacheManager>().RequestFile(req, (result) =>
				{
					// The rename happens before FilePath is set, so the success callback sees the
					// final path.
					result.Path = ReplaceExtension(result.Path);
					FilePath = result.Path;
					DownloadSuccessAction?.Invoke(this);
				}, (err) =>
				{
					Error = err;
					DownloadFailAction?.Invoke(this);
				}, null, true);
			});

			http.Send();
		}

		/// <summary>
		/// TIFF maps to .tiff, Text to .txt, and every other Type to .pdf, compared without case.
		/// With PDF, "abc.bin" is moved in the secure store to "abc.pdf", and a path with no
		/// extension gets ".pdf" appended.
		/// </summary>
		private string ReplaceExtension(string path)
		{
			string ext = Type == (int)PrintType.TIFF ? ".tiff" : (Type == (int)PrintType.Text ? ".txt" : ".pdf");
			var oldExt = System.IO.Path.GetExtension(path);
			if (!oldExt.Equals(ext, StringComparison.OrdinalIgnoreCase))
			{
				var newPath = string.IsNullOrEmpty(oldExt) ? path + ext : path.Replace(oldExt, ext);
				MvvmCross.Mvx.IoCProvider.Resolve<ISecureFileStore>().TryMove(MvvmCross.Mvx.IoCProvider.Resolve<ISecureFileStore>().NativePath(path), MvvmCross.Mvx.IoCProvider.Resolve<ISecureFileStore>().NativePath(newPath), true);
				return newPath;
			}

			return path;
		}

		/// <summary>
		/// Reports 0 while the total is unknown; 512 of 2048 bytes gives 0.25. The callback runs on
		/// every event.
		/// </summary>
		void HandleDownloadProgressChanged(DownloadProgressChangedEventArgs e)
		{
			float progress = 0;
			if (e.TotalBytesToReceive != 0L)
			{
				TotalBytes = e.TotalBytesToReceive;
				BytesReceived = e.BytesReceived;
				progress = (float)BytesReceived / TotalBytes;
			}

			DownloadProgressAction?.Invoke(this, progress);
		}
	}
}
