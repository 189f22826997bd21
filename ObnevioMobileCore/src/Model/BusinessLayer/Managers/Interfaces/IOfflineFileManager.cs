using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Gallery;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces
{
    /// <summary>
    /// Contract for the local offline file tree. It holds directories, document files that share
    /// edocs, and image files with thumbnails, all addressed by integer file ids.
    /// </summary>
    public interface IOfflineFileManager
    {
        /// <summary>
        /// Path to folder stroing documents
        /// </summary>
        string DocumentFolderFullPath { get; }

        /// <summary>
        /// Path to image folder
        /// </summary>
        string ImageFolderFullPath { get; }

        /// <summary>
        /// Path to note folder
        /// </summary>
        string NoteFolderFullPath { get; }

        /// <summary>
        /// Root of the offline file directory
        /// </summary>
        int RootDirectoryId { get; }

        /// <summary>
        /// Path to temp folder
        /// </summary>
        string TempFolderFullPath { get; }

        /// <summary>
        /// ok file after it's deleted
        /// </summary>
        event System.EventHandler<FileEntity> OfflineFileDeleted;

        /// <summary>
        /// Raised after an offline file has been uploaded.
        /// </summary>
        event System.EventHandler<FileEntity> OfflineFileUploaded;

        /// <summary>
        /// Copy given file into file structure and add this addtional information
        /// </summary>
        /// <param name="fileId">id of the image file</param>
        /// <param name="image">processed image of the added image file</param>
        /// <param name="data">binary of the image to add</param>
        /// <returns>success?</returns>
        bool AddImage(int fileId, IProcessedImage image, byte[] data);

        /// <summary>
        /// Copy given file into file structure and add this addtional information, asynchronous
        /// </summary>
        /// <param name="fileId">id of the image file</param>
        /// <param name="image">processed image of the added image file</param>
        /// <returns>success?</returns>
        Task<bool> AddImageAsync(int fileId, IProcessedImage image);

        /// <summary>
        /// Check whether a move or copy is valid from the child to the parent
        /// </summary>
        /// <param name="childId">the file to be move/copy</param>
        /// <param name="parentId">the destination directory</param>
        /// <returns>valid?</returns>
        bool CanMoveOrCopy(int childId, int parentId);

        /// <summary>
        /// Convert an image file with zero or many images into a single pdf, returns path for created temp pdf
        /// </summary>
        /// <param name="fileId">id of the image file containing images to convert</param>
        /// <param name="compression">compression level , defaulted as none</param>
        /// <param name="progress">progress reporter</param>
        /// <param name="cancellationToken">cancel token</param>
        /// <returns>task for converting</returns>
        Task<string> ConvertImageFileToPdfAsync(int fileId, Compression compression = Compression.None, IProgress<float> progress = null, CancellationToken cancellationToken = default);

        /// <summary>
        /// Copy a directory into new directory
        /// </summary>
        /// <param name="fileId">the source directory</param>
        /// <param name="parentId">parent where this copied directory should be reside</param>
        /// <returns>Success?</returns>
        bool CopyDirectory(int fileId, int parentId);

        /// <summary>
        /// Copy source file to a different or same parent location with a different name
        /// </summary>
        /// <param name="fileId">source file id</param>
        /// <param name="parentId">destination id</param>
        /// <returns>Success?</returns>
        bool CopyFile(int fileId, int parentId);

        /// <summary>
        /// Copy multiple offline files to one location, with new name
        /// </summary>
        /// <param name="fileIds">fileIds of the files to be copied</param>
        /// <param name="parentId">id of the folder all files will be copied to</param>
        /// <returns>whether the copy is done successfully</returns>
        bool CopyFiles(IEnumerable<int> fileIds, int parentId);

        /// <summary>
        /// Copy any path into temp folder for image compression
        /// </summary>
        /// <param name="fromPath">path to the original file</param>
        /// <returns>path to copied file, empty string if not succeeded</returns>
        string CopyToTempFolder(string fromPath);

        /// <summary>
        /// Create a new directory
        /// </summary>
        /// <param name="parentId">id of the folder in which the directory will be created</param>
        /// <param name="name">name of the directory</param>
        /// <returns>created file entity</returns>
        FileEntity CreateDirectory(int parentId, string name);

        /// <summary>
        /// Create a new document file with a exsting edoc, may share one existing edoc
        /// </summary>
        /// <param name="parentId">id of the folder in which the directory will be created</param>
        /// <param name="name">name of the directory</param>
        /// <param name="edoc">edoc of the document</param>
        /// <returns>created document file entity</returns>
        FileEntity CreateDocumentFile(int parentId, string name, Edoc edoc);

        /// <summary>
        ///  Create a new image file, generates thumbnail for this file, asynchronous
        /// </summary>
        /// <param name="parentId">id of the folder in which the img will be created</param>
        /// <param name="name">name of the img file</param>
        /// <param name="images">list of iamges in this image file</param>
        /// <returns>created image file entity</returns>
        Task<FileEntity> CreateImageFileWithImagesAsync(int parentId, string name, IList<IProcessedImage> images);

        /// <summary>
        /// Delete the directory and all its subcontents
        /// </summary>
        /// <param name="fileId">id of directory to delete</param>
        /// <returns>Success?</returns>
        bool DeleteDirectory(int fileId);

        /// <summary>
        ///Delete the file, if it's directory it would delete everything with it, also delete thumbnail if it's image file
        /// If it's document file, not calling UpgradeUsage will cause edoc cleaning up invalid because it will still refrence it
        /// This upgrade is not done in this function because I want to give control of wether there's extra things that needs to be done
        /// after this delete file. for example: at restoring file structure in SQL error would need to reset everything so UpgradeUsage can be skip
        /// to speed up resetting process
        /// </summary>
        /// <param name="fileId">id of file to delete</param>
        /// <returns>deleted</returns>
        bool DeleteFile(int fileId);

        /// <summary>
        /// Delete file on disk
        /// </summary>
        /// <param name="path">path to the file to be deleted</param>
        void DeleteFile(string path);

        /// <summary>
        /// Delete multiple files
        /// </summary>
        /// <param name="fileIds">fileIds of the files to be deleted</param>
        /// <returns>whether files are successfully deleted</returns>
        bool DeleteFiles(IEnumerable<int> fileIds);

        /// <summary>
        /// Get the offline document of given id
        /// </summary>
        /// <param name="fileId">id of file to get</param>
        /// <returns>file with its information</returns>
        DocumentEntity GetDocument(int fileId);

        /// <summary>
        /// Get file of given id
        /// </summary>
        /// <param name="fileId">id of file to get</param>
        /// <returns>file with its information</returns>
        FileEntity GetFile(int fileId);

        /// <summary>
        /// Get all files within the parent directory
        /// </summary>
        /// <param name="parentId">id of the directory</param>
        /// <returns>a list of files</returns>
        List<FileEntity> GetFiles(int parentId);

        /// <summary>
        /// Get all files within the root directory
        /// </summary>
        /// <returns>a list of files</returns>
        List<FileEntity> GetFiles();

        /// <summary>
        /// Given image file, obtain its content of images
        /// JSON deserialized broken sharedInstance, therefore it couldn't be Enumerable<Image>
        /// because it will be deserialized as Eumerable but will be List<Image> after serialized
        /// creating broken sharedInstance.
        /// </summary>
        /// <param name="fileId">id of the file</param>
        /// <returns>images</returns>
        List<ImageEntity> GetImages(int fileId);

        /// <summary>
        /// Get the parent directory of this file, remains itself if it's root
        /// </summary>
        /// <param name="fileId">id of a file</param>
        /// <returns>parent</returns>
        FileEntity GetParent(int fileId);

        /// <summary>
        /// Generate suggested name for new, copying or move in a directory
        /// </summary>
        /// <param name="parentId">id id the parent directory</param>
        /// <param name="name">the preferred name</param>
        /// <param name="isDirectory">Is a directory is created?</param>
        /// <returns>suggested name for the create, copy or move</returns>
        string GetSuggestedName(int parentId, string name, bool isDirectory = false);

        /// <summary>
        /// Generate a temporary path corresponding to the current time stamp with specified name
        /// </summary>
        /// <param name="name">name of the file, separated with '.', appended with nothing</param>
        /// <param name="extension">extension of the file defaulted to empty</param>
        /// <returns>a path</returns>
        string GetTempFilePath(string name, string extension = null);

        /// <summary>
        /// Division of file to directory
        /// </summary>
        /// <param name="fileId">id of file</param>
        /// <returns>isDirectory?</returns>
        bool IsFileDirectory(int fileId);

        /// <summary>
        /// Division of file to document
        /// </summary>
        /// <param name="fileId">id of file</param>
        /// <returns>Is document file?</returns>
        bool IsFileDocument(int fileId);

        /// <summary>
        /// Division of file to image
        /// </summary>
        /// <param name="fileId">id of file</param>
        /// <returns>Is image file?</returns>
        bool IsFileImage(int fileId);

        /// <summary>
        /// Move a offline file to a different parent.
        /// </summary>
        /// <param name="fileId">source file id</param>
        /// <param name="parentId">destination id, could be same</param>
        /// <returns>Success?</returns>
        bool MoveFile(int fileId, int parentId);

        /// <summary>
        /// Move multiple offline files to one directory
        /// </summary>
        /// <param name="fileIds">fileIds of the files to moved</param>
        /// <param name="parentId">id of the folder all files will be moved to</param>
        /// <returns>whether the move is done successfully</returns>
        bool MoveFiles(IEnumerable<int> fileIds, int parentId);

        /// <summary>
        /// Read target file in byte
        /// </summary>
        /// <param name="path">file to read</param>
        /// <returns>bytes</returns>
        byte[] ReadFile(string path);

        /// <summary>
        /// Remove all the images in this file
        /// </summary>
        /// <param name="fileId">id file</param>
        /// <returns>Success?</returns>
        bool RemoveAllImages(int fileId);

        /// <summary>
        ///Remove an image file from the containing image file, also delete the corresponding image(s)
        /// </summary>
        /// <param name="imageId">id of the existing image file to remove</param>
        /// <returns>If removed?</returns>
        bool RemoveImage(int imageId);

        /// <summary>
        /// remove image in the give exisiting file
        /// </summary>
        /// <param name="image">image to remove from disk</param>
        /// <returns>task for removing image from disk</returns>
        Task RemoveImageFromDiskAsync(IProcessedImage image);

        /// <summary>
        /// Rename the file
        /// </summary>
        /// <param name="fileId">id of corresponding file</param>
        /// <param name="name">new name of the file</param>
        /// <returns>Success?</returns>
        bool RenameFile(int fileId, string name);

        /// <summary>
        /// Show copy success toast with counts
        /// </summary>
        /// <param name="count">number of files copied</param>
        void ShowCopyToast(int count);

        /// <summary>
        /// Show create directory success toast
        /// </summary>
        /// <param name="name">directory name</param>
        void ShowCreateDirectoryToast(string name);

        /// <summary>
        /// Show create document file success toast
        /// </summary>
        /// <param name="name">document file name</param>
        void ShowCreateDocumentToast(string name);

        /// <summary>
        /// Show delete success toast with counts
        /// </summary>
        /// <param name="count">number of files deleted</param>
        void ShowDeleteToast(int count);

        /// <summary>
        /// Show move success toast with counts
        /// </summary>
        /// <param name="count">number of files moved</param>
        void ShowMoveToast(int count);

        /// <summary>
        /// Show save toast specificly
        /// </summary>
        void ShowSaveToast(string name);

        /// <summary>
        /// Show toast
        /// </summary>
        /// <param name="text">toast text</param>
        /// <param name="type">toast type</param>
        /// <param name="duration">toast duration</param>
        void ShowToast(string text, ToastType type, ToastDuration duration = ToastDuration.Long);

        /// <summary>
        /// Update a document file content with the one in path
        /// </summary>
        /// <param name="fileId">id of document file to update</param>
        /// <param name="path">path of content</param>
        /// <returns>copied</returns>
        bool UpdateDocumentContent(int fileId, string path);

        /// <summary>
        /// Replace a image with new content
        /// </summary>
        /// <param name="imageId">id of the image to replace</param>
        /// <param name="image">the image to get updated data for replacing</param>
        /// <returns>task of replacing this image</returns>
        Task<bool> UpdateImageContentAsync(int imageId, IProcessedImage image);

        /// <summary>
        /// Update image property with the meta we provide
        /// </summary>
        /// <param name="imageId">id of the image</param>
        /// <param name="image">the image to get updated data for replacing</param>
        /// <returns>Success?</returns>
        bool UpdateImageProperty(int imageId, IProcessedImage image);

        /// <summary>
        /// Write a file with the input bytes
        /// </summary>
        /// <param name="path">path to write new file</param>
        /// <param name="bytes">content</param>
        void WriteFile(string path, byte[] bytes);
    }
}
