/*
 * LINQ-based helpers the AI uses to pick list items by a score function or at random.
 */
using System.Collections.Generic;
using System.Linq;

namespace CthulhuRealmsCore
{
    internal class ScoreItem<T>
    {
        public T value;
        public float score;
    }

    public static class AiUtils
    {
        /// <summary>
        /// OrderByDescending is stable, so ties go to the earliest item: scores [2, 5, 5] pick the
        /// second item. An empty list gives default(T), and so does a best score of 0 or less when
        /// optional is set.
        /// </summary>
        public static T SelectHighestScore<T>(this List<T> l, System.Func<T,float> f, bool optional = false)
        {
            if (l.Count == 0)
                return default(T);
            var scored = l.Select(x => new ScoreItem<T> { value = x, score = f(x) });
            var best = scored.OrderByDescending(x => x.score).First();
            if ((optional) && (best.score <= 0))
                return default(T);
            return best.value;
        }

        public static List<T> SelectHighestScore<T>(this List<T> l, System.Func<T, float> f, int n)
        {
            if (l.Count == 0) return new List<T>();
            // When n covers the whole list, the same list instance is returned, not a copy.
            // Otherwise the n highest-scored items come back in descending score order.
            if (l.Count <= n) return l;
            var scored = l.Select(x => new ScoreItem<T> { value = x, score = f(x) });
            scored = scored.OrderByDescending(x => x.score);
            return scored.Take(n).Select(x => x.value).ToList();       
        }


        public static T SelectRandom<T>(this IList<T> l)
        {
            if (l.Count == 0)
                return default(T);
            if (l.Count == 1)
                return l[0];
            // Range with int bounds excludes the upper bound, so r1 is always a valid index.
            var r1 = UnityEngine.Random.Range(0, l.Count);
            return l[r1];
        }

        public static List<T> SelectNRandom<T>(this IList<T> l, int n)
        {
            if (l.Count == 0)
                return new List<T>();
            if (l.Count <= n)
                return new List<T>(l);

            List<T> rv = new List<T>();
            // Picks without replacement by removing each chosen item from a copy, which leaves l
            // untouched.
            List<T> copy = new List<T>(l);
            for(var i = 0; i < n; i++)
            {
                var r = UnityEngine.Random.Range(0, copy.Count);
                rv.Add(copy[r]);
                copy.RemoveAt(r);
            }
            return rv;
        }
    }
}
