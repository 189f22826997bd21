/*
 * Opens the app's keyed SQLite database through sqlite-net and offers synchronous and asynchronous
 * read, query, save and delete calls for IEntity tables. The constructor first gets a passphrase,
 * from secure storage on iOS and from a device-encrypted key file elsewhere. It then turns a plain
 * database into an encrypted copy with SQLCipher, or wipes an encrypted file that the passphrase
 * cannot open. Finally it opens one sync and one async connection on the same connection string.
 * Synchronous calls serialize on a static lock, and asynchronous calls serialize on a per-instance
 * semaphore of count 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SQLite;
using MvvmCross;
using MvvmCross.Plugin.File;
using System.IO;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Core.Model.DataLayer
{
    /// <summary>
    /// Provides asynchronous and synchronous methods for dealing with the underlying database. Use the static Instance property to get an instance.
    /// </summary>
    public class EntityDatabase : IEntityDatabase, IDisposable
    {
        /// <summary>
        /// Backing field for Instance, set once on first access while _instancelock is held.
        /// </summary>
        private static IEntityDatabase _instance;
        private static object _instancelock = new object();
        private readonly SQLiteConnection _connection;
        private readonly SQLiteAsyncConnection _asyncConnection;
        /// <summary>
        /// This lock is static, so every EntityDatabase instance shares it; it serializes the
        /// constructor and every synchronous operation, even across instances.
        /// </summary>
        private static readonly object _lock = new object(); 
        /// <summary>
        /// Assigned twice in the constructor; both connections use the value built after the file
        /// checks.
        /// </summary>
        private SQLiteConnectionString _connectionString;
        /// <summary>
        /// Gets a singleton instance of IEntityDatabase
        /// </summary>
        /// <value>Singleton instance of IEntityDatabase </value>
        public static IEntityDatabase Instance
        {
            get
            {
                // The lock makes concurrent first accesses build only one EntityDatabase, and that
                // one uses the default file name.
                lock (_instancelock)
                {
                    if (_instance == null)
                    {
                        _instance = new EntityDatabase(); 
                    }

                    return _instance;
                }

            }
        }

        const string DatabaseFilename = "LFMobileDatabase.db3";
        /// <summary>
        /// This field is static and is overwritten on each constructor run; the value read or
        /// generated there keys both connections and any migration.
        /// </summary>
        private static string Passphrase;
        const string SecureKey = "Passphrase";
        const string KeyFile = "Key";
        
        /// <summary>
        /// Generates a random string of a certain length with alpha-numeric characters 
        /// </summary>
        /// <param name="length">Length of the random string</param>
        /// <returns></returns>
        private static string GenerateRandomString(int length)
        {
            // The set has 62 characters: indexes 0-9 are digits, 10-35 are upper case and 36-61
            // are lower case.
            var charSet = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
            var finalString = new StringBuilder(length);
            using (var random = RandomNumberGenerator.Create())
            {
                var buffer = new byte[4];
                for (var i = 0; i < length; i++)
                {
                    random.GetBytes(buffer);
                    // Each character uses 4 fresh random bytes read as an unsigned 32-bit value;
                    // for example, 100 % 62 = 38 picks 'c'.
                    var value = BitConverter.ToUInt32(buffer, 0);
                    finalString.Append(charSet[(int)(value % (uint)charSet.Length)]);
                }
            }
            return finalString.ToString();
        }

        /// <summary>
        /// Closes all connections
        /// </summary>
        public void Dispose()
        {
            _connection.Close();
            _asyncConnection.CloseAsync();
        }
       
        /// <summary>
        /// An empty dbName selects DatabaseFilename. The whole setup runs under the static _lock,
        /// so it cannot overlap with synchronous operations on any other instance.
        /// </summary>
        public EntityDatabase(String dbName = "")
        {
            lock(_lock)
            {
                var fileStore = Mvx.IoCProvider.Resolve<IMvxFileStore>();
                // On iOS the passphrase lives in secure storage under SecureKey; if the stored
                // value is blank, a new 20-character passphrase is generated and stored.
                if (BaseApp.Platform == PlatformType.iOS)
                {
                    var securityUtil = Mvx.IoCProvider.Resolve<ISecurityUtil>();
                    Passphrase = securityUtil.GetSecureValue(SecureKey);
                    if (String.IsNullOrWhiteSpace(Passphrase))
                    {
                        Passphrase = GenerateRandomString(20);
                        try
                        {
                            securityUtil.SetSecureValue(SecureKey, Passphrase);
                        }
                        catch (Exception)
                        {
                            Passphrase = "";
                        }
                    }
                }
                else
                {
                    byte[] keyBytes;
                    // On other platforms the passphrase is kept in KeyFile, encrypted with
                    // DeviceEncrypt. If the file is missing or cannot be read, the else branch
                    // generates a new passphrase and overwrites the file.
                    if (fileStore.Exists(KeyFile) && fileStore.TryReadBinaryFile(KeyFile, out keyBytes))
                    {
                        var securedKeyBytes = Mvx.IoCProvider.Resolve<ISecurityUtil>().DeviceDecrypt(keyBytes, SecureKey);
                        // When decryption returns null, Passphrase keeps whatever value the static
                        // field already had.
                        if (securedKeyBytes != null)
                        {
                            // only decode when having valid bytes, Bytes.Length < 20 could be invalid
                            Passphrase = Encoding.Unicode.GetString(securedKeyBytes, 0, securedKeyBytes.Length);
                        }
                    }
                    else
                    {
                        Passphrase = GenerateRandomString(20);
                        // The passphrase is encoded as UTF-16 here to match the decode above, so
                        // the next start reads back the same passphrase.
                        var encryptedKeyBytes = Mvx.IoCProvider.Resolve<ISecurityUtil>().DeviceEncrypt(Encoding.Unicode.GetBytes(Passphrase), SecureKey);
                        fileStore.WriteFile(KeyFile, encryptedKeyBytes);
                    }
                }

                if (string.IsNullOrEmpty(dbName))
                {
                    dbName = DatabaseFilename;
                }

                // Resolves the store-relative name to the native file path that sqlite-net opens.
                var path = fileStore.NativePath(dbName);

                // If the file does not exist, every check is skipped and the connections below
                // create a new keyed database at path.
                if (fileStore.Exists(dbName))
                {
                    using (var reader = fileStore.OpenRead(dbName))
                    {
                        byte[] header = new byte[6];
                        reader.Read(header, 0, 6); // block read, because stream does not guarantees to fill up the whole array
                        var prefix = new char[6] { 'S', 'Q', 'L', 'i', 't', 'e' };
                        var isSqlite = true;
                        // An unencrypted SQLite file starts with the text "SQLite", and a keyed
                        // file does not, so any mismatch in the first six bytes sends the file to
                        // the keyed branch.
                        for (int i = 0; i < 6; i++)
                        {
                            if (header[i] != prefix[i])
                            {
                                isSqlite = false;
                                break;
                            }
                        }

                        if (isSqlite) //do migration to encrypted db
                        {
                            // The plain database is exported into a keyed copy at path.tmp, which
                            // then replaces the original. Failures are swallowed, and the original
                            // stays if the export did not complete.
                            var tmp = path + ".tmp";
                            // Opened without a key because the file is still plain.
                            var nonEncConn = new SQLiteConnection(path, false) { Trace = false };
                            var exported = false;

                            try
                            {
                                // Apostrophes are doubled so the path and the passphrase stay
                                // valid SQL string literals.
                                nonEncConn.Execute($"ATTACH DATABASE '{(tmp ?? "").Replace("'", "''")}' AS encrypted KEY '{(Passphrase ?? "").Replace("'", "''")}';"); //must be on its own, dont combine with next statement
                                // sqlcipher_export copies the schema and data from the main
                                // database into the attached keyed one; it is invoked through a
                                // SELECT, which is why Query is used.
                                nonEncConn.Query<int>("SELECT sqlcipher_export('encrypted');");
                                nonEncConn.Execute("DETACH DATABASE encrypted;");
                                exported = true;
                            }
                            catch (Exception)
                            {
                            }
                            finally
                            {
                                nonEncConn.Close();
                            }

                            // Only a finished export replaces the original; ATTACH alone leaves an
                            // empty path.tmp behind.
                            if (exported)
                            {
                                // Replaces the plain file with the keyed copy, so the connections
                                // opened below apply the passphrase to an encrypted file.
                                fileStore.TryMove(tmp, path, true);
                            }
                        }
                        else
                        {
                            // Any file that is not plain SQLite is opened with the current
                            // passphrase and probed by reading sqlite_master.
                            _connectionString = new SQLiteConnectionString(path, false, Passphrase);

                            using (var conn = new SQLiteConnection(_connectionString))
                            {
                                try
                                {
                                    conn.Query<int>("SELECT count(*) FROM sqlite_master");
                                }
                                catch (Exception)
                                {
                                    // A failing probe means the file cannot be read with this
                                    // passphrase, for example after a new key was generated. The
                                    // database, the _Caches and _Offline folders, and every
                                    // root-level .sqlite file are then removed so the app starts
                                    // empty.
                                    fileStore.DeleteFile(dbName);
                                    if (fileStore.FolderExists("_Caches"))
                                    {
                                        fileStore.DeleteFolder("_Caches", true);
                                    }

                                    if (fileStore.FolderExists("_Offline"))
                                    {
                                        fileStore.DeleteFolder("_Offline", true);
                                    }

                                    var allFiles = fileStore.GetFilesIn("");
                                    foreach (var f in allFiles.ToList())
                                    {
                                        if (f.EndsWith(".sqlite"))
                                        {
                                            fileStore.DeleteFile(f);
                                        }
                                    }
                                }
                            }
                        }
                    }                       
                }

                //files are good, we can continue now
                _connectionString = new SQLiteConnectionString(path, false, Passphrase);
                // Both connections share one connection string, so they open the same file with
                // the same key, and a missing file is created here.
                _connection = new SQLiteConnection(_connectionString);
                _asyncConnection = new SQLiteAsyncConnection(_connectionString);
            }
        }

        /// <summary>
        /// Every operation goes through these virtual properties rather than the fields, so a
        /// subclass that overrides them redirects all calls.
        /// </summary>
        protected virtual SQLiteConnection Connection
        {
            get
            {
                return _connection;
            }
        }



        protected virtual SQLiteAsyncConnection AsyncConnection
        {
            get
            {
                return _asyncConnection;
            }
        }

        /// <inheritdoc/>
        public void EnsureTableCreated<T>() where T : IEntity, new()
        {
            lock(_lock)
            {
                // sqlite-net's CreateTable creates the table only when it is absent and adds any
                // newly mapped columns, so calling it before every repository operation keeps
                // existing rows.
                Connection.CreateTable<T>();
            }

        }

        /// <summary>
        /// This semaphore belongs to each instance and has a count of 1, so at most one
        /// asynchronous operation of this object runs at a time. SemaphoreSlim is not reentrant, so
        /// a method that holds it must not call another method here that waits on it.
        /// </summary>
        private readonly SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1);
       
        public async Task EnsureTableCreatedAsync<T>() where T : class, IEntity, new()
        {
            try
            {
                await _semaphoreSlim.WaitAsync();
                await AsyncConnection.CreateTableAsync<T>();
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }



        /// <inheritdoc/>
        public TableMapping GetMapping(Type type)
        {
            lock(_lock)
            {
                return Connection.GetMapping(type);
            }
        }


        public async Task<TableMapping> GetMappingAsync<T>()
        {
            try
            {
                await _semaphoreSlim.WaitAsync();
                // Reads the mapping from the synchronous connection that the async connection
                // wraps.
                return AsyncConnection.GetConnection().GetMapping<T>();
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }


        /// <inheritdoc/>
        public IEnumerable<T> GetItems<T>() where T : class, IEntity, new()
        {
            lock(_lock)
            {
                // ToList runs the query while the lock is held; returning the deferred table query
                // would read the database after the lock is released.
                return Connection.Table<T>().Select(i => i).ToList();
            }
        }

        public async Task<IEnumerable<T>> GetItemsAsync<T>() where T : class, IEntity, new()
        {
            try
            {
                await _semaphoreSlim.WaitAsync();
                return (await AsyncConnection.Table<T>().ToListAsync()).Select(i => i).ToList();
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }


        /// <inheritdoc/>
        public T GetItem<T>(int id) where T : class, IEntity, new()
        {
            lock(_lock)
            {
                // sqlite-net turns this predicate into a WHERE on Id and returns null when no row
                // matches.
                return Connection.Table<T>().FirstOrDefault(x => x.Id == id);
            }
        }

        public async Task<T> GetItemAsync<T>(int id) where T : class, IEntity, new()
        {
            try
            {
                await _semaphoreSlim.WaitAsync();
                // Loads every row of the table, then picks the matching Id in memory; returns null
                // when none matches.
                return (await AsyncConnection.Table<T>().ToListAsync()).FirstOrDefault(x => x.Id == id);
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }

        // This is specific for tasks that need to call another method to complete. Since the EntityDatabase shares
        // the same SQLiteAsyncConnection, you cannot lock the database twice in the same context. If one task attempts
        // to hold a lock when it enters GetItemAsyncWithoutLock, you will be stuck.
        // Tasks that contain multiple calls of another task should be refactored so that it only locks the most parent
        // task.
        public async Task<T> GetItemAsyncWithoutLock<T>(int id) where T : class, IEntity, new()
        {
            // Performs the same lookup as GetItemAsync without taking _semaphoreSlim.
            return (await AsyncConnection.Table<T>().ToListAsync()).FirstOrDefault(x => x.Id == id);
        }


        /// <inheritdoc/>
        public List<T> Query<T>(string query, params object[] args) where T : class, new()
        {
            lock(_lock)
            {
                // The args bind to ? placeholders in order; for example, Query("... WHERE EntryId
                // = ?", 7) returns rows whose EntryId is 7.
                return Connection.Query<T>(query, args);
            }
        }

        public async Task<List<T>> QueryAsync<T>(string query, params object[] args) where T : class, new()
        {
            try
            {
                await _semaphoreSlim.WaitAsync();
                return await AsyncConnection.QueryAsync<T>(query, args);
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }

        /// <inheritdoc/>
        public int Execute(string query, params object[] args)
        {
            lock(_lock)
            {
                // Returns the number of rows changed as SQLite reports it, such as the rows
                // removed by a DELETE.
                return Connection.Execute(query, args);
            }
        }

        public async Task<int> ExecuteAsync(string query, params object[] args)
        {
            try
            {
                await _semaphoreSlim.WaitAsync();
                return await AsyncConnection.ExecuteAsync(query, args);
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }


        /// <inheritdoc/>
        public int SaveItem<T>(T item) where T : class, IEntity, new()
        {
            lock(_lock)
            {
                // Saves by Id: an existing row is updated, otherwise the item is inserted. GetItem
                // takes _lock again, which a C# lock allows on the same thread.
                if (GetItem<T>(item.Id) != null)
                {
                    return Connection.Update(item);
                }
                else
                {
                    return Connection.Insert(item);
                }
            }
        }


        public async Task<int> SaveItemAsync<T>(T item) where T : class, IEntity, new()
        {
            try
            {
                await _semaphoreSlim.WaitAsync();

                // Uses the no-lock variant because this call already holds _semaphoreSlim, and
                // GetItemAsync would wait on it forever.
                if (await GetItemAsyncWithoutLock<T>(item.Id) != null)
                {
                    return await AsyncConnection.UpdateAsync(item);
                }
                else
                {
                    return await AsyncConnection.InsertAsync(item);
                }
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }


        /// <inheritdoc/>
        public int SaveAllItems<T>(IEnumerable<T> items, bool withCheck = true) where T : class, IEntity, new()
        {
            lock(_lock)
            {
                // With withCheck set to false, the existence lookups are skipped and every item is
                // inserted in a single transaction.
                if (!withCheck)
                {
                    return Connection.InsertAll(items, true);
                }

                List<T> updateList = new List<T>();
                List<T> insertList = new List<T>();
                // Example: with Ids 5, 9, 9 and only 5 stored, 5 goes to updateList, the first 9
                // goes to insertList, and the second 9 is dropped because insertList already holds
                // that Id. Repeats of a stored Id are all updated.
                foreach (var item in items)
                {
                    if (GetItem<T>(item.Id) != null)
                    {
                        updateList.Add(item);
                    }
                    else if (insertList.All(i => i.Id != item.Id))
                    {
                        insertList.Add(item);
                    }
                }

                // Returns the updated rows plus the inserted rows; updates run one by one, and
                // inserts run in a single transaction.
                var updatedCount = updateList.Sum(updateItem => Connection.Update(updateItem)) + Connection.InsertAll(insertList, true);


                return updatedCount;
            }
        }

        /// <summary>
        /// Saves a list of items to the default table
        /// </summary>
        public async Task<int> SaveAllItemsAsync<T>(IEnumerable<T> items, bool withCheck = true) where T : class, IEntity, new()
        {
            try
            {
                await _semaphoreSlim.WaitAsync();

                if (!withCheck)
                {
                    return await AsyncConnection.InsertAllAsync(items, true);
                }

                List<T> updateList = new List<T>();
                List<T> insertList = new List<T>();
                foreach (var item in items)
                {
                    // Lookups use the no-lock variant because _semaphoreSlim is already held; the
                    // split into updateList and insertList follows SaveAllItems.
                    if (await GetItemAsyncWithoutLock<T>(item.Id) != null)
                    {
                        updateList.Add(item);
                    }
                    else if (insertList.All(i => i.Id != item.Id))
                    {
                        insertList.Add(item);
                    }
                }
                int updatedCount = 0;
                foreach (var item in updateList)
                {
                    updatedCount += await AsyncConnection.UpdateAsync(item);
                }
                // Updates are awaited one after another, then the new items are inserted in one
                // transaction.
                return updatedCount + await AsyncConnection.InsertAllAsync(insertList, true);
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }

        /// <inheritdoc/>
        public int DeleteItem<T>(int id) where T : IEntity, new()
        {
            lock(_lock)
            {
                // Deletes by primary key and returns the number of rows removed, or 0 when the Id
                // is absent.
                return Connection.Delete<T>(id);
            }
        }

        public async Task<int> DeleteItemAsync<T>(int id) where T : IEntity, new()
        {
            try
            {
                await _semaphoreSlim.WaitAsync();
                // Runs the synchronous Delete on the connection that the async connection wraps,
                // while the semaphore is held.
                return AsyncConnection.GetConnection().Delete<T>(id);
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }


        /// <inheritdoc/>
        public int DeleteAllItems<T>() where T : IEntity, new()
        {
            lock(_lock)
            {
                // Clears the table by dropping and recreating it, so all rows go at once and the
                // table exists again afterwards.
                Connection.DropTable<T>();
                // The returned value is CreateTable's result cast to int; it describes table
                // creation and does not count the removed rows.
                return (int)Connection.CreateTable<T>();
            }

        }

        public async Task<int> DeleteAllItemsAsync<T>() where T : class, IEntity, new()
        {
            try
            {
                await _semaphoreSlim.WaitAsync();
                // Performs the same drop and recreate on the wrapped synchronous connection,
                // inside the semaphore.
                AsyncConnection.GetConnection().DropTable<T>();
                return (int)AsyncConnection.GetConnection().CreateTable<T>();
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }
    }
}
