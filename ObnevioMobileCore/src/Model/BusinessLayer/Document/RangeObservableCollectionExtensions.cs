using System.Collections.Generic;
using System.Linq;
using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Document
{
    /// <summary>
    /// Inserting a run of pages into a document's page collection.
    /// </summary>
    public static class RangeObservableCollectionExtensions
    {
        /// <summary>
        /// Inserts items in order starting at index (the first item ends up at index); an index
        /// past the end appends them.
        /// </summary>
        public static void InsertRange<T>(this RangeObservableCollection<T> collection, int index, IEnumerable<T> items)
        {
            if (items == null)
            {
                return;
            }
            int position = System.Math.Min(System.Math.Max(index, 0), collection.Count);
            foreach (var item in items.ToList())
            {
                collection.Insert(position++, item);
            }
        }
    }
}
