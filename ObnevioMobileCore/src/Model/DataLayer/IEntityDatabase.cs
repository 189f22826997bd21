/*
 * Declares entity storage where each operation has a synchronous form and a Task-returning twin.
 * It covers table creation, reads by type or int id, saves of one item or many, and deletes by id
 * or of every item of a type. Query and Execute take a query string with params arguments, and
 * Query's T needs only class and new(), not IEntity.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using MvvmCross;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;

namespace Obnevio.Mobile.Core.Model.DataLayer
{
    public interface IEntityDatabase
    {
        /// <summary>
        /// Creates—if in fact that's needed—a table based on the class
        /// details.
        /// </summary>
        /// <typeparam name="T">The class from which to create the table</typeparam>
        void EnsureTableCreated<T>()
            where T : IEntity, new();

        /// <summary>
        /// Unlike the synchronous EnsureTableCreated, this requires T to be a class. That sync
        /// form, and DeleteItem, DeleteItemAsync and DeleteAllItems, accept any IEntity with a
        /// parameterless constructor, structs included.
        /// </summary>
        Task EnsureTableCreatedAsync<T>()
            where T : class, IEntity, new ();

        IEnumerable<T> GetItems<T>()
            where T : class, IEntity, new();

        Task<IEnumerable<T>> GetItemsAsync<T>()
            where T : class, IEntity, new();

        T GetItem<T>(int id)
            where T : class, IEntity, new();

        Task<T> GetItemAsync<T>(int id)
            where T : class, IEntity, new();

        List<T> Query<T>(string query, params object[] args) where T : class, new();

        Task<List<T>> QueryAsync<T>(string query, params object[] args) where T : class, new();

        int Execute(string query, params object[] args);

        Task<int> ExecuteAsync(string query, params object[] args);

        int SaveItem<T>(T item)
            where T : class, IEntity, new();

        Task<int> SaveItemAsync<T>(T item)
            where T : class, IEntity, new();

        int SaveAllItems<T>(IEnumerable<T> items, bool withCheck = true)
            where T : class, IEntity, new();

        Task<int> SaveAllItemsAsync<T>(IEnumerable<T> items, bool withCheck = true)
            where T : class, IEntity, new();

        int DeleteItem<T>(int id)
            where T : IEntity, new();

        Task<int> DeleteItemAsync<T>(int id)
            where T : IEntity, new();

        int DeleteAllItems<T>()
            where T : IEntity, new();

        Task<int> DeleteAllItemsAsync<T>()
            where T : class, IEntity, new();
    }
}
