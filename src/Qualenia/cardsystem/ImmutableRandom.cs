/*
 * Seeded generator whose instances never change. Each draw hands its value to a callback and
 * returns a new ImmutableRandom holding the advanced seed, so callers must keep the returned
 * instance to move forward. Shuffle threads that chain through its successive draws.
 */
using System;
using System.Collections.Generic;

namespace qualenia.cardsystem
{
	public class ImmutableRandom
	{
		public ImmutableRandom()
		{
			Seed = DateTime.Now.Ticks;
		}

		public ImmutableRandom(long seed)
		{
			Seed = seed;
		}

		public long Seed {get; private set;}

		public static long NextSeed(long seed)
		{
			// 64-bit linear congruential step that relies on long multiplication wrapping on
			// overflow.
			return seed * 2862933555777941757L + 3037000493L;
		}

		static int toint(long s)
		{
			return Math.Abs (Convert.ToInt32 (s >> 32));
		}

		public ImmutableRandom NextInt(Action<int> f)
		{
			var n = NextSeed (Seed);
			f (toint (n));
			return new ImmutableRandom(n);
		}

		/// <summary>
		/// This has a subtle bug when using large values and means that the results are not uniformly distributed!
		/// a better option is to use something like http://stackoverflow.com/a/2092170
		/// </summary>
		/// <returns>The int.</returns>
		/// <param name="max">Max.</param>
		/// <param name="f">F.</param>
		public ImmutableRandom NextInt(int max, Action<int> f)
		{
			if (max <= 0) {
				throw new System.ArgumentException ("max=" + max);
			}
			// With max 1 the result is always 0, and the same instance is returned, so the seed
			// does not advance.
			if (max == 1) {
				f (0);
				return this;
			}
			var n = NextSeed (Seed);
			f (toint(n) % max);
			return new ImmutableRandom(n);
		}

		public ImmutableRandom NextInt(int min, int max, Action<int> f)
		{
			var range = max - min;
			if (range <= 0) {
				throw new System.ArgumentException (string.Format ("Min={0} Max={1}", min, max));
			}
			// The result lies in min..max-1: min 3 and max 7 map a draw of 0..3 to 3..6.
			return this.NextInt(range, (rv =>{f(min+rv);}));
		}
	}

	public static class ImmutableRandomExtensions
	{
		public static ImmutableRandom Shuffle<T>(this ImmutableRandom random, IList<T> list, Action<IEnumerable<T>> act)
		{
			if (list.Count <= 1) {
				act (list);
				return random;
			}
			// Works on a copy, so the input list is untouched; each step swaps position i with a
			// random index from i to the end.
			var ret = new List<T>(list);
			var next = random;
			for (int i = 0; i < list.Count - 1; i++) {
				next = next.NextInt(i, list.Count, (j => {
					var tmp = ret[i];
					ret[i] = ret[j];
					ret[j] = tmp;
				}));
			}
			act (ret);
			return next;
		}
	}
}
