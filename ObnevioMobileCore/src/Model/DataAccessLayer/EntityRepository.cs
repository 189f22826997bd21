using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.DataLayer;
using MvvmCross;
using System;
using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Core.Model.DataAccessLayer
{
    /// <summary>
    /// A repository for an offline entity
    /// </summary>
    /// <typeparam name="T"><see cref="IEntity"/> subclass</typeparam>
    public class EntityRepository<T> where T : class, IEntity, new()
    {
        /// <summary>
        /// Every public operation calls this first, so callers never hit a missing table on first
        /// use.
        /// </summary>
        public void EnsureTableCreated()
        {
            _db.EnsureTableCreated<T>();
        }

        public async Task EnsureTableCreatedAsync()
        {

            await _db.EnsureTableCreatedAsync<T>();
        }

        public void EnsureTableCreated<TTable>() where TTable :  IEntity, new()
        {
            _db.EnsureTableCreated<TTable>();
        }

        public async Task EnsureTableCreatedAsync<TTable>() where TTable : class, IEntity, new()
        {
            await _db.EnsureTableCreatedAsync<TTable>();
        }

        /// <summary>
        /// Static per closed generic type, so each entity type gets its own single-threaded queue
        /// for SaveAllEntities.
        /// </summary>
        private static readonly LimitedConcurrencyLevelTaskScheduler _taskScheduler;
        static EntityRepository()
        {
            _taskScheduler = new LimitedConcurrencyLevelTaskScheduler(1);
        }

        /// <summary>
        /// Database being accessed by the repository
        /// </summary>
        IEntityDatabase _db = Mvx.IoCProvider.Resolve<IEntityDatabase>();

        /// <summary>
        /// Gets an entity from datbase, ensuring the table is created first <see cref="IEntity"/>
        /// </summary>
        /// <param name="id">ID of the entity in the database</param>
        /// <returns>Returns entity in database with ID matching id, or null if not found</returns>
        public T GetEntity(int id)
        {
            EnsureTableCreated();
            return _db.GetItem<T>(id);
        }

        /// <summary>
        /// The table is created synchronously under _lock before the async read starts.
        /// </summary>
        public Task<T> GetEntityAsync(int id)
        {
            EnsureTableCreated();
            return _db.GetItemAsync<T>(id);
        }

        /// <summary>
        /// Gets a list of all entities in database, ensuring the table is created first <see cref="IEntity"/>
        /// </summary>
        /// <returns>Returns a collection of entities</returns>
        public IEnumerable<T> GetEntities()
        {
            EnsureTableCreated();
            return _db.GetItems<T>();
        }

        public Task<IEnumerable<T>> GetEntitiesAsync()
        {
            EnsureTableCreated();
            return _db.GetItemsAsync<T>();
        }

        /// <summary>
        /// Executes a query on the Native queries wit SQLLite.Net ORM, ensuring the table is created first
        /// </summary>
        /// <param name="query">The SQL query to execute on the object. This <see cref="IEntity"/> object must have properties annotated with DataAnnotations attribute</param>
        /// <param name="args">Parameters for the SQL query</param>
        /// <returns>A collection of objects matching query results</returns>
        public List<T> Query(string query, params object[] args)
        {
            EnsureTableCreated();
            return _db.Query<T>(query, args);
        }

        public Task<List<T>> QueryAsync(string query, params object[] args)
        {
            EnsureTableCreated();
            return _db.QueryAsync<T>(query, args);
        }

        /// <summary>
        /// Executes a query on the SQLite database using Raw SQL, ensuring the table is created first
        /// </summary>
        /// <typeparam name="TRow">Respresents an object with a list of properties that will be mapped to </typeparam>
        /// <param name="query">Raw SQL query to execute</param>
        /// <param name="args">Parameters for the SQL query</param>
        /// <returns>A collection of TRow objects matching query results</returns>
        public List<TRow> Query<TRow>(string query, params object[] args) where TRow : class, new()
        {
            EnsureTableCreated();
            return _db.Query<TRow>(query, args);
        }

        public Task<List<TRow>> QueryAsync<TRow>(string query, params object[] args) where TRow : class, new()
        {
            EnsureTableCreated();
            return _db.QueryAsync<TRow>(query, args);
        }

        /// <summary>
        /// Executes a query on the SQLite database using Raw SQL, ensuring the table is created first
        /// </summary>
        /// <param name="query">Raw SQL query to execute</param>
        /// <param name="args">Parameters for the SQL query</param>
        /// <returns>Returns the number of rows affected</returns>
        public int Execute(string query, params object[] args)
        {
            EnsureTableCreated();
            return _db.Execute(query, args);
        }

        public Task<int> ExecuteAsync(string query, params object[] args)
        {
            EnsureTableCreated();
            return _db.ExecuteAsync(query, args);
        }


        /// <summary>
        /// Saves all Entities, using a background thread with concurrency level 1. The save all entities operation is first to enter the queue gets to execute first.
        /// </summary>
        /// <param name="rs">List of entities to save</param>
        public virtual void SaveAllEntities(List<T> rs, bool withCheck = true)
        {
            EnsureTableCreated();
            // The save is queued and not awaited, so the data may not be written yet when this
            // returns, and any exception from the save is never observed.
            new TaskFactory(_taskScheduler).StartNew(() => { return _db.SaveAllItems(rs, withCheck); });
        }

        public virtual async Task SaveAllEntitiesAsync(List<T> rs, bool withCheck = true)
        {
            EnsureTableCreated();
            await _db.SaveAllItemsAsync(rs, withCheck);
        }

        /// <summary>
        /// Saves a single <see cref="IEntity"/> to the database
        /// </summary>
        /// <param name="r">Entity to save</param>
        public virtual void SaveEntity(T r)
        {
            EnsureTableCreated();
            _db.SaveItem(r);
        }

        /// <summary>
        /// Any failure during the save is passed on to the caller, so callers can tell whether the
        /// entity was stored.
        /// </summary>
        public virtual async Task SaveEntityAsync(T r)
        {
            EnsureTableCreated();
            try
            {
                await _db.SaveItemAsync(r);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Deletes an entity from the database
        /// </summary>
        /// <param name="id"></param>
        public virtual int DeleteEntity(int id)
        {
            EnsureTableCreated();
            return _db.DeleteItem<T>(id);
        }

        public virtual Task<int> DeleteEntityAsync(int id)
        {
            EnsureTableCreated();
            return _db.DeleteItemAsync<T>(id);
        }
        /// <summary>
        /// Deletes all entities from database for when it is logging out, ensuring the table is created first
        /// </summary>
        public virtual int DeleteAll()
        {
            EnsureTableCreated();
            return _db.DeleteAllItems<T>();
        }

        public virtual Task<int> DeleteAllAsync()
        {
            EnsureTableCreated();
            return _db.DeleteAllItemsAsync<T>();
        }
    }
}
