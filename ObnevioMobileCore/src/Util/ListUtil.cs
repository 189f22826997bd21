/*
 * Compares two lists as sets: a null list on either side gives false, and order and duplicates are
 * ignored, so [1,1,2] equals [2,1].
 */
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.Mobile.Core.Util
{
    public class ListUtil<T>
    {
        public static bool AreEqual(List<T> list1, List<T> list2)
        {
            if (list1 == null || list2 == null)
            {
                return false;
            }

            IEnumerable<T> firstNotSecond = list1.Except(list2);
            IEnumerable<T> secondNotFirst = list2.Except(list1);

            return !firstNotSecond.Any() && !secondNotFirst.Any();
        }
    }
}
