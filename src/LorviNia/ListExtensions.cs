/*
 * Extension helpers that take an element out of a List<T> and return it, then either remove it or
 * overwrite its slot with default(T). Alongside them are a sliding-window TakeLast, an in-place
 * shuffle driven by QualeniaRandom and a single-pass MaxBy. The removing variants shift later
 * indices down and shrink Count. The MakeNull variants keep Count and every index stable, which
 * matters when other code holds positions into the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.belvaro;
using UnityEngine;

namespace LorviNia
{
    public static class ListExtensions
    {
        public static T GetAndRemove<T>(this List<T> list, int index)
        {
            // An out-of-range index throws here, before anything is removed.
            var ret = list[index];
            list.RemoveAt(index);
            return ret;
        }
        
        public static T GetAndMakeNull<T>(this List<T> list, int index)
        {
            var ret = list[index];
            // Count and indices stay unchanged; for value types the slot becomes the type's
            // default, such as 0, rather than null.
            list[index] = default(T);
            return ret;
        }

        public static T FirstAndRemove<T>(this List<T> list)
        {
            var found = list.FirstOrDefault();
            
            // An empty list yields default(T); for reference types that null is returned without
            // touching the list.
            if (found == null)
            {
                return found;
            }
            list.Remove(found);
            return found;
        }

        public static T FindAndRemove<T>(this List<T> list, Func<T, bool> predicate)
        {
            var found = default(T);
            // First throws InvalidOperationException when nothing matches; List.Remove then
            // deletes the first element equal to the match.
            found = list.First(predicate);
            list.Remove(found);
            return found;
        }

        public static T FindAndMakeNull<T>(this List<T> list, Func<T, bool> predicate)
        {
            var found = list.First(predicate);
            // IndexOf finds the slot by equality, so the first element equal to the match is the
            // one overwritten.
            int i = list.IndexOf(found);
            list[i] = default(T);
            return found;
        }

        public static T LastAndRemove<T>(this List<T> list)
        {
            // Last throws on an empty list, so nothing is removed in that case.
            var found = list.Last();
            list.RemoveAt(list.Count - 1);
            return found;
        }

        public static T LastAndMakeNull<T>(this List<T> list)
        {
            var found = list.Last();
            int i = list.Count - 1;
            list[i] = default(T);
            return found;
        }
        
        public static IEnumerable<T> TakeLast<T>(this IEnumerable<T> collection, int n)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            if (n < 0)
            {
                throw new ArgumentOutOfRangeException("n", "n must be 0 or greater");
            }
            // Keeps at most n items: each new item is appended and the oldest dropped once the
            // window overflows. For 1,2,3,4,5 with n=2 the window ends as 4,5, and n=0 gives an
            // empty result; the source is read fully at call time.
            var items = new LinkedList<T>();
            foreach (var item in collection)
            {
                items.AddLast(item);
                if (items.Count > n)
                    items.RemoveFirst();
            }
            return items;
        }

        public static List<T> ShuffleList<T>(this List<T> list, QualeniaRandom random=null)
        {
            QualeniaRandom inner_random = random ?? new QualeniaRandom();
            int n = list.Count;
            // Backward Fisher-Yates: position n swaps with a random index in 0..n, permuting the
            // list in place and returning the same instance. Range rejects bounds above 0x7fff, so
            // a list longer than 32767 throws on the first draw; passing a seeded QualeniaRandom
            // makes the order repeatable.
            while (n > 1)
            {
                n--;
                int k = inner_random.Range(n + 1);
                T value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
            return list;
        }



        /// <summary>
        /// Returns the maximum value in a generic sequence.
        /// </summary>
        /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <param name="source">The sequence to determine the maximum value of.</param>
        /// <returns>The maximum value in the sequence.</returns>
        public static TSource MaxBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector)
        {
            return source.MaxBy(selector, null);
        }

        /// <summary>
        /// Returns the maximum value in a generic sequence.
        /// </summary>
        /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <param name="source">The sequence to determine the maximum value of.</param>
        /// <param name="comparer">The <see cref="IComparer{T}"/> to use to compare values.</param>
        /// <returns>The maximum value in the sequence.</returns>
        public static TSource MaxBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector, IComparer<TKey> comparer)
        {
            if (source == null) throw new ArgumentNullException("source");
            if (selector == null) throw new ArgumentNullException("selector");
            comparer = comparer ?? Comparer<TKey>.Default;

            using (var sourceIterator = source.GetEnumerator())
            {
                if (!sourceIterator.MoveNext())
                {
                    throw new InvalidOperationException("Sequence contains no elements");
                }
                var max = sourceIterator.Current;
                var maxKey = selector(max);
                while (sourceIterator.MoveNext())
                {
                    var candidate = sourceIterator.Current;
                    var candidateProjected = selector(candidate);
                    // Strictly greater keeps the earliest element on ties, so keys 3,5,5 return
                    // the first 5; an empty source throws before the selector is ever called.
                    if (comparer.Compare(candidateProjected, maxKey) > 0)
                    {
                        max = candidate;
                        maxKey = candidateProjected;
                    }
                }
                return max;
            }
        }
    }
}
