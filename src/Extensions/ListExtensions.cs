namespace Tidiness.Extensions
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    internal static class ListExtensions
    {
        /// <summary>
        /// Moves the item at index by direction and returns its new index; a move past either end
        /// throws before the list is touched.
        /// </summary>
        public static int Move (this IList list, int index, int direction)
        {
            int newIndex = index + direction;
            if (index < 0 || index >= list.Count || newIndex < 0 || newIndex >= list.Count)
            {
                throw new ArgumentOutOfRangeException("direction");
            }

            object item = list[index];
            list.RemoveAt(index);
            list.Insert(newIndex, item);

            return newIndex;
        }

        /// <summary>
        /// Orders the items by their text, as the lists show them.
        /// </summary>
        public static void SortAsc (this IList list)
        {
            Refill(list, list.Cast<object>().OrderBy(item => item.ToString()).ToList());
        }

        public static void SortDesc (this IList list)
        {
            Refill(list, list.Cast<object>().OrderByDescending(item => item.ToString()).ToList());
        }

        private static void Refill (IList list, List<object> items)
        {
            list.Clear();
            foreach (object item in items)
            {
                list.Add(item);
            }
        }
    }
}
