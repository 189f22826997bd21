/*
 * Builds and maintains a Firebase App Indexing index of the app's offline content: offline
 * documents, uploaded files, offline form instances and offline processes. Init initializes
 * Firebase from string resources and clears the existing index when that succeeds. It then
 * collects one indexable per item from the offline managers into a list, pushes the list as a
 * single update, and subscribes to the managers' add and remove events. Each item is keyed by a
 * URL whose shape depends on its kind, and removal rebuilds that same URL, so the two formats must
 * stay identical. Firebase initialization is retried lazily before later index calls while it has
 * not succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Firebase.AppIndexing;
using Firebase;
using Android.Gms.Tasks;
using Obnevio.Mobile.Core.Util;
using Firebase.AppIndexing.Builders;
using Android.Content.Res;
using Android.Provider;
using Android.Net;
using Android.Graphics;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Droid.Util.Converters;
using MvvmCross;

namespace Obnevio.Mobile.Droid.Util
{
    using Context = Android.Content.Context;
    public class AppIndexUtil : BaseAppIndexUtil
    {
        private static AppIndexUtil _instance;
        /// <summary>
        /// Returns one shared instance, created on first access.
        /// </summary>
        public static AppIndexUtil Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AppIndexUtil();
                }
                return _instance;
            }
        }
        private class OnSuccessListener : Java.Lang.Object, IOnSuccessListener
        {
            public void OnSuccess(Java.Lang.Object result)
            {
            }
        }

        /// <summary>
        /// Update failures are only printed as a stack trace; nothing is retried.
        /// </summary>
        private class OnFailureListener : Java.Lang.Object, IOnFailureListener
        {
            public void OnFailure(Java.Lang.Exception e)
            {
                e.PrintStackTrace();
            }
        }
        private Context _context;
        /// <summary>
        /// Resolved once from the MvvmCross Android globals, so the MvvmCross IoC container must be
        /// set up before the first index call.
        /// </summary>
        private Context Context
        {
            get
            {
                if (_context == null)
                {
                    _context = Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.IMvxAndroidGlobals>().ApplicationContext;
                }
                return _context;
            }
        }
        /// <summary>
        /// True only after InitializeApp has returned without throwing; the index methods check it
        /// and retry initialization while it is false.
        /// </summary>
        private bool _firebaseInitialized;

        private void InitFirebaseApp()
        {
            try
            {
                string apiKey = Context.Resources.GetString(Resource.String.FirebaseApplicationApiKey);
                string applicationId = Context.Resources.GetString(Resource.String.FirebaseApplicationId);
                // The options carry only the application id and API key read from string
                // resources.
                var options = new FirebaseOptions.Builder()
                    .SetApplicationId(Context.Resources.GetString(Resource.String.FirebaseApplicationId))
                    .SetApiKey(Context.Resources.GetString(Resource.String.FirebaseApplicationApiKey))
                    .Build();

                FirebaseApp.InitializeApp(Context, options);

                // Set after InitializeApp, so a throw leaves the flag false and later index calls
                // try initialization again.
                _firebaseInitialized = true;
            }
            catch (Exception e)
            {
                var s = e.Message; //For now, do nothing for firebase app initialization.
            }
        }
        /// <summary>
        /// Batch collected during Init and sent as one update; the event handlers index single
        /// items instead.
        /// </summary>
        private List<IIndexable> _searchableItem;
        public override void Init()
        {
            // Resetting the flag first makes the check below reflect only this initialization
            // attempt.
            _firebaseInitialized = false;

            InitFirebaseApp(); 
            
            // The index is cleared only when Firebase came up, so the collected items replace
            // everything indexed before.
            if (_firebaseInitialized)
            {
                //start a new indexing
                FirebaseAppIndex.Instance.RemoveAll();
            }

            _searchableItem = new List<IIndexable>();

            InitializedAllOfflineEntries();

            InitializedAllUploads();

            InitializeAllOfflineForms();

            InitializeAllOfflineProcesses();

            // If Firebase did not initialize above, this call tries once more before sending.
            AddOrUpdateIndex(_searchableItem);

            // Subscriptions come after the initial batch, so existing items are covered by the
            // batch and later changes by the handlers.
            Mvx.IoCProvider.Resolve<IOfflineManager>().OfflineDocumentAdded += Instance_OfflineDocumentAdded;
            Mvx.IoCProvider.Resolve<IOfflineManager>().OfflineDocumentRemoved += Instance_OfflineDocumentRemoved;

            Mvx.IoCProvider.Resolve<IOfflineFileManager>().OfflineFileUploaded += Instance_OfflineFileUploaded;
            Mvx.IoCProvider.Resolve<IOfflineFileManager>().OfflineFileDeleted += Instance_OfflineFileDeleted;

            Mvx.IoCProvider.Resolve<IOfflineFormManager>().OnOfflineFormInstanceAdd += Instance_OfflineFormInstanceAdded;
            Mvx.IoCProvider.Resolve<IOfflineFormManager>().OfflineFormInstanceRemoved += Instance_OfflineFormInstanceRemoved;

            Mvx.IoCProvider.Resolve<IOfflineFormManager>().OfflineFormAdded += Instance_OfflineProcessAdd;
            Mvx.IoCProvider.Resolve<IOfflineFormManager>().OfflineFormRemoved += Instance_OfflineProcessRemoved;
        }

        private void InitializedAllOfflineEntries()
        {
            // Entries are grouped under string keys; every entry in every group becomes one
            // indexable.
            IDictionary<string, List<OfflineEntry>> allOfflineEntries = Mvx.IoCProvider.Resolve<IOfflineManager>().GetAllOfflineEntries();
            foreach (KeyValuePair<string, List<OfflineEntry>> keyValuePair in allOfflineEntries)
            {
                foreach (OfflineEntry offlineEntry in keyValuePair.Value)
                {
                    IIndexable indexable = GetEntryItem(offlineEntry);
                    _searchableItem.Add(indexable);
                }
            }
        }
        private void InitializedAllUploads()
        {
            // Folders among these files also push their direct children straight to the index
            // while their own item joins the batch (see GetOfflineItem).
            List<FileEntity> files = Mvx.IoCProvider.Resolve<IOfflineFileManager>().GetFiles();

            foreach (FileEntity fileEntity in files)
            {
                IIndexable indexable = GetOfflineItem(fileEntity);
                _searchableItem.Add(indexable);
            }
        }
        /// <summary>
        /// Keeps the AppIndex up-to-date with all offline form instances.
        /// </summary>
        private void InitializeAllOfflineForms()
        {
            var allOfflineFormInstances = Mvx.IoCProvider.Resolve<IOfflineFormManager>().GetAllOfflineFormInstances();
            foreach (FormInstanceEntity formInstanceEntity in allOfflineFormInstances)
            {
                IIndexable offlineFormItem = GetOfflineFormItem(formInstanceEntity);
                _searchableItem.Add(offlineFormItem);
            }
        }
        /// <summary>
        /// Keeps the AppIndex up-to-date with all offline processes.
        /// </summary>
        private void InitializeAllOfflineProcesses()
        {
            var allOfflineForms = Mvx.IoCProvider.Resolve<IOfflineFormManager>().GetOfflineForms(true);
            foreach (var offlineForm in allOfflineForms)
            {
                IIndexable offlineProcessItem = GetOfflineProcessItem(offlineForm);
                _searchableItem.Add(offlineProcessItem);
            }
        }
        private IIndexable GetEntryItem(OfflineEntry offlineEntry)
        {
            // The full Entry is always fetched because its small icon is needed even when the
            // offline entry carries its own Entity, which takes priority for name and ids.
            Entry entry = Mvx.IoCProvider.Resolve<IOfflineManager>().GetEntry(offlineEntry.RepositoryId, offlineEntry.EntryId);
            EntryEntity entity = offlineEntry.Entity ?? entry.Entity;

            DigitalDocumentBuilder digitalDocumentBuilder = Indexables.NoteDigitalDocumentBuilder();
            digitalDocumentBuilder.SetName(entity.Name);

            // Fallback image: the converted icon path as an asset URL, with its leading slash
            // trimmed so it follows the asset root directly.
            string icon = "file:///android_asset/" + AndroidEntryIconConverter.ConvertPath(entry.SmallIconImage).TrimStart('/');
            // The MediaStore content URI is used when conversion returns one; a null result
            // selects the asset URL.
            digitalDocumentBuilder.SetImage(convertFileToContentUri(entry.SmallIconImage) ?? icon);
            // Repository id and entry id are joined with an underscore; RemoveEntry builds the
            // same Document URL for removal.
            digitalDocumentBuilder.SetUrl("lfmobile://AppIndex/Document/" + entity.RepositoryID + "_" + entity.EntryID.ToString());

            string itemDescription = GetEntryItemDescription(offlineEntry);
            // Page text is appended only when the offline copy has any, so documents without it
            // are indexed by description alone.
            if (!string.IsNullOrEmpty(offlineEntry.AllPagesText))
            {
                itemDescription = itemDescription + " " + GetEntryItemContent(offlineEntry);
            }

            digitalDocumentBuilder.SetText(itemDescription);
            return digitalDocumentBuilder.Build();
        }
        /// <summary>
        /// Decodes the icon from the app's assets into a Bitmap and inserts it into the MediaStore
        /// images collection with no title or description. Returns the resulting content URI
        /// string, or null when MediaStore does not store it. A new image is inserted on every
        /// call.
        /// </summary>
        protected string convertFileToContentUri(string url)
        {
            var resolver = Context.ContentResolver;
            // Asset paths are relative, so the converted icon path loses its leading slash before
            // Open.
            using (var sourceStream = Android.App.Application.Context.Assets.Open(AndroidEntryIconConverter.ConvertPath(url).TrimStart('/')))
            {
                Bitmap b = BitmapFactory.DecodeStream(sourceStream);
                var path = MediaStore.Images.Media.InsertImage(resolver, b, null, null);
                return path;
            }
        }
        /// <summary>
        /// Uploaded files are keyed by entry id alone, matching the URL Instance_OfflineFileDeleted
        /// removes.
        /// </summary>
        private IIndexable GetOfflineItem(FileEntity e)
        {
            
            DigitalDocumentBuilder digitalDocumentBuilder = Indexables.NoteDigitalDocumentBuilder();
            digitalDocumentBuilder.SetName(e.Name);
            
            digitalDocumentBuilder.SetUrl("lfmobile://AppIndex/Uploaded/" + e.EntryID.ToString());

            string itemDescription = GetOfflineItemDescription(e);
            // Text is set only for a non-empty description; otherwise the item has just a name and
            // URL.
            if (!string.IsNullOrEmpty(itemDescription))
            {
                digitalDocumentBuilder.SetText(itemDescription);
            }

            // A folder's direct children are indexed right away through AddUpload, which calls
            // back into this method, so nested folders are walked recursively while the folder's
            // own item is returned to the caller.
            if (e.Type == Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline.FileType.Folder)
            {
                //if it is a folder, add all the file entity directly under it into the array as well.
                List<FileEntity> fileEntities = Mvx.IoCProvider.Resolve<IOfflineFileManager>().GetFiles(e.EntryID);
                foreach (FileEntity entity in fileEntities)
                {
                    AddUpload(entity);
                }
            }
            return digitalDocumentBuilder.Build();
        }

        private IIndexable GetOfflineProcessItem(OfflineFormEntity e)
        {
            DigitalDocumentBuilder digitalDocumentBuilder = Indexables.NoteDigitalDocumentBuilder();
            digitalDocumentBuilder.SetName(e.DisplayName);
            digitalDocumentBuilder.SetUrl("lfmobile://AppIndex/OfflineProcess/" + e.Id.ToString());
            // Every process gets the same label text from the core index helper, so processes
            // differ only by display name and URL.
            digitalDocumentBuilder.SetText(Obnevio.Mobile.Core.Util.BaseIndexUtil._formLabel);
            return digitalDocumentBuilder.Build();
        }
        /// <summary>
        /// Gets a Firebase index item that represents an offline form.
        /// </summary>
        /// <param name="instance">An offline form instance.</param>
        /// <returns>Returns a Firebase index item that represents an offline form.</returns>
        private IIndexable GetOfflineFormItem(FormInstanceEntity instance)
        {
            // An instance without its own display name is named after its parent offline form.
            var name = instance.DisplayName != null ? instance.DisplayName : instance.OfflineForm.DisplayName;
            // Unlike the other kinds, form instances use the general digital document builder
            // rather than the note builder.
            DigitalDocumentBuilder digitalDocumentBuilder = Indexables.DigitalDocumentBuilder();
            digitalDocumentBuilder.SetName(name);
            digitalDocumentBuilder.SetUrl("lfmobile://AppIndex/OfflineForm/" + instance.Id.ToString());
            // The text joins two strings produced by the core base class with a space.
            digitalDocumentBuilder.SetText(getContentDescription(instance) + " " + GetIndexStringFromOfflineCreatedForms(instance));
            return digitalDocumentBuilder.Build();
        }
        private void Instance_OfflineFileUploaded(object sender, FileEntity e)
        {
            AddUpload(e);
        }
        private void Instance_OfflineDocumentAdded(object sender, OfflineEntry e)
        {
            // add an item in AppIndex
            IIndexable item = GetEntryItem(e);
            AddOrUpdateIndex(item);
        }

        /// <summary>
        /// Adds an item to the AppIndex when an offline form is added.
        /// </summary>
        /// <param name="sender">Object that invoked the event.</param>
        /// <param name="e">Offline form instance that was added.</param>
        private void Instance_OfflineFormInstanceAdded(object sender, FormInstanceEntity e)
        {
            // Any exception while building or sending the item is swallowed, so indexing never
            // throws back into the form manager's event.
            try
            {
                IIndexable item = GetOfflineFormItem(e);
                AddOrUpdateIndex(item);
            }
            catch (Exception)
            {
            }
        }

        private void Instance_OfflineProcessAdd(object sender, OfflineFormEntity e)
        {
            // add an item in AppIndex
            IIndexable item = GetOfflineProcessItem(e);
            AddOrUpdateIndex(item);
        }

        private void AddUpload(FileEntity e)
        {
            // add an item in AppIndex
            IIndexable item = GetOfflineItem(e);
            AddOrUpdateIndex(item);
        }
        /// <summary>
        /// Single-item overload that wraps the item in a one-element array and otherwise behaves
        /// like the list overload.
        /// </summary>
        private void AddOrUpdateIndex(IIndexable item)
        {
            try
            {
                // Initialization runs again only while it has not yet succeeded; the update is
                // attempted even if this retry fails, and any throw is caught below.
                if (!_firebaseInitialized)
                {
                    InitFirebaseApp();
                }

                // Update inserts new URLs and replaces items with an existing URL; it completes
                // asynchronously, so only the listeners see the outcome.
                Task addUpdateTask = FirebaseAppIndex.Instance.Update(new IIndexable[] { item });
                addUpdateTask.AddOnFailureListener(new OnFailureListener());
                addUpdateTask.AddOnSuccessListener(new OnSuccessListener());
            }
            catch (Exception)
            {
                //Do nothing.
            }
        }
        private void AddOrUpdateIndex(List<IIndexable> items)
        {
            try
            {
                if (!_firebaseInitialized)
                {
                    InitFirebaseApp();
                }

                // The whole list is sent in one Update call.
                Task addUpdateTask = FirebaseAppIndex.Instance.Update(items.ToArray());
                addUpdateTask.AddOnFailureListener(new OnFailureListener());
                addUpdateTask.AddOnSuccessListener(new OnSuccessListener());
            }
            catch (Exception)
            {
                //Do nothing.
            }
        }
        ////////////////////Removes the file////////////////////////////////////////
        private void Instance_OfflineFileDeleted(object sender, FileEntity e)
        {
            // Uploaded files are removed by entry id alone; nothing here walks a folder's
            // children.
            RemoveIndex("lfmobile://AppIndex/Uploaded/" + e.EntryID.ToString());
        }

        private void Instance_OfflineDocumentRemoved(object sender, Entry e)
        {
            RemoveEntry(e);
        }

        private void Instance_OfflineFormInstanceRemoved(object sender, FormInstanceEntity e)
        {
            RemoveIndex("lfmobile://AppIndex/OfflineForm/" + e.Id.ToString());
        }

        private void Instance_OfflineProcessRemoved(object sender, OfflineFormEntity e)
        {
            RemoveIndex("lfmobile://AppIndex/OfflineProcess/" + e.Id.ToString());
        }
        /// <summary>
        /// Folders are walked recursively through their offline sub-entries, and only non-folder
        /// entries have a Document URL removed; the folder itself gets no removal call.
        /// </summary>
        private void RemoveEntry(Entry e)
        {
            if (e.Entity.IsFolder)
            {
                var subEntries = Mvx.IoCProvider.Resolve<IOfflineManager>().GetSubEntries(e.Entity.EntryID);
                foreach (Entry subEntry in subEntries)
                {
                    RemoveEntry(subEntry);
                }
            }
            else
            {
                // Must match the URL built in GetEntryItem: repository id, underscore, entry id.
                RemoveIndex("lfmobile://AppIndex/Document/" + e.Entity.RepositoryID + "_" + e.Entity.EntryID.ToString());
            }
        }
        /// <summary>
        /// Public entry point for removing one item by its URL; it retries Firebase initialization
        /// first like the update methods, but has no exception handling of its own.
        /// </summary>
        public void RemoveIndex(string itemUrl)
        {
            if (!_firebaseInitialized)
            {
                InitFirebaseApp();
            }

            FirebaseAppIndex.Instance.Remove(itemUrl);
        }
    }
}
