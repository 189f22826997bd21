using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using System;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Service
{
    /// <summary>
    /// Keeps objects in memory under generated keys, so that an object can be handed to a view
    /// model that is only given a string.
    /// </summary>
    public class ObjectStorageService : IObjectStorageService
    {
        private readonly Dictionary<string, object> _objects = new Dictionary<string, object>();

        /// <summary>
        /// Returns null for a key that is not stored.
        /// </summary>
        public object GetObject(string key)
        {
            if (key == null)
            {
                return null;
            }
            lock (_objects)
            {
                object o;
                return _objects.TryGetValue(key, out o) ? o : null;
            }
        }

        /// <summary>
        /// Returns the default of T for a key that is not stored or holds another type.
        /// </summary>
        public T GetObject<T>(string key)
        {
            var o = GetObject(key);
            return o is T ? (T)o : default(T);
        }

        public void RemoveObject(string key)
        {
            if (key == null)
            {
                return;
            }
            lock (_objects)
            {
                _objects.Remove(key);
            }
        }

        public string StoreObject(object o)
        {
            var key = NewGuid().ToString();
            lock (_objects)
            {
                _objects[key] = o;
            }
            return key;
        }

        private static Guid NewGuid()
        {
            return Mvx.IoCProvider.CanResolve<IGuidUtil>() ? Mvx.IoCProvider.Resolve<IGuidUtil>().NewGuid() : Guid.NewGuid();
        }
    }
}
