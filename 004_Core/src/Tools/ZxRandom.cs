namespace QuavoRix
{
    using System;

    /// <summary>
    /// A pseudo-random number generator.
    /// </summary>
    /// <remarks>
    /// This is a multiplicative congruential generator, like the Random Number Generator function from the 1983 ZX Spectrum User Guide,
    /// with the multiplier 16807 and the prime modulus 2^31 - 1, so that every allowed seed gives a long sequence.
    /// </remarks>
    public class ZxRandom
    {
        private int internalState;

        /// <summary>
        /// Initializes a new instance of the <see cref="ZxRandom"/> class.
        /// </summary>
        /// <param name="seed">
        /// If zero then we pick a seed value based on the machine millisecond integer clock value.
        /// Any other value - must be between 0 and 2^30 exclusive - will lead to that value being used to seed instead.
        /// </param>
        public ZxRandom(int seed = 0)
        {
            if (seed >= 0 && seed < (1 << 30))
            {
                if (seed == 0)
                {
                    uint tickCount = (uint)Environment.TickCount % (uint)(8*65536);
                    seed = 1 + (int)tickCount;
                }

                this.InternalState = seed + 1;
            }
            else
            {
                throw new ArgumentOutOfRangeException("seed", "seed value must be between 0 and 2^30 exclusive");
            }
        }

        /// <summary>
        /// Gets the state of the PRNG - just its most recently seeded or generated value.
        /// </summary>
        public int InternalState
        {
            get
            {
                return this.internalState;
            }

            private set
            {
                this.internalState = value;
            }
        }

        /// <summary>
        /// Returns a pseudo-random double value x, where 0.0 &lt;= x &lt; 1.0.
        /// </summary>
        /// <returns>
        /// A pseudo-random value.
        /// </returns>
        public double NextDouble()
        {
            const long LCG_Z = 16807;
            const long LCG_N = int.MaxValue;

            this.InternalState = (int)((this.InternalState * LCG_Z) % LCG_N);

            return this.InternalState / (double)LCG_N;
        }

        /// <summary>
        /// Returns a pseudo-random integer x, where 0 &gt;= x &lt; <paramref name="maxValue" />.
        /// </summary>
        /// <param name="maxValue">
        /// A pseudo-random value.
        /// </param>
        /// <returns>
        /// A pseudo-random value.
        /// </returns>
        public int Next(int maxValue)
        {
            if (maxValue >= 0)
            {
                return (int)Math.Truncate(this.NextDouble() * (double)maxValue);
            }
            else
            {
                throw new ArgumentOutOfRangeException("maxValue", "maxValue must be > 0");
            }
        }

        /// <summary>
        /// Returns a pseudo-random integer x, where 0 &gt;= x &lt; <paramref name="maxValue" />-<paramref name="minValue" />.
        /// </summary>
        /// <param name="minValue">
        /// minimum value that will be returned.
        /// </param>
        /// <param name="maxValue">
        /// maximum value adds to iinimum num. Returned value will be inclusively greater than zero and exclusively less than this value.
        /// </param>
        /// <returns>
        /// A pseudo-random value (minValue, maxValue-1).
        /// </returns>
        public int Next(int minValue, int maxValue)
        {
            if (maxValue >= minValue)
            {
                return this.Next(maxValue - minValue) + minValue;
            }
            else
            {
                throw new ArgumentOutOfRangeException("maxValue", "maxValue must be > minValue");
            }
        }
    }
}
