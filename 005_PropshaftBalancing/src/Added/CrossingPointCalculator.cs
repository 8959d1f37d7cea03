using System;
using System.Collections.Generic;

namespace PropshaftBalancing.Analyser;

/// <summary>
/// Finds where a signal crosses a level, upward and downward alike. A crossing counts once the signal has gone
/// past a band round the level, so noise near the level gives one crossing, not many.
/// </summary>
public sealed class CrossingPointCalculator
{
    private readonly float[] data;

    public CrossingPointCalculator(float[] data)
    {
        ArgumentNullException.ThrowIfNull(data);
        this.data = data;
    }

    /// <summary>
    /// The crossings of the middle of the signal's range, with a band of a tenth of the range either side.
    /// </summary>
    /// <returns>The sample indices of the crossings, in order.</returns>
    public int[] CrossingPointsAbsolute()
    {
        if (data.Length == 0)
        {
            return [];
        }

        float min = data[0], max = data[0];
        foreach (var value in data)
        {
            min = Math.Min(min, value);
            max = Math.Max(max, value);
        }

        var middle = (min + max) / 2;
        var band = (max - min) / 10;
        return CrossingPointsAbsolute(middle + band, middle - band);
    }

    /// <summary>
    /// The crossings between two levels: upward once the signal rises above the higher level after being below the
    /// lower, downward the other way round. A crossing is the sample where the signal passed midway between them.
    /// </summary>
    /// <param name="level">One level (either may be the higher).</param>
    /// <param name="otherLevel">The other level.</param>
    /// <returns>The sample indices of the crossings, in order.</returns>
    public int[] CrossingPointsAbsolute(float level, float otherLevel)
    {
        var high = Math.Max(level, otherLevel);
        var low = Math.Min(level, otherLevel);
        var middle = (high + low) / 2;
        var crossings = new List<int>();
        var state = 0;
        var lastMiddle = 0;

        for (var i = 0; i < data.Length; i++)
        {
            if (i > 0 && (data[i - 1] < middle) != (data[i] < middle))
            {
                lastMiddle = i;
            }

            if (data[i] > high)
            {
                if (state < 0)
                {
                    crossings.Add(lastMiddle);
                }

                state = 1;
            }
            else if (data[i] < low)
            {
                if (state > 0)
                {
                    crossings.Add(lastMiddle);
                }

                state = -1;
            }
        }

        return crossings.ToArray();
    }
}
