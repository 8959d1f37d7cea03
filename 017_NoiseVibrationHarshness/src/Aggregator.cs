/*
 * Splits each channel's stream of samples into whole blocks of aggregationRatio samples and
 * reduces them with MinMaxAlgorithm.MinMaxData, carrying samples that don't fill a block over to
 * that channel's next call. The carry-over is kept in a sparse array indexed by channel number.
 */
using MelnoZa.Common;
using Velbebex.Automotive.DSP;
using Velbebex.Collections.Generic;
using Velbebex.Collections.Generic.SparseArrayTools;
using System;

namespace NoiseVibrationHarshness
{
    public class Aggregator
    {
        private int aggregationRatio;
        private readonly SparseArray<short[]> remainders;

        public Aggregator(int aggregationRatio)
        {
            this.aggregationRatio = aggregationRatio;
            remainders = new SparseArray<short[]>((short[])null, 0) { ExpandOnWrite = true };
        }

        public short[] Aggregate(short[] data, ScopeChannelIndex channelIndex)
        {
            short[] remainder = remainders[(int)channelIndex];
            // A channel that has never been written reads as the default null, so it starts with
            // an empty carry-over.
            if (remainder == null || remainder == remainders.DefaultValue)
            {
                remainders[(int)channelIndex] = remainder = Array.Empty<short>();
            }

            // With a ratio of 4, 1 carried sample and 10 new ones, 11 samples give blockCount 2
            // and leftover 3: 1 plus 7 samples fill the 8-sample buffer and the last 3 are
            // carried.
            long blockCount = Math.DivRem((long)(remainder.Length + data.Length), (long)aggregationRatio, out long leftover);
            // With too few samples for one block, all of them are appended to the carry-over and
            // nothing is returned.
            if (blockCount == 0)
            {
                int offset = remainder.Length;
                int newLength = offset + data.Length;
                if (newLength != offset)
                {
                    remainder = remainder.CopyToNewArrayOfLength<short>((long)newLength);
                    remainders[(int)channelIndex] = remainder;
                }
                Array.Copy(data, 0, remainder, offset, data.Length);
                return Array.Empty<short>();
            }

            short[] buffer = new short[blockCount * aggregationRatio];
            Array.Copy(remainder, buffer, remainder.Length);
            Array.Copy(data, 0L, buffer, (long)remainder.Length, data.Length - leftover);
            short[] newRemainder;
            remainders[(int)channelIndex] = newRemainder = new short[leftover];
            remainder = newRemainder;
            Array.Copy(data, data.Length - leftover, remainder, 0L, leftover);
            return MinMaxAlgorithm.MinMaxData(buffer, 0, buffer.Length, aggregationRatio);
        }
    }
}
