/*
 * Keeps an on-device tree of offline files. Each file's metadata sits in up to three repositories
 * (file rows, document rows, image page rows), and its content sits as files on disk in folders
 * resolved through the MvvmCross file store. Create, copy, move and delete update the rows and the
 * disk files together, and folder operations recurse through child rows. NewFile hands out ids as
 * the highest existing id plus one, and it calls RootDirectoryId, so any create makes sure the
 * root row exists. Touch stamps the last-write time after content changes, and the toast helpers
 * report results through a dialog presenter when one is registered.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Plugin.File;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Gallery;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Core.Model.DataAccessLayer;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Service;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using FileAttributes = Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline.FileAttributes;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Offline
{
    /// <summary>
    /// The user's own offline files, kept on the device: a tree of folders (FileEntity rows with
    /// the Directory attribute) under a root folder, holding documents (one DocumentEntity with
    /// the file's content) and image files (ImageEntity pages). The contents live in the
    /// Documents and Images folders under _Offline; Temp holds files only needed for a moment.
    /// </summary>
    public class OfflineFileManager : IOfflineFileManager
    {
        /// <summary>
        /// The folder in the file store under which Documents, Images, Notes and Temp are all
        /// created.
        /// </summary>
        private const string OfflineFolder = "_Offline";
        /// <summary>
        /// Only the root has ParentId 0, which marks it as having no parent; every other row gets
        /// an id of at least 2.
        /// </summary>
        private const int RootId = 1;

        /// <summary>
        /// Guards the root check-and-create, id allocation and page numbering; the other repository
        /// calls run without it.
        /// </summary>
        private readonly object _lock = new object();
        private readonly OfflineFileRepository _fileRepository = new OfflineFileRepository();
        private readonly OfflineDocumentRepository _documentRepository = new OfflineDocumentRepository();
        private readonly OfflineImageRepository _imageRepository = new OfflineImageRepository();

        /// <summary>
        /// Raised after DeleteFile or DeleteDirectory removes a row: once per row, children
        /// included, and it carries the row as it was before deletion.
        /// </summary>
        public event EventHandler<FileEntity> OfflineFileDeleted;

        /// <summary>
        /// Raised by whoever uploads an offline file to the repository.
        /// </summary>
        public event EventHandler<FileEntity> OfflineFileUploaded;

        /// <summary>
        /// Each read resolves the file store and creates the folder if it is missing, so every
        /// access touches the disk.
        /// </summary>
        public string DocumentFolderFullPath => GetFolder("Documents");

        public string ImageFolderFullPath => GetFolder("Images");

        public string NoteFolderFullPath => GetFolder("Notes");

        public string TempFolderFullPath => GetFolder("Temp");

        /// <summary>
        /// The root folder; it is created the first time it is asked for.
        /// </summary>
        public int RootDirectoryId
        {
            get
            {
                // The check and the save form one step under the lock, so two threads cannot both
                // create the root.
                lock (_lock)
                {
                    if (_fileRepository.GetEntity(RootId) == null)
                    {
                        var now = DateTime.Now;
                        // The root has an empty name. Its Directory attribute is what lets
                        // IsFileDirectory accept it as a parent.
                        _fileRepository.SaveEntity(new FileEntity
                        {
                            Id = RootId,
                            ParentId = 0,
                            Name = string.Empty,
                            FullName = string.Empty,
                            Exists = true,
                            Type = FileType.Folder,
                            Attributes = FileAttributes.Directory,
                            CreationTime = now,
                            CreationTimeUtc = now.ToUniversalTime(),
                            LastAccessTime = now,
                            LastAccessTimeUtc = now.ToUniversalTime(),
                            LastWriteTime = now,
                            LastWriteTimeUtc = now.ToUniversalTime(),
                            LastWriteTimeString = now.ToString("g")
                        });
                    }
                    return RootId;
                }
            }
        }

        #region Queries

        public FileEntity GetFile(int fileId)
        {
            return _fileRepository.GetEntity(fileId);
        }

        public List<FileEntity> GetFiles(int parentId)
        {
            return _fileRepository.GetFiles(parentId);
        }

        public List<FileEntity> GetFiles()
        {
            // Uses RootId directly, so listing the root's children never creates the root row.
            return GetFiles(RootId);
        }

        public FileEntity GetParent(int fileId)
        {
            var file = GetFile(fileId);
            // Both the root, whose ParentId is 0, and an unknown id give null.
            return file == null || file.ParentId == 0 ? null : GetFile(file.ParentId);
        }

        public DocumentEntity GetDocument(int fileId)
        {
            return _documentRepository.GetDocument(fileId);
        }

        public List<ImageEntity> GetImages(int fileId)
        {
            return _imageRepository.GetImages(fileId);
        }

        public bool IsFileDirectory(int fileId)
        {
            var file = GetFile(fileId);
            // The folder test reads the attribute, not Type; CreateDirectory and the root set
            // both.
            return file != null && file.Attributes.HasFlag(FileAttributes.Directory);
        }

        public bool IsFileDocument(int fileId)
        {
            // For an unknown id the null Type compares unequal, so the result is false.
            return GetFile(fileId)?.Type == FileType.Document;
        }

        public bool IsFileImage(int fileId)
        {
            return GetFile(fileId)?.Type == FileType.Image;
        }

        /// <summary>
        /// name when no file of parentId has it (compared without case), else "name (2)",
        /// "name (3)" … before the extension of a file name.
        /// </summary>
        public string GetSuggestedName(int parentId, string name, bool isDirectory = false)
        {
            // Names already used under parentId, compared by ordinal rules ignoring case. A null
            // name counts as empty, and a null list as no names.
            var taken = new HashSet<string>((GetFiles(parentId) ?? new List<FileEntity>()).Select(f => f.Name ?? string.Empty), StringComparer.OrdinalIgnoreCase);
            if (!taken.Contains(name))
            {
                return name;
            }

            // Example: with "scan.pdf" and "scan (2).pdf" taken, the loop tries "scan (2).pdf" and
            // then returns "scan (3).pdf". Folder names keep their dots, so "v1.2" becomes "v1.2
            // (2)". The loop always ends because the set of taken names is finite.
            string stem = isDirectory ? name : Path.GetFileNameWithoutExtension(name);
            string extension = isDirectory ? string.Empty : Path.GetExtension(name);
            for (int i = 2; ; i++)
            {
                string candidate = string.Format("{0} ({1}){2}", stem, i, extension);
                if (!taken.Contains(candidate))
                {
                    return candidate;
                }
            }
        }

        /// <summary>
        /// A folder can take an item when it is a folder and is neither the item nor inside it.
        /// </summary>
        public bool CanMoveOrCopy(int childId, int parentId)
        {
            if (childId == parentId || !IsFileDirectory(parentId))
            {
                return false;
            }
            // Walks from the target up to the root; if any ancestor is the item, the target lies
            // inside it. Example: moving 5 into 9 where 9's parent is 7 and 7's parent is 5 stops
            // at 7 and returns false.
            var current = GetFile(parentId);
            while (current != null && current.ParentId != 0)
            {
                if (current.ParentId == childId)
                {
                    return false;
                }
                current = GetFile(current.ParentId);
            }
            return true;
        }

        #endregion

        #region Create

        public FileEntity CreateDirectory(int parentId, string name)
        {
            // An unknown or non-folder parent gives null, and nothing is saved.
            if (!IsFileDirectory(parentId))
            {
                return null;
            }
            // The name is first made unique among its siblings, so "New" may become "New (2)".
            var entity = NewFile(parentId, GetSuggestedName(parentId, name, true), FileType.Folder);
            entity.Attributes = FileAttributes.Directory;
            _fileRepository.SaveEntity(entity);
            return entity;
        }

        /// <summary>
        /// Copies the electronic document's local file (a path of the app's file store) into the
        /// documents folder as a new file of parentId.
        /// </summary>
        public FileEntity CreateDocumentFile(int parentId, string name, Edoc edoc)
        {
            var fileStore = Mvx.IoCProvider.Resolve<IMvxFileStore>();
            // Returns null when the document, its local file or the target folder is missing.
            if (edoc == null || string.IsNullOrEmpty(edoc.LocalLocation) || !fileStore.Exists(edoc.LocalLocation) || !IsFileDirectory(parentId))
            {
                return null;
            }

            // The extension comes from Filename, or from the local path when Filename is null,
            // without its dot.
            string extension = Path.GetExtension(edoc.Filename ?? edoc.LocalLocation)?.TrimStart('.');
            // Example: name "report" with Filename "a.PDF" gives "report.PDF"; name "Report.pdf"
            // already ends in ".PDF" when case is ignored, so it stays as it is.
            string fileName = string.IsNullOrEmpty(extension) || name.EndsWith("." + extension, StringComparison.OrdinalIgnoreCase) ? name : name + "." + extension;
            var entity = NewFile(parentId, GetSuggestedName(parentId, fileName, false), FileType.Document);
            entity.Extension = extension;

            // The disk name is the id plus the extension, such as 12.pdf, so renaming never
            // touches the disk. This holds only while ids stay unique.
            string path = Path.Combine(DocumentFolderFullPath, entity.Id + (string.IsNullOrEmpty(extension) ? string.Empty : "." + extension));
            // The copy happens before any row is saved, so a failed copy leaves no rows behind.
            // The id from NewFile counts as taken only once the row below is saved.
            System.IO.File.Copy(fileStore.NativePath(edoc.LocalLocation), path, true);

            _fileRepository.SaveEntity(entity);
            // The document row shares the file row's id, which is how GetDocument(fileId) finds
            // it.
            _documentRepository.SaveEntity(new DocumentEntity
            {
                Id = entity.Id,
                FileId = entity.Id,
                Name = entity.Name,
                FullName = entity.FullName,
                Extension = extension,
                Type = edoc.MimeType,
                FullPath = path,
                CreationTime = entity.CreationTime,
                CreationTimeUtc = entity.CreationTimeUtc
            });
            return entity;
        }

        public async Task<FileEntity> CreateImageFileWithImagesAsync(int parentId, string name, IList<IProcessedImage> images)
        {
            if (!IsFileDirectory(parentId))
            {
                return null;
            }
            var entity = NewFile(parentId, GetSuggestedName(parentId, name, false), FileType.Image);
            // The row is saved before the pages are added, because AddImage checks IsFileImage
            // against the saved row.
            _fileRepository.SaveEntity(entity);
            foreach (var image in images ?? new List<IProcessedImage>())
            {
                // Pages are added one at a time in list order, so page numbers follow that order.
                // An image whose bytes cannot be read is skipped without stopping the loop, and
                // the file is returned either way.
                await AddImageAsync(entity.Id, image);
            }
            return entity;
        }

        #endregion

        #region Images

        /// <summary>
        /// Stores data as the next page of the image file.
        /// </summary>
        public bool AddImage(int fileId, IProcessedImage image, byte[] data)
        {
            // Fails when there are no bytes or the file is not an image file.
            if (data == null || !IsFileImage(fileId))
            {
                return false;
            }

            lock (_lock)
            {
                // The next page is the highest existing page plus one: pages 1, 2 and 4 give 5,
                // and no pages give 1. Gaps left by removed pages are not filled.
                int pageNumber = (GetImages(fileId)?.Select(i => i.PageNumber).DefaultIfEmpty(0).Max() ?? 0) + 1;
                // The GUID means a page number reused after a removal never overwrites an older
                // file. The file always gets the .jpg extension, whatever its content type.
                string path = Path.Combine(ImageFolderFullPath, string.Format("{0}_{1}_{2}.jpg", fileId, pageNumber, Guid.NewGuid().ToString("N")));
                System.IO.File.WriteAllBytes(path, data);

                // Only a NewDocumentImage supplies a name, type, orientation and location. Other
                // images get the name of their file location and the defaults.
                var newImage = image as NewDocumentImage;
                var entity = new ImageEntity
                {
                    FileId = fileId,
                    PageNumber = pageNumber,
                    Name = newImage?.FileName ?? Path.GetFileName(image?.FileLocation ?? path),
                    Type = newImage?.ContentType ?? "image/jpeg",
                    FullPath = path,
                    Orientation = newImage?.Orientation ?? ImageOrientation.Up,
                    Latitude = newImage?.Latitude,
                    Longitude = newImage?.Longitude
                };
                _imageRepository.SaveEntity(entity);
                Touch(fileId);
                return true;
            }
        }

        /// <summary>
        /// Stores the processed image (or the image file as it is when it cannot be processed).
        /// </summary>
        public async Task<bool> AddImageAsync(int fileId, IProcessedImage image)
        {
            // The bytes are fetched before AddImage checks the target, so a request may be
            // processed even when the add then fails.
            var data = await GetImageBytesAsync(image);
            return AddImage(fileId, image, data);
        }

        public bool RemoveImage(int imageId)
        {
            var image = _imageRepository.GetEntity(imageId);
            if (image == null)
            {
                return false;
            }
            // The disk file is removed before the row, and the remaining pages keep their numbers.
            DeleteFile(image.FullPath);
            _imageRepository.DeleteEntity(imageId);
            Touch(image.FileId);
            return true;
        }

        public bool RemoveAllImages(int fileId)
        {
            foreach (var image in GetImages(fileId) ?? new List<ImageEntity>())
            {
                DeleteFile(image.FullPath);
            }
            _imageRepository.DeleteImages(fileId);
            // Returns true even for an unknown file or one with no pages.
            Touch(fileId);
            return true;
        }

        public Task RemoveImageFromDiskAsync(IProcessedImage image)
        {
            // Runs on the thread pool. A null image gives a null path, which DeleteFile ignores.
            return Task.Run(() => DeleteFile(image?.FileLocation));
        }

        public async Task<bool> UpdateImageContentAsync(int imageId, IProcessedImage image)
        {
            var entity = _imageRepository.GetEntity(imageId);
            // The bytes are fetched even when the row is missing; both results are checked
            // afterwards.
            var data = await GetImageBytesAsync(image);
            if (entity == null || data == null)
            {
                return false;
            }
            // Overwrites the page at the same path, so the row needs no change beyond the Touch.
            WriteFile(entity.FullPath, data);
            Touch(entity.FileId);
            return true;
        }

        public bool UpdateImageProperty(int imageId, IProcessedImage image)
        {
            var entity = _imageRepository.GetEntity(imageId);
            if (entity == null)
            {
                return false;
            }
            // Only a NewDocumentImage changes properties; any other image just resaves the row and
            // touches the file.
            if (image is NewDocumentImage newImage)
            {
                // Keeps the old name when the new one is null, but replaces orientation and
                // coordinates even with null.
                entity.Name = newImage.FileName ?? entity.Name;
                entity.Orientation = newImage.Orientation;
                entity.Latitude = newImage.Latitude;
                entity.Longitude = newImage.Longitude;
            }
            _imageRepository.SaveEntity(entity);
            Touch(entity.FileId);
            return true;
        }

        /// <summary>
        /// Makes a PDF of the image file's pages, in page order, in the temp folder; returns its
        /// path, or null when the file has no pages.
        /// </summary>
        public async Task<string> ConvertImageFileToPdfAsync(int fileId, Compression compression = Compression.None, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            var file = GetFile(fileId);
            var images = GetImages(fileId);
            if (file == null || images == null || images.Count == 0)
            {
                return null;
            }
            // Sorting by page number keeps the order right even with gaps. Each page passes its
            // path and orientation.
            var pages = images.OrderBy(i => i.PageNumber).Select(i => Tuple.Create(i.FullPath, i.Orientation)).ToList();
            // The PDF is named after the file name without its extension, so two files with the
            // same name share one temp path.
            return await Mvx.IoCProvider.Resolve<IPdfUtil>().ConvertImagesToPdf(GetTempFilePath(Path.GetFileNameWithoutExtension(file.Name), "pdf"), pages, compression, progress, cancellationToken);
        }

        #endregion

        #region Documents

        /// <summary>
        /// Replaces the document's content with the file at path.
        /// </summary>
        public bool UpdateDocumentContent(int fileId, string path)
        {
            var document = GetDocument(fileId);
            // Fails on an unknown document or a missing source file.
            if (document == null || string.IsNullOrEmpty(path) || !System.IO.File.Exists(path))
            {
                return false;
            }
            // Copying a file onto itself would fail, so a path equal to the document's own path
            // only touches the file. The document keeps its own path and extension even if the new
            // file's extension differs.
            if (!string.Equals(Path.GetFullPath(path), Path.GetFullPath(document.FullPath), StringComparison.Ordinal))
            {
                System.IO.File.Copy(path, document.FullPath, true);
            }
            Touch(fileId);
            return true;
        }

        #endregion

        #region Move, copy, rename, delete

        public bool RenameFile(int fileId, string name)
        {
            var file = GetFile(fileId);
            // Reading RootDirectoryId also creates the root if it is missing, and the root cannot
            // be renamed. The new name is not made unique, so siblings may end up sharing a name.
            if (file == null || string.IsNullOrWhiteSpace(name) || fileId == RootDirectoryId)
            {
                return false;
            }
            file.Name = name;
            // Disk paths are built from the id, so only the rows change.
            file.FullName = name;
            _fileRepository.SaveEntity(file);
            var document = GetDocument(fileId);
            if (document != null)
            {
                document.Name = name;
                document.FullName = name;
                _documentRepository.SaveEntity(document);
            }
            Touch(fileId);
            return true;
        }

        public bool MoveFile(int fileId, int parentId)
        {
            var file = GetFile(fileId);
            if (file == null || !CanMoveOrCopy(fileId, parentId))
            {
                return false;
            }
            // A move into the current parent succeeds without renaming.
            if (file.ParentId == parentId)
            {
                return true;
            }
            // The name is made unique in the new folder: moving "a.txt" into a folder that holds
            // "A.txt" gives "a (2).txt".
            file.Name = GetSuggestedName(parentId, file.Name, file.Attributes.HasFlag(FileAttributes.Directory));
            file.FullName = file.Name;
            file.ParentId = parentId;
            _fileRepository.SaveEntity(file);
            return true;
        }

        public bool MoveFiles(IEnumerable<int> fileIds, int parentId)
        {
            bool all = true;
            foreach (var id in fileIds ?? Enumerable.Empty<int>())
            {
                // &= does not short-circuit, so every id is tried and the result is true only if
                // all moves succeed. A null list gives true.
                all &= MoveFile(id, parentId);
            }
            return all;
        }

        public bool CopyFile(int fileId, int parentId)
        {
            var file = GetFile(fileId);
            if (file == null || !CanMoveOrCopy(fileId, parentId))
            {
                return false;
            }
            // Folders go to CopyDirectory, which calls back here for each child.
            if (file.Attributes.HasFlag(FileAttributes.Directory))
            {
                return CopyDirectory(fileId, parentId);
            }

            // The copy gets the next id, and its disk files are named from that id.
            var copy = NewFile(parentId, GetSuggestedName(parentId, file.Name, false), file.Type);
            copy.Extension = file.Extension;
            _fileRepository.SaveEntity(copy);

            var document = GetDocument(fileId);
            if (document != null)
            {
                // The disk file keeps the original's extension under the new id.
                string path = Path.Combine(DocumentFolderFullPath, copy.Id + Path.GetExtension(document.FullPath));
                System.IO.File.Copy(document.FullPath, path, true);
                _documentRepository.SaveEntity(new DocumentEntity
                {
                    Id = copy.Id,
                    FileId = copy.Id,
                    Name = copy.Name,
                    FullName = copy.FullName,
                    Extension = document.Extension,
                    Type = document.Type,
                    FullPath = path,
                    CreationTime = copy.CreationTime,
                    CreationTimeUtc = copy.CreationTimeUtc,
                    Latitude = document.Latitude,
                    Longitude = document.Longitude
                });
            }

            // Pages keep their page numbers but get new GUID paths, so the copy shares no disk
            // file with the original.
            foreach (var image in GetImages(fileId) ?? new List<ImageEntity>())
            {
                string path = Path.Combine(ImageFolderFullPath, string.Format("{0}_{1}_{2}.jpg", copy.Id, image.PageNumber, Guid.NewGuid().ToString("N")));
                System.IO.File.Copy(image.FullPath, path, true);
                _imageRepository.SaveEntity(new ImageEntity
                {
                    FileId = copy.Id,
                    PageNumber = image.PageNumber,
                    Name = image.Name,
                    Type = image.Type,
                    FullPath = path,
                    Orientation = image.Orientation,
                    Latitude = image.Latitude,
                    Longitude = image.Longitude
                });
            }
            return true;
        }

        /// <summary>
        /// Copies the folder and everything in it.
        /// </summary>
        public bool CopyDirectory(int fileId, int parentId)
        {
            var folder = GetFile(fileId);
            if (folder == null || !folder.Attributes.HasFlag(FileAttributes.Directory) || !CanMoveOrCopy(fileId, parentId))
            {
                return false;
            }
            // CreateDirectory makes the name unique, so copying "Photos" into its own parent gives
            // "Photos (2)".
            var copy = CreateDirectory(parentId, folder.Name);
            if (copy == null)
            {
                return false;
            }
            bool all = true;
            // CanMoveOrCopy rules out copying into the folder itself or anything inside it, so the
            // new folder is never among the children listed here.
            foreach (var child in GetFiles(fileId) ?? new List<FileEntity>())
            {
                // Each child is copied even after a failure; the result is true only if all copies
                // succeed.
                all &= CopyFile(child.Id, copy.Id);
            }
            return all;
        }

        public bool CopyFiles(IEnumerable<int> fileIds, int parentId)
        {
            bool all = true;
            foreach (var id in fileIds ?? Enumerable.Empty<int>())
            {
                all &= CopyFile(id, parentId);
            }
            return all;
        }

        /// <summary>
        /// Deletes a file with its content, or a folder with everything in it. The root folder is
        /// never deleted.
        /// </summary>
        public bool DeleteFile(int fileId)
        {
            var file = GetFile(fileId);
            // Unknown ids and the root are refused.
            if (file == null || fileId == RootId)
            {
                return false;
            }
            if (file.Attributes.HasFlag(FileAttributes.Directory))
            {
                return DeleteDirectory(fileId);
            }

            var document = GetDocument(fileId);
            if (document != null)
            {
                // This is the string overload, which deletes the disk file at that path; the int
                // overload deletes rows.
                DeleteFile(document.FullPath);
                _documentRepository.DeleteDocument(fileId);
            }
            foreach (var image in GetImages(fileId) ?? new List<ImageEntity>())
            {
                DeleteFile(image.FullPath);
            }
            // Page rows are deleted in one call, even when the file has none.
            _imageRepository.DeleteImages(fileId);
            _fileRepository.DeleteEntity(fileId);
            // Listeners see the event only after the file's rows and disk files are gone.
            OfflineFileDeleted?.Invoke(this, file);
            return true;
        }

        public bool DeleteDirectory(int fileId)
        {
            var folder = GetFile(fileId);
            if (folder == null || fileId == RootId || !folder.Attributes.HasFlag(FileAttributes.Directory))
            {
                return false;
            }
            // Children are deleted depth-first before the folder's row. A child that fails is
            // ignored, and the folder row is removed anyway.
            foreach (var child in GetFiles(fileId) ?? new List<FileEntity>())
            {
                DeleteFile(child.Id);
            }
            _fileRepository.DeleteEntity(fileId);
            OfflineFileDeleted?.Invoke(this, folder);
            return true;
        }

        public bool DeleteFiles(IEnumerable<int> fileIds)
        {
            bool all = true;
            foreach (var id in fileIds ?? Enumerable.Empty<int>())
            {
                all &= DeleteFile(id);
            }
            return all;
        }

        #endregion

        #region Files on disk

        /// <summary>
        /// A path in the temp folder for name (with extension, when given); the folder exists.
        /// </summary>
        public string GetTempFilePath(string name, string extension = null)
        {
            // An extension of "pdf" or ".pdf" both give "name.pdf".
            string fileName = string.IsNullOrEmpty(extension) ? name : name + "." + extension.TrimStart('.');
            return Path.Combine(TempFolderFullPath, fileName);
        }

        /// <summary>
        /// Copies the file into the temp folder and returns the copy's path; null when the file
        /// does not exist.
        /// </summary>
        public string CopyToTempFolder(string fromPath)
        {
            if (string.IsNullOrEmpty(fromPath) || !System.IO.File.Exists(fromPath))
            {
                return null;
            }
            // The copy keeps the source's file name, so an earlier temp file with the same name is
            // overwritten.
            string path = GetTempFilePath(Path.GetFileName(fromPath));
            // When the source already is this temp path, the copy is skipped, because File.Copy
            // onto itself would fail.
            if (!string.Equals(Path.GetFullPath(fromPath), Path.GetFullPath(path), StringComparison.Ordinal))
            {
                System.IO.File.Copy(fromPath, path, true);
            }
            return path;
        }

        public byte[] ReadFile(string path)
        {
            // Returns null for an empty path or a missing file.
            return !string.IsNullOrEmpty(path) && System.IO.File.Exists(path) ? System.IO.File.ReadAllBytes(path) : null;
        }

        public void WriteFile(string path, byte[] bytes)
        {
            // Creates the parent folder first. Null bytes write an empty file.
            var folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            System.IO.File.WriteAllBytes(path, bytes ?? new byte[0]);
        }

        public void DeleteFile(string path)
        {
            // A null, empty or missing path does nothing.
            if (!string.IsNullOrEmpty(path) && System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }
        }

        #endregion

        #region Toasts

        public void ShowCopyToast(int count)
        {
            // A count of 1 gets the singular text; any other count, including 0, is formatted into
            // the plural text.
            ShowToast(count == 1 ? Strings.MSG_ITEM_HAS_BEEN_COPIED : string.Format(Strings.MSG_ITEMS_HAS_BEEN_COPIED_FORMATTER, count), ToastType.Default, ToastDuration.Short);
        }

        public void ShowMoveToast(int count)
        {
            ShowToast(count == 1 ? Strings.MSG_ITEM_HAS_BEEN_MOVED : string.Format(Strings.MSG_ITEMS_HAS_BEEN_MOVED_FORMATTER, count), ToastType.Default, ToastDuration.Short);
        }

        public void ShowDeleteToast(int count)
        {
            ShowToast(count == 1 ? Strings.MSG_ITEM_HAS_BEEN_DELETED : string.Format(Strings.MSG_ITEMS_HAS_BEEN_DELETED_FORMATTER, count), ToastType.Default, ToastDuration.Short);
        }

        public void ShowCreateDirectoryToast(string name)
        {
            ShowToast(string.Format("{0}: {1}", Strings.UI_CREATED, name), ToastType.Default, ToastDuration.Short);
        }

        public void ShowCreateDocumentToast(string name)
        {
            ShowToast(string.Format("{0}: {1}", Strings.UI_CREATED, name), ToastType.Default, ToastDuration.Short);
        }

        public void ShowSaveToast(string name)
        {
            ShowToast(string.Format("{0}: {1}", Strings.MSG_DOCUMENT_HAS_BEEN_SAVED, name), ToastType.Default, ToastDuration.Short);
        }

        public void ShowToast(string text, ToastType type, ToastDuration duration = ToastDuration.Long)
        {
            // With no presenter registered, the toast is dropped without any error.
            if (Mvx.IoCProvider.CanResolve<IDialogViewPresenter>())
            {
                Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowToast(text, type, duration);
            }
        }

        #endregion

        #region Helpers

        private static string GetFolder(string name)
        {
            var fileStore = Mvx.IoCProvider.Resolve<IMvxFileStore>();
            // The relative path inside the store is turned into a native path so that System.IO
            // can use it.
            string relative = fileStore.PathCombine(OfflineFolder, name);
            fileStore.EnsureFolderExists(relative);
            return fileStore.NativePath(relative);
        }

        /// <summary>
        /// A new (not yet saved) file row of parentId with the next free id.
        /// </summary>
        private FileEntity NewFile(int parentId, string name, FileType type)
        {
            lock (_lock)
            {
                // Example: rows with ids 1, 2 and 7 give 8. Reading RootDirectoryId makes sure the
                // root exists and keeps the id at 2 or more. It takes _lock again, which is
                // allowed because C# locks are reentrant on the same thread.
                int id = Math.Max(RootDirectoryId, _fileRepository.GetEntities().Select(f => f.Id).DefaultIfEmpty(RootId).Max()) + 1;
                var now = DateTime.Now;
                return new FileEntity
                {
                    Id = id,
                    ParentId = parentId,
                    Name = name,
                    FullName = name,
                    Extension = Path.GetExtension(name)?.TrimStart('.'),
                    Exists = true,
                    Type = type,
                    CreationTime = now,
                    CreationTimeUtc = now.ToUniversalTime(),
                    LastAccessTime = now,
                    LastAccessTimeUtc = now.ToUniversalTime(),
                    LastWriteTime = now,
                    LastWriteTimeUtc = now.ToUniversalTime(),
                    LastWriteTimeString = now.ToString("g")
                };
            }
        }

        /// <summary>
        /// Records that the file changed now.
        /// </summary>
        private void Touch(int fileId)
        {
            // Unknown ids are ignored.
            var file = GetFile(fileId);
            if (file == null)
            {
                return;
            }
            var now = DateTime.Now;
            file.LastWriteTime = now;
            file.LastWriteTimeUtc = now.ToUniversalTime();
            file.LastWriteTimeString = now.ToString("g");
            _fileRepository.SaveEntity(file);
        }

        private static async Task<byte[]> GetImageBytesAsync(IProcessedImage image)
        {
            if (image == null)
            {
                return null;
            }
            // The processing service is used only when the image is a processing request and a
            // service is registered. A null result falls back to reading the file from its
            // location.
            if (image is IImageProcessingRequest request && Mvx.IoCProvider.CanResolve<IImageProcessingService>())
            {
                var processed = await Mvx.IoCProvider.Resolve<IImageProcessingService>().GetProcessedImageAsync(request);
                if (processed != null)
                {
                    return processed;
                }
            }
            return !string.IsNullOrEmpty(image.FileLocation) && System.IO.File.Exists(image.FileLocation)
                ? System.IO.File.ReadAllBytes(image.FileLocation)
                : null;
        }

        #endregion
    }
}
