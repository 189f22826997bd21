namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces
{
    /// <summary>
    /// Contract for a keyed in-memory object store. StoreObject creates the key, and callers keep
    /// it so they can fetch or remove the object later.
    /// </summary>
    public interface IObjectStorageService
    {
        /// <summary>
        /// Get Object with a key
        /// </summary>
        /// <param name="key">key</param>
        /// <returns>object stored</returns>
        object GetObject(string key);

        /// <summary>
        /// Get Object with key
        /// </summary>
        /// <typeparam name="T">type of object</typeparam>
        /// <param name="key">key</param>
        /// <returns>casted object</returns>
        T GetObject<T>(string key);

        /// <summary>
        /// remove a key value pair
        /// </summary>
        /// <param name="key">key</param>
        void RemoveObject(string key);

        /// <summary>
        /// Store object with a randomly generated Guid
        /// </summary>
        /// <param name="o">object</param>
        /// <returns>key of the object</returns>
        string StoreObject(object o);
    }
}
