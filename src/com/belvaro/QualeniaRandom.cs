using System;

namespace com.belvaro {
    /// <summary>
    /// Deterministic random number, you can initialize the number generator with any seed you need, and use it to produce repeatable
    /// random numbers. VERY IMPORTANT (trust me) to use a source of randomness that is deterministic across game sessions.
    /// Starting off with Untiy's built in random system makes this impossible.
    /// </summary>
    [Serializable]
    public class QualeniaRandom
    {
        public QualeniaRandom()
        {
            Seed = GenerateRandomSeed();
        }

        public QualeniaRandom(int v)
        {
            Seed = v;
        }

        public int Seed { get; private set; }

        public static int GenerateRandomSeed()
        {
            return (int) DateTime.Now.Ticks;
        }

        public int NextInt()
        {
            return ((Seed = 214013 * Seed + 2531011) & Int32.MaxValue) >> 16;
        }

        public int Range(int max)
        {
            if (max <= 0 || max > 0x7fff)
            {
                throw new System.ArgumentException("Invalid max parameter");
            }

            return NextInt() % max;
        }

        /**
         * Generate a float between 0 and 1
         */
        public float Rangef()
        {
            return NextInt() * (1.0f / 32767.0f);
        }
    }
}
