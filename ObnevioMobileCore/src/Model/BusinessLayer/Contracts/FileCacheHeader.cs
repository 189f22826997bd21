/*
 * Records each cached file: the entry and page it belongs to, its kind, where it lives locally,
 * whether it is encrypted, and when it was fetched and last used. FileCacheType tags each record
 * and is stored as a column.
 */
using System;
using SQLite;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    /// <summary>
    /// sqlite-net stores enum values as integers by default, so member order matters: Document is 0
    /// and FormsCompletion is 23. Inserting a member before Tile would make rows stored as 7 read
    /// back as the new member.
    /// </summary>
    public enum FileCacheType
    {
        Document,
        ImageThumbnail,
        EntryThumbnail,
        Thumbnail,
        FormThumbnail,
        Normal,
        Image,
        Tile,
        Bitmap,
        Stamp,
        Edoc,
        Print,
        Plain,
        Upload,
        CheckOut,
        Temp,
        Unfiled,
        Offline,
        OfflineEdoc,
        OfflineForm,
        OfflineTask,
        OfflineFormAttachment,
        FormAttachment,
        FormsCompletion
    };

    public class FileCacheHeader : IEntity
    {
        [PrimaryKey]
        public int Id
        {
            get; set;
        }

        public int EntryId
        {
            get; set;
        }

        public int PageId
        {
            get; set;
        }

        public FileCacheType Type
        {
            get; set;
        }

        public string Parameter
        {
            get; set;
        }

        public string LocalPath
        {
            get; set;
        }

        public bool IsSavedOnExternalDrive
        {
            get; set;
        }

        public DateTime WhenDownloadedUtc
        {
            get; set;
        }

        public DateTime WhenLastAccessedUtc
        {
            get; set;
        }

        public bool IsEncrypted
        {
            get; set;
        }
    }
}
