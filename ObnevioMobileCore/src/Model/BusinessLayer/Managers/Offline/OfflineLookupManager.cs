/*
 * Keeps device-local SQLite copies of server lookup databases, one file per table, and answers
 * form lookups from them. The update methods walk the server's database list one table at a time
 * through chained web-service callbacks. For each table they compare row counts and timestamps
 * with the stored OfflineLookupTableHeader, then download the definition and rows, write them with
 * SaveTable and encrypt the file when CEROD is supported. Open connections are cached by local
 * table name, and each table's password is kept either in device secure storage or encrypted
 * inside its header. Forms reference-count headers, and an hourly timer removes tables that have
 * had no references for over seven days.
 */
using Obnevio.Mobile.Core.Model.DataAccessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross.Plugin.File;
using Newtonsoft.Json;
using SQLite.Net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Util;
using System.Globalization;
using MvvmCross;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Offline
{
    /// <summary>
    /// Instance lazily creates one shared manager, but the constructor is public. Each instance
    /// starts its own cleanup timer and holds its own connection cache and rule dictionary.
    /// </summary>
    public class OfflineLookupManager : IOfflineLookupManager
    {
        /// <summary>
        /// A table with no references is removed only once more than this many whole days have
        /// passed since its last decrement. With 7, a table decremented 7 days 23 hours ago is
        /// kept, and one decremented 8 days ago is removed.
        /// </summary>
        private const int ExpirationDays = 7;
        /// <summary>
        /// 60 * 60 * 1000 = 3,600,000 ms, so the expired-table sweep repeats once an hour.
        /// </summary>
        private const int ClearExpirationPeriodMilliseconds = 60 * 60 * 1000;
        private static OfflineLookupManager _instance;
        public static OfflineLookupManager Instance => _instance ?? (_instance = new OfflineLookupManager());
        private PclTimer _periodicTaskTimer;
        /// <summary>
        /// SaveTable never puts more than this many rows into one INSERT statement.
        /// </summary>
        private const int SaveTableBatchCount = 100;
        /// <summary>
        /// Used to shrink the batch for wide tables, because each row binds one parameter per
        /// column. The value matches SQLite's long-standing default limit on host parameters in a
        /// single statement.
        /// </summary>
        private const int MaxSqliteVariable = 999;

        /// <summary>
        /// Holds open connections keyed by LocalTableName. GetConnection fills it; RemoveTable and
        /// InternalRemoveLookupTable close and evict entries. All access locks on the dictionary
        /// itself.
        /// </summary>
        private readonly Dictionary<string, SQLiteConnection> _connectionCache = new Dictionary<string, SQLiteConnection>();
        /// <summary>
        /// Stores the persisted table headers. The sweep, encryption and password methods lock on
        /// this object, while the header lookup and reference-count methods lock on
        /// _lookupRuleDictionary instead.
        /// </summary>
        private OfflineLookupTableHeaderRepository _lookupTableHeaderRepository = new OfflineLookupTableHeaderRepository();
        /// <summary>
        /// Lookup rules are keyed by (server URL, form id). Tuple compares by value, so a freshly
        /// built key finds the stored entry.
        /// </summary>
        private Dictionary<Tuple<string, int>, List<LookupRuleDC>> _lookupRuleDictionary = new Dictionary<Tuple<string, int>, List<LookupRuleDC>>();


        public OfflineLookupManager()
        {
            CreateTimer();
        }

        private void CreateTimer()
        {
            // The callback ignores its state argument. The zero before the period lets the first
            // sweep run immediately, then repeat every ClearExpirationPeriodMilliseconds.
            _periodicTaskTimer = new PclTimer(
            _ => DeleteAllExpiredTables(), null, 0,
            ClearExpirationPeriodMilliseconds);
        }

        private static readonly RandomNumberGenerator random = RandomNumberGenerator.Create();
        /// <summary>
        /// Builds a table password of the requested length from cryptographically random bytes.
        /// </summary>
        public static string RandomString(int length)
        {
            // The alphabet has 46 characters: 26 letters, 10 digits and 10 symbols.
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ" +
                                 "0123456789!@#$%^&*()";
            var bytes = new byte[length];
            random.GetBytes(bytes);
            // Each byte is reduced modulo 46 to pick a character. A byte of 50 gives index 4,
            // which is 'E', and a byte of 0 gives 'A'.
            return new string(bytes.Select(b => chars[b % chars.Length]).ToArray());
        }

        /// <summary>
        /// Returns the cached connection for a table or opens and caches a new one. It returns null
        /// when an encrypted table has no readable password. Callers in this class treat null as
        /// "no local data".
        /// </summary>
        private SQLiteConnection GetConnection(OfflineLookupTableHeader header)
        {
            lock (_connectionCache)
            {
                // A cache hit skips all password handling, so a connection stays open until the
                // table is removed.
                if (_connectionCache.ContainsKey(header.LocalTableName))
                {
                    return _connectionCache[header.LocalTableName];
                }

                SQLiteConnection result = null;
                var filename = GetDatabaseFileName(header.LocalTableName);

                if (BaseApp.SupportCEROD)
                {
                    try
                    {
                        var password = GetPassword(header);
                        // The header has no password, or GetPassword failed and returned null. The
                        // file cannot be opened, so it is deleted from its store. The header stays
                        // in the repository, and the next update sees the missing file and forces
                        // a download.
                        if (String.IsNullOrWhiteSpace(password))
                        {
                            if (header.IsSavedOnExternalDrive)
                            {
                                Mvx.IoCProvider.Resolve<IDeviceExternalFileStore>().DeleteFile(filename);
                            }
                            else
                            {
                                Mvx.IoCProvider.Resolve<IMvxFileStore>().DeleteFile(filename);
                            }

                            return null;
                        }
                        if (header.IsSavedOnExternalDrive)
                        {
                            // External tables are opened by full native path with false as the
                            // last flag. Internal tables use the bare file name with true.
                            // SaveTable uses the same pairing.
                            var filePath = Mvx.IoCProvider.Resolve<IDeviceExternalFileStore>().NativePath(filename);
                            result = Mvx.IoCProvider.Resolve<ISecureSqliteConnectionFactory>().GetSecureConnection(password, filePath, header.CerodMode, false);
                        }
                        else
                        {
                            result = Mvx.IoCProvider.Resolve<ISecureSqliteConnectionFactory>().GetSecureConnection(password, filename, header.CerodMode, true);
                        }
                    }
                    catch (Exception)
                    {
                        // If opening with the table's own stored password throws, the passwords of
                        // every other header are tried next.
                        result = TryGetSQLiteConnectionWithOtherPassword(filename, header);
                    }
                }
                else
                {
                    result = Mvx.IoCProvider.Resolve<ISqliteConnectionFactory>().GetConnection(filename, true);
                }

                // A null result is not cached, so the next call tries to open the table again.
                if (result != null)
                {
                    _connectionCache.Add(header.LocalTableName, result);
                }
                return result;
            }
        }
        /// <summary>
        /// Tries each header's password and CEROD mode in repository order, including the entity's
        /// own. The first one whose open call does not throw wins. The path form (native path or
        /// bare name) follows the candidate header's IsSavedOnExternalDrive flag. If every attempt
        /// throws, the file is opened through the secure factory's plain GetConnection.
        /// </summary>
        private SQLiteConnection TryGetSQLiteConnectionWithOtherPassword(string filename, OfflineLookupTableHeader entity)
        {
            SQLiteConnection connection;
            // try to get connection with the passwords and modes of the other tables
            foreach (var header in _lookupTableHeaderRepository.GetEntities())
            {
                try
                {
                    var password = GetPassword(header);
                    if (header.IsSavedOnExternalDrive)
                    {
                        var filePath = Mvx.IoCProvider.Resolve<IDeviceExternalFileStore>().NativePath(filename);
                        connection = Mvx.IoCProvider.Resolve<ISecureSqliteConnectionFactory>().GetSecureConnection(password, filePath, header.CerodMode, false);
                    }
                    else
                    {
                        connection = Mvx.IoCProvider.Resolve<ISecureSqliteConnectionFactory>().GetSecureConnection(password, filename, header.CerodMode, true);

                    }
                    // The working password is recorded against the requested table through
                    // StorePassword. This changes the entity's fields and possibly secure storage,
                    // but the header is not written back to the repository here.
                    StorePassword(entity, password);
                    return connection;
                }
                catch (Exception) { }
            }

            connection = Mvx.IoCProvider.Resolve<ISecureSqliteConnectionFactory>().GetConnection(filename, true);
            return connection;
        }

        /// <summary>
        /// Closes and evicts any cached connection before deleting the file. The file is deleted
        /// from the external or app store even when no connection was cached.
        /// </summary>
        private void RemoveTable(string tableName, bool external = false)
        {
            lock (_connectionCache)
            {
                if (_connectionCache.ContainsKey(tableName))
                {
                    _connectionCache[tableName].Close();
                    _connectionCache.Remove(tableName);
                }

                if (external)
                {
                    var filename = GetDatabaseFileName(tableName);
                    Mvx.IoCProvider.Resolve<IDeviceExternalFileStore>().DeleteFile(filename);
                }
                else
                {
                    Mvx.IoCProvider.Resolve<IMvxFileStore>().DeleteFile(GetDatabaseFileName(tableName));
                }
            }
        }

        /// <summary>
        /// Finds headers that keep no secure-storage key and have an empty LocalPassword, and
        /// encrypts their files with a newly generated password.
        /// </summary>
        public void EnsureAllTablesAreEncrypted()
        {
            lock (_lookupTableHeaderRepository)
            {
                var allTables = _lookupTableHeaderRepository.GetEntities();

                foreach (var table in allTables)
                {
                    if (!table.UseDeviceSecureKey)
                    {
                        if (table.LocalPassword == null || table.LocalPassword.Length == 0)
                        {
                            // EncryptTable returns nonzero on success. Only then is the header,
                            // now holding the password StorePassword set, saved.
                            if (EncryptTable(table) != 0)
                            {
                                _lookupTableHeaderRepository.SaveEntity(table);
                            }
                            else
                            {
                                // Just in case the above doesn't store the password, set everything back to unencrypted state
                                table.UseDeviceSecureKey = false;
                                // These resets affect only the in-memory header, which is not
                                // saved on this path.
                                table.LocalPassword = null;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Generates a 10-character password, records it, then asks the platform delegate
        /// BaseApp.EncryptSqliteDatabase to encrypt the file in place with AES. The result is
        /// whatever the delegate returns, or 0 when no delegate is set. Callers treat 0 as failure.
        /// Locking _connectionCache keeps GetConnection from opening the file mid-encryption.
        /// </summary>
        private int EncryptTable(OfflineLookupTableHeader entity)
        {
            lock (_connectionCache)
            {
                var fileStore = entity.IsSavedOnExternalDrive ? Mvx.IoCProvider.Resolve<IDeviceExternalFileStore>() : Mvx.IoCProvider.Resolve<IMvxFileStore>();
                var fullPath = fileStore.NativePath(GetDatabaseFileName(entity.LocalTableName));
                var password = RandomString(10);
                // The password is stored before encryption runs, so on success the key is already
                // recoverable by GetPassword.
                StorePassword(entity, password);

                var result = BaseApp.EncryptSqliteDatabase?.Invoke(fullPath, password, password.Length, OfflineLookupTableHeader.Cerod.AES) ?? 0;
                return result;
            }
        }

        private string GetDatabaseFileName(string tableName)
        {
            // Local table name "abc" maps to the file "abc.sqlite". Every store lookup in this
            // class goes through this method.
            return tableName + ".sqlite";
        }

        /// <summary>
        /// For headers whose password lives encrypted in LocalPassword, replaces it with
        /// ISecurityUtil.Migrate's result. A header whose migration throws keeps its old value.
        /// Every filtered header is saved in one SaveAllEntities call, changed or not.
        /// </summary>
        public void UpgradePasswordSecurity()
        {
            lock (_lookupTableHeaderRepository)
            {
                var headers = _lookupTableHeaderRepository.GetEntities().Where((entity) => !entity.UseDeviceSecureKey).ToList();
                foreach (var header in headers)
                {
                    var securePreferences = Mvx.IoCProvider.Resolve<ISecurityUtil>();
                    try
                    {
                        header.LocalPassword = securePreferences.Migrate(header.LocalPassword, header.LocalTableName);
                    }
                    catch (Exception) { }
                }
                _lookupTableHeaderRepository.SaveAllEntities(headers, true);
            }
        }

        /// <summary>
        /// Moves passwords out of device secure storage into the header. Each is read by table
        /// name, encrypted into LocalPassword and UseDeviceSecureKey is cleared. Headers whose read
        /// or encrypt throws stay as they were but are still saved.
        /// </summary>
        public void MigratePasswords()
        {
            lock (_lookupTableHeaderRepository)
            {
                var headers = _lookupTableHeaderRepository.GetEntities().Where((entity) => entity.UseDeviceSecureKey).ToList();
                foreach (var header in headers)
                {
                    var securePreferences = Mvx.IoCProvider.Resolve<ISecurityUtil>();
                    try
                    {
                        var password = securePreferences.GetSecureValue(header.LocalTableName);
                        header.LocalPassword = securePreferences.Encrypt(password, header.LocalTableName);
                        header.UseDeviceSecureKey = false;
                    }
                    catch (Exception) { }
                }
                _lookupTableHeaderRepository.SaveAllEntities(headers, true);
            }
        }

        /// <summary>
        /// Prefers device secure storage keyed by table name and sets UseDeviceSecureKey on
        /// success. LocalPassword is left untouched in that case. If SetSecureValue throws, or
        /// secure storage is unavailable, the password is encrypted with the table name and kept in
        /// LocalPassword instead.
        /// </summary>
        private void StorePassword(OfflineLookupTableHeader entity, string password)
        {
            var securePreferences = Mvx.IoCProvider.Resolve<ISecurityUtil>();

            if (securePreferences.CanSetSecureValue)
            {
                try
                {
                    securePreferences.SetSecureValue(entity.LocalTableName, password);
                    entity.UseDeviceSecureKey = true;
                }
                catch (Exception)
                {
                    entity.UseDeviceSecureKey = false;
                    entity.LocalPassword = securePreferences.Encrypt(password, entity.LocalTableName);
                }
            }
            else
            {
                // Can't use SecureStorage, fallback to normal preferences but encrypted password
                entity.UseDeviceSecureKey = false;
                entity.LocalPassword = securePreferences.Encrypt(password, entity.LocalTableName);
            }
        }

        /// <summary>
        /// Reads the password from the place StorePassword chose, using UseDeviceSecureKey. Any
        /// exception, including a failed decrypt, yields null. GetConnection treats null the same
        /// as a missing password.
        /// </summary>
        private string GetPassword(OfflineLookupTableHeader entity)
        {
            try
            {
                var securePreferences = Mvx.IoCProvider.Resolve<ISecurityUtil>();
                if (entity.UseDeviceSecureKey)
                {
                    // Device support secure storage, get from there
                    var value = securePreferences.GetSecureValue(entity.LocalTableName);
                    return value;
                }
                else
                {
                    // Device can't support secure storage, fallback to normal preferences with encrypted
                    var password = securePreferences.Decrypt(entity.LocalPassword, entity.LocalTableName);
                    return password;
                }
            }
            catch(Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// True only when IsFormsVersion1031AndUp holds and IsFormsVersion104AndUp does not. Only
        /// then do updates first fetch the form's lookup rules to check whether any is enabled.
        /// </summary>
        private bool NeedCheckEnabled => Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormsVersion1031AndUp
                && !Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormsVersion104AndUp;

        /// <summary>
        /// Callback form of the update. doneAction runs once on every path: after all tables are
        /// processed, when the database list fails, or when the rule check says no download is
        /// needed.
        /// </summary>
        public void UpdateLookupTables(int formId, string resumeId, Action<double> progressAction, Action doneAction)
        {
            if (NeedCheckEnabled)
            {
                // pull lookup rules and check for disabled databases
                var ws = new GetLookupRulesWS()
                {
                    FormId = formId,
                    ShouldShowAlert = false,
                };
                ws.AddResponseCallback(
                    response =>
                    {
                        // Downloads proceed when the rules came back with at least one rule not
                        // disabled, or when the error message contains "[LFF8-NoAuthority]". Any
                        // other error, an empty rule list or all rules disabled ends the update
                        // with nothing downloaded.
                        if ((!response.HasError && response.ResponseData.Lookups.Any(rule => !rule.IsDisabled))
                        || response.HasError && response.Error.Message.Contains("[LFF8-NoAuthority]"))
                        {
                            UpdateEnabledLookUpTables(formId, resumeId, progressAction, doneAction);
                        }
                        else
                        {
                            doneAction?.Invoke();
                        }
                    });

                ws.Send();
            }
            else
            {
                UpdateEnabledLookUpTables(formId, resumeId, progressAction, doneAction);
            }
        }
        /// <summary>
        /// Fetches the form's external database list and starts the per-table walk at index 0. If
        /// the list request fails, only doneAction runs.
        /// </summary>
        private void UpdateEnabledLookUpTables(int formId, string resumeId, Action<double> progressAction, Action doneAction)
        {
            var ws = new GetFormExternalDatabasesWS()
            {
                FormId = formId,
                WorkerResumeId = resumeId
            };
            ws.AddResponseCallback(response =>
            {
                if (!response.HasError)
                {
                    UpdateLookupTables(response.ResponseData, 0, formId, resumeId, progressAction, doneAction);
                }
                else
                {
                    doneAction?.Invoke();
                }
            });
            ws.Send();
        }

        /// <summary>
        /// Task form of the update. It completes with false only when the database list request
        /// fails. It completes with true when the rule check skips downloading or the walk
        /// finishes, even if individual tables failed.
        /// </summary>
        public Task<bool> UpdateLookupTablesAsync(int formId, string resumeId, IProgress<double> progress = null)
        {
            // Create a task source for the return task
            var taskSource = new TaskCompletionSource<bool>();

            if (NeedCheckEnabled)
            {
                // Check for lookups enabled for FormsServer
                var lookupsWS = new GetLookupRulesWS()
                {
                    FormId = formId,
                    ShouldShowAlert = false,
                };

                lookupsWS.AddResponseCallback(
                    async (r) =>
                    {
                        // Same rule test as the callback version; on a pass, the inner task's
                        // result is awaited and forwarded.
                        if ((!r.HasError && r.ResponseData.Lookups.Any(rule => !rule.IsDisabled))
                        || r.HasError && r.Error.Message.Contains("[LFF8-NoAuthority]"))
                        {
                            var result = await UpdateEnabledLookupTablesAsync(formId, resumeId, progress);
                            taskSource.SetResult(result);
                        }
                        else
                        {
                            // No enabled rules means there is nothing to refresh, which counts as
                            // success.
                            taskSource.SetResult(true);
                        }
                    }
                );

                lookupsWS.Send();
                return taskSource.Task;
            }
            else
            {
                return UpdateEnabledLookupTablesAsync(formId, resumeId, progress);
            }
        }

        /// <summary>
        /// Wraps the callback walk in a TaskCompletionSource. Per-table progress goes to the
        /// optional IProgress, and finishing the walk sets true.
        /// </summary>
        private Task<bool> UpdateEnabledLookupTablesAsync(int formId, string resumeId, IProgress<double> progress = null)
        {
            var taskSource = new TaskCompletionSource<bool>();

            // Get databases
            var databasesWS = new GetFormExternalDatabasesWS()
            {
                FormId = formId,
                WorkerResumeId = resumeId
            };

            databasesWS.AddResponseCallback(response =>
            {
                if (!response.HasError)
                {
                    UpdateLookupTables(response.ResponseData, 0, formId, resumeId,
                        (pro) => progress?.Report(pro), () => taskSource.SetResult(true));
                }
                else
                {
                    taskSource.SetResult(false);
                }
            });
            databasesWS.Send();

            return taskSource.Task;
        }

        /// <summary>
        /// Handles tables[index], then calls itself with index + 1 from inside the web-service
        /// callbacks. Tables are therefore downloaded strictly one after another. Progress is
        /// (index + 1) / Count; with 4 tables, finishing the second reports 0.5. A null list, or an
        /// index at or past the end, runs doneAction.
        /// </summary>
        private void UpdateLookupTables(List<ExternalDatabaseDC> tables, int index, int formId, string resumeId, Action<double> progressAction, Action doneAction)
        {
            if (tables == null || tables.Count <= index)
            {
                doneAction?.Invoke();
                return;
            }

            bool needDropTable = false;
            var currentTable = tables[index];
            // The existing header is matched on the current FormUrl plus the server's database id.
            var existingEntity = _lookupTableHeaderRepository.Get(Mvx.IoCProvider.Resolve<IUserSettingsManager>().FormUrl, currentTable.Id);
            if (existingEntity != null)
            {
                // Confirm the local file exists
                bool forceUpdate = !((existingEntity.IsSavedOnExternalDrive ? Mvx.IoCProvider.Resolve<IDeviceExternalFileStore>() : Mvx.IoCProvider.Resolve<IMvxFileStore>()).Exists(GetDatabaseFileName(existingEntity.LocalTableName)));

                // Normalizes the stored time to UTC before comparing it with server timestamps,
                // matching the DateTime.UtcNow written on refresh.
                if (existingEntity.LastModified.Kind != DateTimeKind.Utc)
                {
                    existingEntity.LastModified = existingEntity.LastModified.ToUniversalTime();
                }

                // Any one of three reasons forces a download: a different row count, data changed
                // after LastModified, or the definition changed after LastModified. For example,
                // equal row counts but LastDataModified one hour later than LastModified triggers
                // an update. A null server timestamp never triggers one.
                if (!forceUpdate)
                {
                    if (currentTable.TotalRows != existingEntity.TotalRows)
                    {
                        forceUpdate = true;
                    }
                    else if (currentTable.LastDataModified != null && currentTable.LastDataModified > existingEntity.LastModified)
                    {
                        forceUpdate = true;
                    }
                    else if (currentTable.LastDefinitionModified != null && currentTable.LastDefinitionModified > existingEntity.LastModified)
                    {
                        forceUpdate = true;
                    }
                }

                // An up-to-date table only advances progress and moves on to the next index.
                if (!forceUpdate)
                {
                    // Updating this table is not neccessary
                    progressAction?.Invoke((index + 1.0) / tables.Count);
                    UpdateLookupTables(tables, index + 1, formId, resumeId, progressAction, doneAction);
                    return;
                }

                // Need to remove table
                needDropTable = true;
            }
            else
            {
                // A new header is built from the server description, and nothing is dropped.
                existingEntity = OfflineLookupTableHeader.Create(null, currentTable);
            }

            // Update timestamp
            existingEntity.LastModified = DateTime.UtcNow;
            // The timestamp and row count change in memory before the download. They are persisted
            // only if SaveTable succeeds. A missing server TotalRows is stored as 0.
            existingEntity.TotalRows = currentTable.TotalRows ?? 0;

            // The definition is requested first because SaveTable needs the column list to create
            // the table.
            var definitionWS = new GetExternalDatabaseDefinitionWS()
            {
                ExternalDatabaseId = currentTable.Id,
                FormId = formId,
                ResumeId = resumeId,
                ShouldShowAlert = false
            };
            definitionWS.AddResponseCallback(res =>
            {
                // A failed definition request skips this table without touching its local copy.
                if (res.HasError)
                {
                    progressAction?.Invoke((index + 1.0) / tables.Count);
                    UpdateLookupTables(tables, index + 1, formId, resumeId, progressAction, doneAction);
                    return;
                }
                var wsObj = new GetExternalTableDataWS()
                {
                    ExternalDatabaseId = currentTable.Id,
                    FormId = formId,
                    ResumeId = resumeId,
                    ShouldShowAlert = false
                };
                // Runs after the rows arrive. On success it drops the old file, picks the storage
                // location and saves the header only if SaveTable returns true. Success or not,
                // progress is reported and the walk continues.
                wsObj.AddResponseCallback(response =>
                {
                    if (!response.HasError)
                    {
                        if (needDropTable)
                        {
                            DropTable(existingEntity);
                        }

                        // The store is chosen from current settings at save time, and a null
                        // setting means internal storage. DropTable above used the old flag, so a
                        // table can move between stores without leaving its previous file behind.
                        existingEntity.IsSavedOnExternalDrive = Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UseDeviceExternalStorage ?? false;
                        if (SaveTable(existingEntity, res.ResponseData, wsObj.Rows))
                        {
                            _lookupTableHeaderRepository.SaveEntity(existingEntity);
                        }
                    }
                    progressAction?.Invoke((index + 1.0) / tables.Count);
                    UpdateLookupTables(tables, index + 1, formId, resumeId, progressAction, doneAction);
                });
                wsObj.Send();
            });
            definitionWS.Send();
        }

        /// <summary>
        /// Re-encrypts every table whose CerodMode is not AES, one at a time, through
        /// updateRC4LookupTable.
        /// </summary>
        public void UpdateAllRC4LookupTables()
        {
            var repo = new OfflineLookupTableHeaderRepository();
            var tables = _lookupTableHeaderRepository.GetEntities().ToList();
            foreach(var tableHeader in tables)
            {
                if (tableHeader.CerodMode != OfflineLookupTableHeader.Cerod.AES)
                {
                    updateRC4LookupTable(tableHeader);
                }
            }
        }

        /// <summary>
        /// Target for single-column queries. The SELECTs alias the wanted column as Col, and
        /// sqlite-net maps result columns onto properties by name.
        /// </summary>
        public class SingleMemberRow<T>
        {
            public T Col { get; set; }
        }

        /// <summary>
        /// Produces a SQL literal. null becomes the bare word null, and a DateTime becomes its tick
        /// count in double quotes. Anything else is wrapped in double quotes with inner quotes
        /// doubled, so ab"c becomes "ab""c".
        /// </summary>
        private string GetDbValueRepresentation(object value)
        {
            if (value == null)
            {
                return "null";
            }
            if (value is DateTime)
            {
                return "\"" + ((DateTime)value).Ticks + "\"";
            }

            return ("\"" + value.ToString().Replace("\"", "\"\"")) + "\"";
        }

        /// <summary>
        /// Decides whether a server column is stored locally as DateTime. For header Type 1, that
        /// means "datetime" or "date". For Type 2, it means "date" or any type starting with
        /// "timestamp", so "timestamp(6)" qualifies. Any other Type never does.
        /// </summary>
        private bool IsDateTimeFormatColumn(int dbType, string colType)
        {
            if( dbType == 1)
            {
                if (colType == "datetime") { return true; }
                if (colType == "date") { return true; }
            } 
            else if (dbType == 2)
            {
                if (colType.StartsWith("timestamp")) { return true; }
                if (colType == "date") { return true; }
            }
            return false;
        }

        /// <summary>
        /// Only an exact "date" type counts, for Type 1 or 2.
        /// </summary>
        private bool IsDateColumn(int dbType, string colType)
        {
            if (dbType == 1)
            {
                if (colType == "date") { return true; }
            }
            else if (dbType == 2)
            {
                if (colType == "date") { return true; }
            }
            return false;
        }

        /// <summary>
        /// For Type 2, only the exact name "timestamp" matches. A "timestamp(6)" column is
        /// therefore stored as DateTime by IsDateTimeFormatColumn but has IsDateTimeColumn false,
        /// so PrePopulate formats it with FormatDate.
        /// </summary>
        private bool IsDateTimeColumn(int dbType, string colType)
        {
            if (dbType == 1)
            {
                if (colType == "datetime") { return true; }
            }
            else if (dbType == 2)
            {
                if (colType == "timestamp") { return true; }
            }
            return false;
        }
        /// <summary>
        /// Writes the downloaded rows into a fresh local table, then encrypts the file if CEROD is
        /// supported. Any failure removes the file and returns false, so the caller does not save
        /// the header.
        /// </summary>
        private bool SaveTable(OfflineLookupTableHeader tableHeader, ExternalDatabaseDefinitionDC definition, IEnumerable<List<object>> rows)
        {
            try
            {
                var filename = GetDatabaseFileName(tableHeader.LocalTableName);
                // External files are addressed by full native path, internal ones by bare name,
                // matching GetConnection.
                var filePath = tableHeader.IsSavedOnExternalDrive ? Mvx.IoCProvider.Resolve<IDeviceExternalFileStore>().NativePath(filename) : filename;

                if (tableHeader.IsSavedOnExternalDrive)
                {
                    // The external folder may not exist yet, and it must be there before SQLite
                    // can create the file.
                    Mvx.IoCProvider.Resolve<IDeviceExternalFileStore>().EnsureFolderExistsRecursive(Mvx.IoCProvider.Resolve<IDeviceExternalFileStore>().NativePath(""));
                }

                var columnCount = definition.ColumnDefinitions.Count;
                // Rows per INSERT is min(floor(999 / columns), 100). With 12 columns, floor(83.25)
                // gives 83 rows, or 996 parameters. With 5 columns, 199 is capped to 100. With
                // zero columns, the double division gives infinity, so the cap of 100 applies.
                var batchCount = (int)Math.Min(Math.Floor((double)MaxSqliteVariable / columnCount), SaveTableBatchCount);

                // This is a separate connection from the cache, disposed at the end of the block.
                // Even under CEROD it opens the file with GetConnection and no password, because
                // encryption is applied only after writing finishes.
                using (var connection = (BaseApp.SupportCEROD ? Mvx.IoCProvider.Resolve<ISecureSqliteConnectionFactory>() : Mvx.IoCProvider.Resolve<ISqliteConnectionFactory>()).GetConnection(filePath, !tableHeader.IsSavedOnExternalDrive))
                {
                    // Columns are created without declared types, only double-quoted names, so
                    // SQLite keeps each inserted value in its own storage class.
                    var createCommand = connection.CreateCommand("CREATE TABLE IF NOT EXISTS " + tableHeader.LocalTableName + " (" + string.Join(",", definition.ColumnDefinitions.Select((c) =>
                    {
                        return "\"" + c.Name + "\"";
                    })) + ")");
                    createCommand.ExecuteNonQuery();


                    var columns = new List<LocalTableColumnDefinition>();
                    var specialStoredColIndex = new List<int>();

                    // Builds the local column list in server order and flags date-like columns.
                    // Their string values are converted to DateTime before insertion.
                    for(var i = 0; i < definition.ColumnDefinitions.Count; i++)
                    {
                        var convertedCol = new LocalTableColumnDefinition(definition.ColumnDefinitions[i]);
                        if (IsDateTimeFormatColumn(tableHeader.Type, definition.ColumnDefinitions[i].Type))
                        {
                            specialStoredColIndex.Add(i);
                            convertedCol.StoreDateTime = true;
                            convertedCol.IsDateTimeColumn = IsDateTimeColumn(tableHeader.Type, definition.ColumnDefinitions[i].Type);
                        }
                        columns.Add(convertedCol);
                    }

                    // Lookup, PrePopulate and generateSubWhereCaluse later read this JSON to
                    // decide whether a column is queried as DateTime.
                    tableHeader.LocalTableColumnDefinitionsJson = JsonConvert.SerializeObject(columns);

                    var rowCount = 0;
                    var batch = new List<List<object>>();

                    foreach (var v in rows)
                    {
                        foreach (var col in specialStoredColIndex)
                        {
                            // Replaces JSON date strings with DateTime in place in the row list.
                            // Rows too short for the index, and non-string values, are skipped. A
                            // null deserialization result leaves the string as it is. An exception
                            // from deserialization ends the whole save through the catch below.
                            if(v.Count > col && v[col] != null && v[col] is string)
                            {
                                var time = JsonConvert.DeserializeObject<DateTime?>(v[col] as string);
                                if (time.HasValue)
                                {
                                    v[col] = time.Value;
                                }
                            }
                        }
                        rowCount++;
                        batch.Add(v);
                        // Full batches are flushed as they fill. With 250 rows and a batch of 100,
                        // inserts of 100 and 100 happen here and the last 50 after the loop.
                        if (rowCount == batchCount)
                        {
                            InsertRows(tableHeader, batch, columns, connection);
                            rowCount = 0;
                            batch.Clear();
                        }
                    }
                    if (rowCount > 0)
                    {
                        InsertRows(tableHeader, batch, columns, connection);
                        rowCount = 0;
                        batch.Clear();
                    }
                }
            }
            catch (Exception e)
            {
                // Reports the error and deletes the partly written file. If the old copy was
                // already dropped for this update, the table is now absent locally, and the next
                // update sees the missing file and retries.
                Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(new Error(e), null);
                RemoveTable(tableHeader.LocalTableName, tableHeader.IsSavedOnExternalDrive);
                return false;
            }

            // Encrypt if cerod is supported
            if (BaseApp.SupportCEROD)
            {
                try
                {
                    // EncryptTable runs after the using block has closed the write connection. A
                    // zero result means the file was not encrypted, so it is removed and the save
                    // reported as failed.
                    if (EncryptTable(tableHeader) == 0)
                    {
                        RemoveTable(tableHeader.LocalTableName, tableHeader.IsSavedOnExternalDrive);
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                catch (Exception e)
                {
                    Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(new Error(e), null);
                    RemoveTable(tableHeader.LocalTableName, tableHeader.IsSavedOnExternalDrive);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Inserts one batch with a single multi-row statement whose parameters are flattened row
        /// by row. Two rows of three values give INSERT INTO T VALUES (?,?,?), (?,?,?) bound to six
        /// values. Callers only pass non-empty batches. When no connection is given, the cached one
        /// is used, and a null connection makes the call do nothing.
        /// </summary>
        private void InsertRows(OfflineLookupTableHeader tableHeader, List<List<object>> rows, List<LocalTableColumnDefinition> columns, SQLiteConnection connection = null)
        {
            string sqlStatement = "";
            bool newStatement = false;

            try
            {
                // Create sql statement
                foreach (List<object> row in rows)
                {

                    // The first row starts the statement, and each later row appends another
                    // parenthesized group.
                    if (!newStatement)
                    {
                        sqlStatement = "INSERT INTO " + tableHeader.LocalTableName + " VALUES (" + string.Join(",", row.Select((v) => "?")) + ")";
                        newStatement = true;
                    }
                    else
                    {
                        sqlStatement = sqlStatement + ", (" + string.Join(",", row.Select((v) => "?")) + ")";
                    }
                }
                if (connection == null)
                {
                    connection = GetConnection(tableHeader);
                }
                if (connection == null)
                {
                    return;
                }
                // Locks on the connection object, the same object that Lookup and PrePopulate lock
                // on while querying.
                lock (connection)
                {
                    var command = connection.CreateCommand(sqlStatement, rows.SelectMany(i => i).ToArray());
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                // Try worst case scenerio
                // Avoids issue with datatables where first row has nulls.
                // This is a known issue with SQlite when using selects to make insert statements
                newStatement = false;
                // Retries the same rows as INSERT … SELECT … UNION ALL SELECT. Only the first
                // SELECT names its values after the columns. An exception here is not caught and
                // reaches SaveTable's handler.
                foreach (List<object> row in rows)
                {
                    if (!newStatement)
                    {
                        // For columns A and B with two rows this builds INSERT INTO T SELECT ? AS
                        // "A",? AS "B" then UNION ALL SELECT ?,? on the next line.
                        sqlStatement = "INSERT INTO " + tableHeader.LocalTableName + " SELECT ";
                        sqlStatement += string.Join(",", columns.Select((t) => "? AS \"" + t.Name + "\"")) + "\n";
                        newStatement = true;
                    }
                    else
                    {
                        sqlStatement = sqlStatement + "UNION ALL SELECT " + string.Join(",", row.Select((v) => "?")) + "\n";
                    }
                }
                if (connection == null)
                {
                    connection = GetConnection(tableHeader);
                }
                if (connection == null)
                {
                    return;
                }
                lock (connection)
                {
                    var command = connection.CreateCommand(sqlStatement, rows.SelectMany(i => i).ToArray());
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Removes the cached connection and the file for the header's current store; the header
        /// record itself is kept.
        /// </summary>
        private void DropTable(OfflineLookupTableHeader tableHeader)
        {
            RemoveTable(tableHeader.LocalTableName, tableHeader.IsSavedOnExternalDrive);
        }

        public OfflineLookupTableHeader GetOfflineLookupTableHeader(string formsServerUrl, int dbId)
        {
            // The header lookup and reference-count methods serialize on _lookupRuleDictionary,
            // shared with the rule methods below.
            lock (_lookupRuleDictionary)
            {
                return _lookupTableHeaderRepository.Get(formsServerUrl, dbId);
            }
        }

        /// <summary>
        /// An unknown server URL and id pair is ignored, and a found header is saved right away
        /// with its count raised by one.
        /// </summary>
        public void IncrementLookupTableReference(string formsServerUrl, int dbId)
        {
            lock (_lookupRuleDictionary)
            {
                var table = _lookupTableHeaderRepository.Get(formsServerUrl, dbId);
                if (table != null)
                {
                    table.FormReferenceCount++;
                    _lookupTableHeaderRepository.SaveEntity(table);
                }
            }
        }

        /// <summary>
        /// Same as the single-id version, with each header saved separately.
        /// </summary>
        public void IncrementLookupTableReference(string formsServerUrl, List<int> dbIds)
        {
            lock (_lookupRuleDictionary)
            {
                foreach (var dbId in dbIds)
                {
                    var table = _lookupTableHeaderRepository.Get(formsServerUrl, dbId);
                    if (table != null)
                    {
                        table.FormReferenceCount++;
                        _lookupTableHeaderRepository.SaveEntity(table);
                    }
                }
            }
        }

        /// <summary>
        /// The count never drops below zero. The decrement time is stamped even when the count was
        /// already 0, and that time starts the expiry clock. A count going from 1 to 0 makes the
        /// table removable by the sweep after more than ExpirationDays.
        /// </summary>
        public void DecrementLookupTableReference(string formsServerUrl, int dbId)
        {
            lock (_lookupRuleDictionary)
            {
                var table = _lookupTableHeaderRepository.Get(formsServerUrl, dbId);
                if (table != null)
                {
                    if (table.FormReferenceCount > 0)
                    {
                        table.FormReferenceCount--;
                    }
                    table.LastCountDecrementDate = DateTime.UtcNow;
                    _lookupTableHeaderRepository.SaveEntity(table);
                }
            }
        }

        /// <summary>
        /// List form of the decrement; each found header is clamped at zero, stamped and saved
        /// separately.
        /// </summary>
        public void DecrementLookupTableReference(string formsServerUrl, List<int> dbIds)
        {
            lock (_lookupRuleDictionary)
            {
                foreach (var dbId in dbIds)
                {
                    var table = _lookupTableHeaderRepository.Get(formsServerUrl, dbId);
                    if (table != null)
                    {
                        if (table.FormReferenceCount > 0)
                        {
                            table.FormReferenceCount--;
                        }
                        table.LastCountDecrementDate = DateTime.UtcNow;
                        _lookupTableHeaderRepository.SaveEntity(table);
                    }
                }
            }
        }

        /// <summary>
        /// A missing header makes this a no-op, because InternalRemoveLookupTable ignores null.
        /// </summary>
        public void RemoveLookupTable(string formsServerUrl, int dbId)
        {
            lock (_lookupRuleDictionary)
            {
                var table = _lookupTableHeaderRepository.Get(formsServerUrl, dbId);

                InternalRemoveLookupTable(table);
            }
        }

        /// <summary>
        /// A missing header counts as not expired.
        /// </summary>
        public bool IsLookupTableExpired(string formsServerUrl, int dbId)
        {
            lock (_lookupRuleDictionary)
            {
                var table = _lookupTableHeaderRepository.Get(formsServerUrl, dbId);

                return InternalIsLookupTableExpired(table);
            }
        }

        /// <summary>
        /// Runs from the timer and can also be called directly. The header list is copied first
        /// because headers are deleted while iterating.
        /// </summary>
        public void DeleteAllExpiredTables()
        {
            lock (_lookupTableHeaderRepository)
            {
                var tables = _lookupTableHeaderRepository.GetEntities().ToList();
                foreach (var table in tables)
                {
                    if (InternalIsLookupTableExpired(table))
                    {
                        InternalRemoveLookupTable(table);
                    }
                }
            }
        }

        /// <summary>
        /// Removes every table with no form references, regardless of how recently it was
        /// decremented.
        /// </summary>
        public void DeleteAllUnusedTables()
        {
            lock (_lookupTableHeaderRepository)
            {
                var tables = _lookupTableHeaderRepository.GetEntities().ToList();
                foreach (var table in tables)
                {
                    if (InternalIsLookupTableUnused(table))
                    {
                        InternalRemoveLookupTable(table);
                    }
                }
            }
        }

        /// <summary>
        /// Sums the file sizes of all tables with no references, the tables DeleteAllUnusedTables
        /// would remove. The path is always resolved through IMvxFileStore.
        /// </summary>
        public UInt64 GetUnusedTableSize()
        {
            lock(_lookupTableHeaderRepository)
            {
                UInt64 size = 0;

                var tables = _lookupTableHeaderRepository.GetEntities().ToList();
                foreach (var table in tables)
                {
                    if (InternalIsLookupTableUnused(table))
                    {
                        size += Mvx.IoCProvider.Resolve<IFileSystemUtil>().GetFileSizeInBytes(Mvx.IoCProvider.Resolve<IMvxFileStore>().NativePath(GetDatabaseFileName(table.LocalTableName)));
                    }
                }
                return size;
            }
        }

        /// <summary>
        /// Expired means the header exists, has no references, has a recorded decrement time, and
        /// more than ExpirationDays whole days have passed since that time.
        /// </summary>
        private bool InternalIsLookupTableExpired(OfflineLookupTableHeader header)
        {
            if (header != null)
            {
                if (header.FormReferenceCount > 0)
                {
                    return false;
                }
                // A table that was never decremented never expires on its own, even with zero
                // references.
                if (!header.LastCountDecrementDate.HasValue)
                {
                    return false;
                }
                // TimeSpan.Days truncates, so 7 days 23 hours gives 7, which is not over the
                // limit.
                if ((DateTime.UtcNow - header.LastCountDecrementDate.Value.ToUniversalTime()).Days > ExpirationDays)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Unused means the header exists and its reference count is zero or below; age is not
        /// considered.
        /// </summary>
        private bool InternalIsLookupTableUnused(OfflineLookupTableHeader header)
        {
            if (header != null)
            {
                if (header.FormReferenceCount > 0)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Re-encrypts an internal-store file in place with its current password. Only a delegate
        /// result of 1 switches the header to AES and saves it. A missing password or missing
        /// delegate leaves the header unchanged.
        /// </summary>
        private void updateRC4LookupTable(OfflineLookupTableHeader header)
        {
            var password = GetPassword(header);
            if (password == null)
            {
                return;
            }
            var result = BaseApp.ReEncryptSqliteDatabase?.Invoke(Mvx.IoCProvider.Resolve<IMvxFileStore>().NativePath(GetDatabaseFileName(header.LocalTableName)), password, password.Length) ?? 0;
            if (result == 1)
            {
                header.CerodMode = OfflineLookupTableHeader.Cerod.AES;
                _lookupTableHeaderRepository.SaveEntity(header);
            }
        }

        /// <summary>
        /// Closes any cached connection, deletes the file and deletes the header by Id. The
        /// DropTable call repeats the cache check, which finds nothing by then.
        /// </summary>
        private void InternalRemoveLookupTable(OfflineLookupTableHeader header)
        {
            if (header != null)
            {
                lock (_connectionCache)
                {
                    if (_connectionCache.ContainsKey(header.LocalTableName))
                    {
                        _connectionCache[header.LocalTableName].Close();
                        _connectionCache.Remove(header.LocalTableName);
                    }
                }
                DropTable(header);
                _lookupTableHeaderRepository.DeleteEntity(header.Id);
            }
        }

        /// <summary>
        /// Replaces any rules stored for the same server and form with a list copy of the given
        /// sequence.
        /// </summary>
        public void SaveLookupRules(string formServerUrl, int formId, IEnumerable<LookupRuleDC> lookups)
        {
            lock (_lookupRuleDictionary)
            {
                _lookupRuleDictionary[new Tuple<string, int>(formServerUrl, formId)] = lookups.ToList();
            }
        }

        /// <summary>
        /// Returns false both when no entry exists and when the stored list is empty.
        /// </summary>
        public bool HasLookupRules(string formServerUrl, int formId)
        {
            lock (_lookupRuleDictionary)
            {
                var key = new Tuple<string, int>(formServerUrl, formId);
                if (_lookupRuleDictionary.ContainsKey(key) && _lookupRuleDictionary[key].Count > 0)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Returns the stored list instance itself, so changes by the caller are visible to later
        /// calls. Returns null when nothing was saved for the key.
        /// </summary>
        public List<LookupRuleDC> GetLookupRules(string formServerUrl, int formId)
        {
            lock (_lookupRuleDictionary)
            {
                var key = new Tuple<string, int>(formServerUrl, formId);
                if (_lookupRuleDictionary.ContainsKey(key))
                {
                    return _lookupRuleDictionary[key];
                }
                return null;
            }
        }

        /// <summary>
        /// Runs only rules whose mappings all lack a parent field, meaning rules that need no input
        /// from other fields. Each is queried with an empty value map, and rules that yield null
        /// are skipped.
        /// </summary>
        public List<FieldPopulation> AutoPopulate(string formServerUrl, FormDC form)
        {
            var autoPopulate = new List<FieldPopulation>();
            foreach (var lookup in form.LookUpRulesList.Where(lookup => lookup.PopulatedParentFieldList.All(c => !c.ParentField.HasValue)))
            {
                var fieldPopulation = Lookup(formServerUrl, form, lookup, new Dictionary<string, string>());
                if (fieldPopulation != null)
                {
                    autoPopulate.AddRange(fieldPopulation);
                }
            }
            return autoPopulate;
        }

        /// <summary>
        /// Returns the distinct values of the column feeding the given field, sorted
        /// case-insensitively. Only the field's first parent mapping is used. Returns null if the
        /// field, mapping, rule, local header or connection is missing.
        /// </summary>
        public List<string> PrePopulate(string formServerUrl, FormDC form, int fieldId)
        {
            var field = form.FieldDCList.FirstOrDefault(f => f.Id == fieldId);
            if (field == null)
            {
                return null;
            }
            var mapping = field.LookupPopulatedParentList.FirstOrDefault();
            if (mapping == null)
            {
                return null;
            }
            var lookup = form.LookUpRulesList.FirstOrDefault(lup => lup.LookupRuleID == mapping.LookupRuleID);
            if (lookup == null)
            {
                return null;
            }
            var header = _lookupTableHeaderRepository.Get(formServerUrl, lookup.ExternalDatabase.Id);
            if (header == null)
            {
                return null;
            }
            var connection = GetConnection(header);
            if (connection == null)
            {
                return null;
            }
            lock (connection)
            {
                // DISTINCT and COLLATE NOCASE mean values differing only by case still count as
                // separate rows, but they sort next to each other.
                var lookUpSql = "SELECT DISTINCT \"" + mapping.ExternalColumn + "\" FROM " + header.LocalTableName + " ORDER BY \"" + mapping.ExternalColumn + "\" COLLATE NOCASE ASC";
                var columnTypes = JsonConvert.DeserializeObject<List<LocalTableColumnDefinition>>(header.LocalTableColumnDefinitionsJson);

                var localColType = columnTypes?.FirstOrDefault((c) => c.Name.Equals(mapping.ExternalColumn, StringComparison.OrdinalIgnoreCase));
                var rows = new List<string>();
                // If the column is not stored as DateTime, each value is trimmed and escaped for a
                // JavaScript string literal, with null becoming empty. He said "hi" becomes He
                // said \"hi\".
                if (localColType == null || !localColType.StoreDateTime)
                {
                    var externalRows = connection.Query<SingleMemberRow<string>>(lookUpSql);
                    foreach (var row in externalRows)
                    {
                        rows.Add(HttpUtility.JavaScriptStringEncode((row.Col ?? string.Empty).Trim()));
                    }
                }
                else
                {
                    // Columns stored as DateTime are read as DateTime and formatted as date-time
                    // or date according to IsDateTimeColumn.
                    var externalRows = connection.Query<SingleMemberRow<DateTime>>(lookUpSql);
                    foreach (var row in externalRows)
                    {
                        string str;
                        if (localColType.IsDateTimeColumn)
                        {
                            str = Mvx.IoCProvider.Resolve<IDateTimeUtil>().FormatDateTime(row.Col);
                        }
                        else
                        {
                            str = Mvx.IoCProvider.Resolve<IDateTimeUtil>().FormatDate(row.Col);
                        }
                        rows.Add(str);
                    }
                }

                return rows;
            }
        }

        /// <summary>
        /// data is a JSON object mapping parent field ids to values. Returns null for null data or
        /// when the rule lookup fails.
        /// </summary>
        public List<FieldPopulation> Lookup(string formServerUrl, FormDC form, int lookupId, string data)
        {
            if (data == null)
            {
                return null;
            }
            var lookups = JsonConvert.DeserializeObject<Dictionary<string, string>>(data);

            // Find column specification
            int? explicitColumn = null;
            var parsedLookups = new Dictionary<string, string>();
            if (lookups != null)
            {
                foreach (var key in lookups.Keys.ToArray())
                {
                    var actualKey = key;
                    int lpIndex = actualKey.IndexOf('(');
                    // A key may carry a column suffix. "12(3)" is stored under "12" and sets
                    // explicitColumn to 3. A "(" with no ")" after it only strips the suffix. A
                    // non-numeric suffix such as "12(x)" makes int.Parse throw.
                    if (lpIndex != -1)
                    {
                        actualKey = key.Substring(0, lpIndex);
                        if (key.IndexOf(')') > lpIndex)
                        {
                            // If several keys carry suffixes, the last one processed wins, and
                            // that column is applied to every returned population.
                            explicitColumn = int.Parse(key.Substring(lpIndex + 1, key.IndexOf(')') - lpIndex - 1));
                        }
                    }
                    parsedLookups[actualKey] = lookups[key];
                }
            }

            var fields = Lookup(formServerUrl, form, lookupId, parsedLookups);
            if (fields == null)
            {
                return null;
            }
            if (explicitColumn != null)
            {
                foreach(var field in fields)
                {
                    field.Column = explicitColumn;
                }
            }
            return fields;
        }

        /// <summary>
        /// Resolves the rule by id within the form and returns null if the form has no such rule.
        /// </summary>
        public List<FieldPopulation> Lookup(string formServerUrl, FormDC form, int lookupId, Dictionary<string, string> lookups)
        {
            var lookup = form.LookUpRulesList.FirstOrDefault(r => r.LookupRuleID == lookupId);
            if (lookup == null)
            {
                return null;
            }
            return Lookup(formServerUrl, form, lookup, lookups);
        }
        /// <summary>
        /// Queries the local table once for each output mapping and returns one FieldPopulation per
        /// mapped field. Parent-field mappings become WHERE filters using values from lookups. An
        /// empty external table name gives an empty list, while a missing header or connection
        /// gives null.
        /// </summary>
        public List<FieldPopulation> Lookup(string formServerUrl, FormDC form, LookupRuleDC lookup, Dictionary<string, string> lookups)
        {
            if (lookup == null)
            {
                return null;
            }

            if (string.IsNullOrWhiteSpace(lookup.ExternalDatabase.TableName))
            {
                return new List<FieldPopulation>();
            }

            // Mappings without a parent field are the outputs, and those with one are the filters.
            var populatedFields = lookup.PopulatedParentFieldList.Where(c => !c.ParentField.HasValue).ToList();

            var header = _lookupTableHeaderRepository.Get(formServerUrl, lookup.ExternalDatabase.Id);
            if (header == null)
            {
                return null;
            }
            var connection = GetConnection(header);
            if (connection == null)
            {
                return null;
            }
            lock (connection)
            {
                var tableName = header.LocalTableName;
                var order = "";
                var orderBy = "";
                // Without SortBy, results are ordered only when the rule has exactly one output
                // mapping, and then by that column ascending. With SortBy, that column is used in
                // the requested direction. Otherwise no ORDER BY is added.
                if (String.IsNullOrEmpty(lookup.SortBy))
                {
                    if (populatedFields.Count == 1)
                    {
                        orderBy = populatedFields[0].ExternalColumn;
                        order = " ORDER BY \"" + populatedFields[0].ExternalColumn + "\" COLLATE NOCASE ASC";
                    }
                }
                else
                {
                    orderBy = lookup.SortBy;
                    order = " ORDER BY \"" + lookup.SortBy + (lookup.IsSortAscending ? "\" COLLATE NOCASE ASC" : "\" COLLATE NOCASE DESC");
                }
                var top = "SELECT ";
                var sql = string.Empty;
                var whereCaluse = false;

                var whereStatement = "";
                // The double negation equals HasValue, so this selects the filter mappings.
                var subWhereFields = lookup.PopulatedParentFieldList.Where(c => !!c.ParentField.HasValue);
                // Deserializes the stored column JSON on every call, then matches the column name
                // case-insensitively.
                LocalTableColumnDefinition localColDef(string name)
                {
                    var columnTypes = JsonConvert.DeserializeObject<List<LocalTableColumnDefinition>>(header.LocalTableColumnDefinitionsJson);
                    var localColType = columnTypes?.FirstOrDefault(c => c.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
                    return localColType;
                }
                // Each filter gets its value from lookups by the parent field id as a string, or
                // an empty string when absent. Filters are joined with AND, so two of them give "
                // WHERE a AND b".
                foreach (var whereField in subWhereFields)
                {
                    var fieldId = whereField.ParentField.ToString();
                    var fieldValue = "";
                    if (lookups.ContainsKey(fieldId))
                    {
                        fieldValue = lookups[fieldId];
                    }
                    whereStatement += whereCaluse ? " AND " : " WHERE ";
                    whereStatement += generateSubWhereCaluse(whereField, form, fieldValue, header);
                    whereCaluse = true;
                }

                var readonlyItems = ItemsInReadonlySection(form);

                List<FieldPopulation> fieldPopulations = new List<FieldPopulation>();
                var uniqueColumnsToSearch = populatedFields.Select(i => i.ExternalColumn).Distinct();

                foreach (var column in uniqueColumnsToSearch)
                {
                    // When a sort column other than the queried one is set, it is also selected as
                    // COL2. Only Col maps onto SingleMemberRow.
                    bool addOrderClause = !String.IsNullOrEmpty(lookup.SortBy) && column != lookup.SortBy;
                    // The SQL is built once per distinct column but executed once for each field
                    // mapped to that column.
                    sql = top + "\"" + column + "\" AS Col" + (addOrderClause ? ", \"" + lookup.SortBy + "\" AS COL2" : "") + " FROM " + tableName;
                    sql += whereStatement;
                    if (!String.IsNullOrEmpty(orderBy))
                    {
                        // Default order by to column selected
                        sql += order;
                    }

                    foreach(var columnMapping in populatedFields.Where(i => i.ExternalColumn == column))
                    {
                        var field = form.FieldDCList.FirstOrDefault(f => f.Id == columnMapping.FieldPopulated);
                        var fieldPopulation = new FieldPopulation { FieldId = field.Id.GetValueOrDefault(), FieldType = field.Type, ExpandColTable = columnMapping.IsColumnTableExpanded };
                        // A field counts as read-only if it is flagged itself, sits in a read-only
                        // section, or preserves previous data.
                        fieldPopulation.IsReadonlyOrPreviousData = field.IsReadonly == true || readonlyItems.Contains(field.Id ?? 0) || field.IsPreviousDataPreserved == true;
                        fieldPopulation.DefaultValue = field.DefaultValue;
                        fieldPopulation.precision = field.MaxDecimalPlaces;

                        var dbRows = new List<object>();

                        var columnType = localColDef(column);
                        // Columns flagged StoreDateTime are read as DateTime; everything else,
                        // including columns missing from the JSON, is read as string.
                        if (columnType == null || !columnType.StoreDateTime)
                        {
                            var dbRowsString = connection.Query<SingleMemberRow<string>>(sql);
                            dbRows.AddRange(dbRowsString.Select(r => r.Col));
                        }
                        else
                        {
                            var dbRowsDateTime = connection.Query<SingleMemberRow<DateTime>>(sql);
                            foreach (var r in dbRowsDateTime)
                            {
                                dbRows.Add(r.Col);
                            }
                        }

                        // DateTime values are used directly, and strings are parsed with the
                        // current culture. Unparseable values become "". Each date is formatted
                        // with the field's converted format in the invariant culture, and
                        // duplicates are dropped unless the column table is expanded.
                        if (field.Type == "date")
                        {
                            var uniqueDates = new List<string>();
                            foreach (var result in dbRows)
                            {
                                string val = null;
                                DateTime date;
                                if (result is DateTime dateValue)
                                {
                                    date = dateValue;
                                }
                                else if (!DateTime.TryParse((result ?? "").ToString(), out date))
                                {
                                    val = "";
                                }
                                if (val == null)
                                {
                                    val = date.ToString(FormsDateTimeFormatConverter.ConvertDateTimeToCSVersion(field.Format), CultureInfo.InvariantCulture);
                                }
                                if (columnMapping.IsColumnTableExpanded || !uniqueDates.Contains(val))
                                {
                                    uniqueDates.Add(val);
                                }
                            }
                            fieldPopulation.FieldValues = uniqueDates;
                        }
                        else
                        {
                            var uppsertedValues = new List<string>();
                            // Geolocation numbers keep only values parseable as float with
                            // magnitude within 90 for Latitude and 180 otherwise. "95.2" is
                            // dropped for Latitude but kept for Longitude.
                            if (field.Type == "number" && field.MemberParentName == "Geolocation")
                            {
                                var filteredValues = dbRows.AsEnumerable().Select(x => (x ?? "").ToString().Trim());
                                var limit = field.MemberName == "Latitude" ? 90 : 180;
                                foreach (var value in filteredValues)
                                {
                                    if (float.TryParse(value, out float tmp) && Math.Abs(tmp) <= limit)
                                    {
                                        uppsertedValues.Add(value);
                                    }
                                }
                            }
                            else if (field.Type == "currency" || field.Type == "number")
                            {
                                // Commas become dots so that "12,5" reads as "12.5"; values are
                                // trimmed.
                                uppsertedValues.AddRange(dbRows.AsEnumerable().Select(x => (x ?? "").ToString().Replace(",", ".").Trim()).ToList());
                            }
                            else
                            {
                                uppsertedValues.AddRange(dbRows.AsEnumerable().Select(x => (x ?? "").ToString().Trim()).ToList());
                            }

                            // Expanded column tables keep one value per row, duplicates included;
                            // otherwise duplicates are removed in first-seen order.
                            if (!columnMapping.IsColumnTableExpanded)
                            {
                                uppsertedValues = uppsertedValues.Distinct().ToList();
                            }

                            fieldPopulation.FieldValues = uppsertedValues;
                        }
                        fieldPopulations.Add(fieldPopulation);
                    }
                }
                return fieldPopulations;
            }
        }
        
        /// <summary>
        /// Builds one WHERE condition from a parent field's value. The condition form depends on
        /// the parent field's type and on how the column was stored locally.
        /// </summary>
        private string generateSubWhereCaluse(LookupPopulatedParentFieldDC whereField, FormDC form, string fieldValue, OfflineLookupTableHeader localTableHeader)
        {
            var fieldId = whereField.ParentField.GetValueOrDefault();
            var whereFromField = form.FieldDCList;
            var whereFromFieldTmp = whereFromField.FirstOrDefault(f => f.Id == fieldId);
            var columnTypes = JsonConvert.DeserializeObject<List<LocalTableColumnDefinition>>(localTableHeader.LocalTableColumnDefinitionsJson);

            var localColType = columnTypes.FirstOrDefault(c => c.Name == whereField.ExternalColumn);
            var fieldType = whereFromFieldTmp.Type;
            if (fieldType == "date")
            {
                // The value must match the field's format exactly. An empty or mismatched value
                // makes ParseExact throw, and the exception leaves Lookup.
                var dateObj = DateTime.ParseExact(fieldValue, FormsDateTimeFormatConverter.ConvertDateTimeToCSVersion(whereFromFieldTmp.Format),
                    CultureInfo.InvariantCulture);
                var ticksStart = dateObj.Ticks;
                var ticksEnd = dateObj.AddDays(1).AddTicks(-1).Ticks;
                // Date-like stored columns are compared by ticks across the whole day, from its
                // start up to one tick before the next day starts. Other columns compare SQLite
                // DATE() against the value as Unix seconds.
                if (IsDateTimeFormatColumn(localTableHeader.Type, localColType.ServerType))
                {
                    return string.Format("\"{0}\" BETWEEN {1} AND {2}", whereField.ExternalColumn, ticksStart, ticksEnd);
                }
                else
                {
                    return string.Format("DATE(\"{0}\") = DATE({1}, \"unixepoch\")", whereField.ExternalColumn, DateTimeToUnixTime(dateObj));
                }
            }
            else if (fieldType == "number")
            {
                // A parseable number is written in round-trip form, so "3.50" becomes 3.5.
                // Anything else becomes a quoted string with single quotes doubled.
                var numberLiteral = double.TryParse(fieldValue, NumberStyles.Float, CultureInfo.InvariantCulture, out double number)
                    ? number.ToString("R", CultureInfo.InvariantCulture)
                    : "'" + (fieldValue ?? "").Replace("'", "''") + "'";
                return "\"" + whereField.ExternalColumn + "\" = " + numberLiteral;
            }
            // Other types match the trimmed column with LIKE, which SQLite applies
            // case-insensitively for ASCII. The value is trimmed and single quotes are doubled, so
            // O'Neil becomes 'O''Neil'.
            return "TRIM(\"" + whereField.ExternalColumn + "\") LIKE '" + fieldValue.Replace("'", "''").Trim() + "'";
        }

        public long DateTimeToUnixTime(DateTime time)
        {
            // Counts whole seconds since the Unix epoch, with the fraction dropped by the cast. A
            // time one day after the epoch gives 86400.
            return (long)((time - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds);
        }

        /// <summary>
        /// Walks fields in form order. Each section sets the read-only flag from its own
        /// IsReadonly, with null meaning false, and the flag covers the section and every field up
        /// to the next section. Fields before the first section are never included, and a null id
        /// is recorded as 0.
        /// </summary>
        private List<int> ItemsInReadonlySection(FormDC form)
        {
            var readonlyItems = new List<int>();
            if (form != null)
            {
                var foundReadonly = false;
                foreach (var item in form.FieldDCList)
                {
                    if (item.Type == "section")
                    {
                        foundReadonly = item.IsReadonly ?? false;
                    }

                    if (foundReadonly)
                    {
                        readonlyItems.Add(item.Id ?? 0);
                    }
                }
            }
            return readonlyItems;
        }

    }
}
