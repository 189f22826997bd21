// Stands in for MvvmCross 6.4: MvvmCross.Binding.Extensions.MvxEnumerableExtensions (namespace MvvmCross.Binding.Extensions).
using System.Collections;

namespace MvvmCross.Binding.Extensions
{
    /// <summary>
    /// Position, element and count over a non-generic IEnumerable.
    /// </summary>
    public static class MvxEnumerableExtensions
    {
        public static int Count(this IEnumerable items)
        {
            if (items == null)
            {
                return 0;
            }
            if (items is ICollection collection)
            {
                return collection.Count;
            }
            var count = 0;
            foreach (var unused in items)
            {
                count++;
            }
            return count;
        }

        public static int GetPosition(this IEnumerable items, object item)
        {
            if (items == null)
            {
                return -1;
            }
            if (items is IList list)
            {
                return list.IndexOf(item);
            }
            var index = 0;
            foreach (var candidate in items)
            {
                if (Equals(candidate, item))
                {
                    return index;
                }
                index++;
            }
            return -1;
        }

        public static object ElementAt(this IEnumerable items, int position)
        {
            if (items == null)
            {
                return null;
            }
            if (items is IList list)
            {
                return position >= 0 && position < list.Count ? list[position] : null;
            }
            var index = 0;
            foreach (var candidate in items)
            {
                if (index++ == position)
                {
                    return candidate;
                }
            }
            return null;
        }
    }
}
