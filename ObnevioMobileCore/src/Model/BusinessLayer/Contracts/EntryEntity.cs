/*
 * Defines the EntryType enum and EntryEntity, a SQLite-keyed record for one repository entry that
 * carries its identity, type flags, check-out state, search-hit data, offline and recycle-bin
 * fields. Most members are plain stored properties. The only behaviour is two check-out flags
 * computed from IsCheckedOut and IsOwner, plus two copy methods, Clone and ApplyProperties, which
 * move the same hand-listed subset of properties. Clone builds a new object, while ApplyProperties
 * overwrites an existing one in place. A property added to the class carries over only if it is
 * listed in both methods.
 */
using System;
using Obnevio.Mobile.Core.Network.Listing;
using SQLite;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    /// <summary>
    /// Values are positional, so inserting one mid-list renumbers those after it.
    /// </summary>
    public enum EntryType
    {
        /// <summary>
        /// Entry is the first member, so it has the value 0, and a zero-initialised EntryType field
        /// reads as Entry.
        /// </summary>
        Entry,
        AdvSearchResult,
        RecycleBinItem,
        Print,
        Favorites,
        Tasklist, 
        /// <summary>
        /// Counting from Entry at 0, TagSearchResults is 6. New members appended after it leave
        /// every existing number unchanged.
        /// </summary>
        TagSearchResults
    }

    /// <summary>
    /// Inside this class, the simple name EntryType resolves to the string property declared below,
    /// not to the enum above. Code here that needs the enum must qualify it with its namespace.
    /// </summary>
    public class EntryEntity : IBaseEntryEntity
    {
        /// <summary>
        /// Local row key, separate from the repository's EntryID. It is not auto-incremented.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }

        /// <summary>
        /// Clone and ApplyProperties copy both this and Id, so a copy matches its source on the
        /// repository id as well as on the local key.
        /// </summary>
        public int EntryID { get; set; }

        public string RepositoryID { get; set; }

        public DateTime Created { get; set; }

        public DateTime Modified { get; set; }

        public int ParentID { get; set; }

        public string Name { get; set; }

        public string Extension { get; set; }

        public int ShortcutTgtID { get; set; }

        public int TemplateID { get; set; }

        public string TemplateName { get; set; }

        public int TemplateColor { get; set; }

        public bool HasImage { get; set; }

        public bool HasText { get; set; }

        public bool IsFolder { get; set; }

        public bool IsDocument { get; set; }

        public bool IsShortcut { get; set; }

        public bool IsRecordSeries { get; set; }

        public bool IsRecordFolder { get; set; }

        public bool IsVersioned { get; set; }

        public bool FolderIsVersioned { get; set; }

        public bool CanRead { get; set; }

        public bool HasEdoc { get; set; }

        public bool IsLocked { get; set; }

        public bool IsCheckedOut { get; set; }

        /// <summary>
        /// Derived from IsCheckedOut and IsOwner, which is why neither copy method sets it.
        /// </summary>
        public bool IsCheckedOut_Owner => IsCheckedOut && IsOwner;

        /// <summary>
        /// Like IsCheckedOut_Owner, this is get-only and computed on each read. When IsCheckedOut
        /// is false, both flags are false; when it is true, exactly one of them is true, depending
        /// on IsOwner.
        /// </summary>
        public bool IsCheckedOut_NotOwner => IsCheckedOut && !IsOwner;

        public bool IsOwner { get; set; }

        public bool IsRecycled { get; set; }

        public int VolumeID { get; set; }

        public string VolumeName { get; set; }

        public DateTime LastDate { get; set; }

        public DateTime EdocModifyTime { get; set; }

        public string ETag { get; set; }

        public int FirstHitPageNum { get; set; }

        public string FirstHit { get; set; }

        public string FirstHitContext { get; set; }

        public int HitCount { get; set; }

        public int AnnId { get; set; }

        /// <summary>
        /// Clone and ApplyProperties carry HitType but not HitTypeRaw, so after a copy the two can
        /// disagree.
        /// </summary>
        public MobileHitType HitType { get; set; }

        public HitType HitTypeRaw { get; set; }

        public string SecondRow { get; set; }

        public string ThirdRow { get; set; }

        /// <summary>
        /// Clone leaves this and the other three highlight fields at 0, so a cloned search hit has
        /// no highlight ranges.
        /// </summary>
        public int FirstHighlightStart { get; set; }

        public int FirstHighlightLength { get; set; }

        public int SecondHighlightStart { get; set; }

        public int SecondHighlightLength { get; set; }

        public bool IsOffline { get; set; }

        public bool HasLFImageEdoc { get; set; }

        public string LFImageEdocExtension { get; set; }

        public DateTime OfflineCopiedDate { get; set; }

        /// <summary>
        /// Latitude and Longitude are doubles, so an unset pair reads as 0 and 0. Both are carried
        /// by the copy methods, but GeometryText is not.
        /// </summary>
        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public string GeometryText { get; set; }

        public string WOPIToken { get; set; }

        /// <summary>
        /// DeleteDateString and Deleted are separate properties, and setting one does not update
        /// the other. Both copy methods carry both of them.
        /// </summary>
        public string DeleteDateString { get; set; }

        public string OldParentPath { get; set; }

        /// <summary>
        /// Free-form string, unrelated to the EntryType enum above.
        /// </summary>
        public string EntryType { get; set; }

        public int PageCount { get; set; }

        public DateTime Deleted { get; set; }

        public long FileId { get; set; }

        /// <summary>
        /// ObjectType and FileId are left out of both copy methods. A clone has them at their
        /// defaults, and ApplyProperties leaves the target's values in place.
        /// </summary>
        public RecycleBinObjectType ObjectType { get; set; }

        /// <summary>
        /// Copies only the listed properties. HitTypeRaw, FirstHitContext, SecondRow, ThirdRow, the
        /// highlight ranges, OfflineCopiedDate, GeometryText, FileId and ObjectType stay at their
        /// defaults in the copy. A new property must be added here to be carried over.
        /// </summary>
        public EntryEntity Clone()
        {
            // Each property is copied by plain assignment. Value-typed properties are duplicated,
            // but the copy shares the same instance for any reference-typed property. Because Id
            // is copied too, the clone keys the same local row as the source.
            return new EntryEntity()
            {
                Id = this.Id,
                EntryID = this.EntryID,
                RepositoryID = this.RepositoryID,
                Created = this.Created,
                Modified = this.Modified,
                ParentID = this.ParentID,
                Name = this.Name,
                Extension = this.Extension,
                ShortcutTgtID = this.ShortcutTgtID,
                TemplateColor = this.TemplateColor,
                TemplateID = this.TemplateID,
                TemplateName = this.TemplateName,
                HasImage = this.HasImage,
                HasText = this.HasText,
                IsFolder = this.IsFolder,
                IsDocument = this.IsDocument,
                IsShortcut = this.IsShortcut,
                IsRecordSeries = this.IsRecordSeries,
                IsRecordFolder = this.IsRecordFolder,
                CanRead = this.CanRead,
                HasEdoc = this.HasEdoc,
                IsLocked = this.IsLocked,
                IsCheckedOut = this.IsCheckedOut,
                IsRecycled = this.IsRecycled,
                VolumeID = this.VolumeID,
                VolumeName = this.VolumeName,
                LastDate = this.LastDate,
                ETag = this.ETag,
                EdocModifyTime = this.EdocModifyTime,
                FirstHitPageNum = this.FirstHitPageNum,
                FirstHit = this.FirstHit,
                HitCount = this.HitCount,
                AnnId = this.AnnId,
                HitType = this.HitType,
                IsOffline = this.IsOffline,
                HasLFImageEdoc = this.HasLFImageEdoc,
                LFImageEdocExtension = this.LFImageEdocExtension,
                IsVersioned = this.IsVersioned,
                FolderIsVersioned = this.FolderIsVersioned,
                IsOwner = this.IsOwner,
                Latitude = this.Latitude,
                Longitude = this.Longitude,
                WOPIToken = this.WOPIToken,
                DeleteDateString = this.DeleteDateString,
                OldParentPath = this.OldParentPath,
                EntryType = this.EntryType,
                PageCount = this.PageCount,
                Deleted = this.Deleted
            };
        }

        /// <summary>
        /// Overwrites this instance in place with the same subset Clone copies. Id is included, so
        /// saving this object then targets the source's row. Unlisted properties keep their current
        /// values. A null argument throws.
        /// </summary>
        public void ApplyProperties(EntryEntity entity)
        {
            // A null entity throws at this first read, before any property of this instance has
            // changed, so a null argument cannot leave a half-applied update.
            this.Id = entity.Id;
            this.EntryID = entity.EntryID;
            this.RepositoryID = entity.RepositoryID;
            this.Created = entity.Created;
            this.Modified = entity.Modified;
            this.ParentID = entity.ParentID;
            this.Name = entity.Name;
            this.Extension = entity.Extension;
            this.ShortcutTgtID = entity.ShortcutTgtID;
            this.TemplateID = entity.TemplateID;
            this.TemplateName = entity.TemplateName;
            this.TemplateColor = entity.TemplateColor;
            this.HasImage = entity.HasImage;
            this.HasText = entity.HasText;
            this.IsFolder = entity.IsFolder;
            this.IsDocument = entity.IsDocument;
            this.IsShortcut = entity.IsShortcut;
            this.IsRecordSeries = entity.IsRecordSeries;
            this.IsRecordFolder = entity.IsRecordFolder;
            this.CanRead = entity.CanRead;
            this.HasEdoc = entity.HasEdoc;
            this.IsLocked = entity.IsLocked;
            // Copying both IsCheckedOut and IsOwner (set further down) is what makes the computed
            // check-out flags match the source afterwards. No change notification is raised for
            // them.
            this.IsCheckedOut = entity.IsCheckedOut;
            this.IsRecycled = entity.IsRecycled;
            this.VolumeID = entity.VolumeID;
            this.VolumeName = entity.VolumeName;
            this.LastDate = entity.LastDate;
            this.ETag = entity.ETag;
            this.EdocModifyTime = entity.EdocModifyTime;
            this.FirstHitPageNum = entity.FirstHitPageNum;
            this.FirstHit = entity.FirstHit;
            this.HitCount = entity.HitCount;
            this.AnnId = entity.AnnId;
            // As in Clone, HitTypeRaw is not copied here, so this instance keeps its previous raw
            // hit type next to the new HitType.
            this.HitType = entity.HitType;
            this.IsOffline = entity.IsOffline;
            this.HasLFImageEdoc = entity.HasLFImageEdoc;
            this.LFImageEdocExtension = entity.LFImageEdocExtension;
            this.IsVersioned = entity.IsVersioned;
            this.FolderIsVersioned = entity.FolderIsVersioned;
            this.IsOwner = entity.IsOwner;
            this.Latitude = entity.Latitude;
            this.Longitude = entity.Longitude;
            this.WOPIToken = entity.WOPIToken;
            this.DeleteDateString = entity.DeleteDateString;
            this.OldParentPath = entity.OldParentPath;
            // This is the string property, not the enum; any free-form value is copied unchanged.
            this.EntryType = entity.EntryType;
            this.PageCount = entity.PageCount;
            // The method ends here, so every property not assigned above keeps its earlier value,
            // for example FileId, ObjectType and the highlight ranges. The result is a mix of the
            // source's values and this instance's own.
            this.Deleted = entity.Deleted;
        }
    }
}
