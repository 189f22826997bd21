using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Util
{
    /// <summary>
    /// Extension methods for enumerable.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// A null sequence counts as 0. Collections report Count without being enumerated.
        /// </summary>
        public static int Count(this System.Collections.IEnumerable enumerable)
        {
            if (enumerable == null)
            {
                return 0;
            }

            if (enumerable is System.Collections.ICollection collection)
            {
                return collection.Count;
            }

            // A generic collection that is not a non-generic one (the folder picker's view model
            // is its own IList<T> and enumerator) reports its Count as well.
            var genericCollection = enumerable.GetType().GetInterface("ICollection`1");
            if (genericCollection != null)
            {
                return (int)genericCollection.GetProperty("Count").GetValue(enumerable);
            }

            System.Collections.IEnumerator enumerator = enumerable.GetEnumerator();

            int count = 0;
            while (enumerator.MoveNext())
            {
                count++;
            }

            return count;
        }

        /// <summary>
        /// Returns the element's position in the item collection.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static int GetPosition<T>(this IEnumerable<T> items, T item)
        {
            if (items == null)
            {
                return -1;
            }

            if (items is IList<T> list)
            {
                return list.IndexOf(item);
            }

            IEnumerator<T> enumerator = items.GetEnumerator();
            int position = 0;
            while (enumerator.MoveNext())
            {
                if (enumerator.Current == null)
                {
                    if (item == null)
                    {
                        return position;
                    }
                }
                else if (enumerator.Current.Equals(item))
                {
                    return position;
                }
                position++;
            }

            return -1;
        }

        /// <summary>
        /// Returns the element at the specified position.
        /// </summary>
        /// <param name="items"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public static T ElementAt<T>(this IEnumerable<T> items, int position)
        {
            if (items == null)
            {
                return default(T);
            }

            if (items is IList<T> list)
            {
                return list[position];
            }

            IEnumerator<T> enumerator = items.GetEnumerator();
            for (int index = 0; index <= position; index++)
            {
                enumerator.MoveNext();
            }
            return enumerator.Current;
        }
    }
}
