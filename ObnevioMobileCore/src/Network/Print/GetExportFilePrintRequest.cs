/*
 * Parameters for fetching an export file for printing: document, page, type, token and version,
 * each left at its type default unless set.
 */
using System;
using MvvmCross.Plugin.Network.Rest;
using Obnevio.Mobile.Core.Network.Rest;
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Util;
using Newtonsoft.Json;
using Obnevio.Mobile.Core.Model.DataLayer;

namespace Obnevio.Mobile.Core.Network.Print
{
    public class GetExportFilePrintRequest
	{
		public int DocumentId { get; set; }
		public string PageId { get; set; }
		public int Type { get; set; }
		/// <summary>
		/// Starts at 100 unless a caller assigns another value.
		/// </summary>
		public int CompressionQuality { get; set; } = 100;
		public string Token { get; set; }
		public int Version { get; set; }
	}
}
