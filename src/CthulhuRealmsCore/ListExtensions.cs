/*
 * List helpers that take an item out and return it. Some remove it, shifting later items down.
 * Others overwrite its slot with default(T), so the count and the other indexes stay the same.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CthulhuRealmsCore
{
    public static class ListExtensions
    {
        #region List
        /// <summary>
        /// Out-of-range indexes throw; items after the index shift down by one.
        /// </summary>
        public static T GetAndRemove<T>(this List<T> list, int index)
        {
            T item = list[index];
            list.RemoveAt(index);
            return item;
        }
        /// <summary>
        /// Leaves default(T) in the slot, so the indexes of the other items do not change.
        /// </summary>
        public static T GetAndMakeNull<T>(this List<T> list, int index)
        {
            T item = list[index];
            list[index] = default(T);
            return item;
        }

        /// <summary>
        /// Throws on an empty list. Remove deletes the first element equal to the item.
        /// </summary>
        public static T FirstAndRemove<T>(this List<T> list)
        {
            T item = list.First();
            list.Remove(item);
            return item;
        }


        /// <summary>
        /// First throws InvalidOperationException when nothing matches. Remove then deletes the
        /// first element equal to the match.
        /// </summary>
        public static T FindAndRemove<T>(this List<T> list, Func<T, bool> predicate)
        {
            T item = default(T);
            item = list.First(predicate);
            list.Remove(item);
            return item;
        }
        public static T FindAndMakeNull<T>(this List<T> list, Func<T, bool> predicate)
        {
            // IndexOf finds the first equal element, which is the one First returned unless an
            // equal element sits earlier.
            T item = list.First(predicate);
            int index = list.IndexOf(item);
            list[index] = default(T);
            return item;
        }

        /// <summary>
        /// Removes by index rather than by value, so an equal earlier item is left in place. Throws
        /// on an empty list.
        /// </summary>
        public static T LastAndRemove<T>(this List<T> list)
        {
            T item = list.Last();
            list.RemoveAt(list.Count - 1);
            return item;
        }

        public static T LastAndMakeNull<T>(this List<T> list)
        {
            T item = list.Last();
            int index = list.Count - 1;
            list[index] = default(T);
            return item;
        }
        #endregion
    }
}
