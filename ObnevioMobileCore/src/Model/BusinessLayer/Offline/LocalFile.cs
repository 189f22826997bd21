/*
 * Links a local file entity with its offline File and offline Entry.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Offline
{
	public class LocalFile : BaseEntry<LocalFileEntity>
	{
		public File OfflineFile { get; set; }

		public Entry OfflineEntry { get; set; }
	}
}
