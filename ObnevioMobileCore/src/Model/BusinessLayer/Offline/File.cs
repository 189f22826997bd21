/*
 * Wraps an offline FileEntity and derives display facts from it: directory, image, document and
 * briefcase flags, plus a small icon file name. Each constructor fills LastWriteTimeString by
 * resolving IDateTimeUtil from the MvvmCross IoC container, so that service must be registered
 * before any File is built.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline;
using Obnevio.Mobile.Core.Util;
using MvvmCross;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Offline
{
	public class File : BaseEntry<FileEntity>
	{
		/// <summary>
		/// Attributes is a bit mask, so a directory that carries other attribute bits is still
		/// detected.
		/// </summary>
		public bool IsDirectory => (Entity.Attributes & FileAttributes.Directory) == FileAttributes.Directory;

		public bool IsImageFile => Entity.Type == FileType.Image;

		public bool IsDocumentFile => Entity.Type == FileType.Document;

		public bool IsBriefCaseFile => Entity.Type == FileType.BriefCase;

		public File(FileEntity entity)
		{
			Entity = entity;
			Entity.LastWriteTimeString = Mvx.IoCProvider.Resolve<IDateTimeUtil>().FormatDateTime(entity.LastWriteTime);
		}

		/// <summary>
		/// The copy builds a new FileEntity field by field instead of sharing the source entity,
		/// and it reformats the write time rather than copying the old string. A null file or a
		/// null entity leaves Entity unset.
		/// </summary>
		public File(File file)
		{
			if (file != null && file.Entity != null)
			{
				Entity = new FileEntity
				{
					Id = file.Entity.Id,
					ParentId = file.Entity.ParentId,
					EntryID = file.Entity.EntryID,
					Name = file.Entity.Name,
					FullName = file.Entity.FullName,
					Extension = file.Entity.Extension,
					Exists = file.Entity.Exists,
					Type = file.Entity.Type,
					Attributes = file.Entity.Attributes,
					CreationTime = file.Entity.CreationTime,
					CreationTimeUtc = file.Entity.CreationTimeUtc,
					LastAccessTime = file.Entity.LastAccessTime,
					LastAccessTimeUtc = file.Entity.LastAccessTimeUtc,
					LastWriteTime = file.Entity.LastWriteTime,
					LastWriteTimeUtc = file.Entity.LastWriteTimeUtc,
					LastWriteTimeString = Mvx.IoCProvider.Resolve<IDateTimeUtil>().FormatDateTime(file.Entity.LastWriteTime)
				};
			}
		}

		/// <summary>
		/// Directories always get "folder.png". A blank extension gets a generic icon, and any
		/// other extension "pdf" becomes "pdf_32x32.png".
		/// </summary>
		public string SmallIconImage
		{
			get
			{
				if (IsDirectory)
					return "folder.png";
				else
					return (string.IsNullOrWhiteSpace(Entity.Extension) ? "smallDoc_11.png" : string.Format("{0}_32x32.png", Entity.Extension));
			}
		}
	}
}
