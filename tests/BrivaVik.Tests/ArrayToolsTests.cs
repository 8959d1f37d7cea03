/*
 * Checks ArrayTools' sliding average and RMS over short, int, float, double and long arrays, using
 * inputs small enough to work out by hand.
 */
using Xunit;

namespace BrivaVik.Tests
{
    // Classes/ArrayTools.cs: the sliding average (cylinder balance's engine speed); the RMS of an array.
    public class ArrayToolsTests
    {
        [Fact]
        public void SlidingAverageAveragesEachWholeWindow()
        {
            Assert.Equal(new short[] { 4, 4, 4, 4, 4 }, ArrayTools.SlidingAverage(new short[] { 4, 4, 4, 4, 4 }, 3));
            // A window of one returns the input unchanged.
            Assert.Equal(new[] { 4, 4, 4 }, ArrayTools.SlidingAverage(new[] { 4, 4, 4 }, 1));
            // At the ends only the samples that exist are averaged: index 0 gives (0 + 3) / 2 =
            // 1.5, and index 2 gives (3 + 6 + 9) / 3 = 6.
            Assert.Equal(new[] { 1.5f, 3, 6, 9, 10.5f }, ArrayTools.SlidingAverage(new[] { 0f, 3, 6, 9, 12 }, 3));
            Assert.Equal(new[] { 1.5, 3, 6, 9, 10.5 }, ArrayTools.SlidingAverage(new[] { 0.0, 3, 6, 9, 12 }, 3));
        }

        [Fact]
        public void RmsIsTheRootMeanSquareOfASignalWithAMean()
        {
            // The two arguments pick the last four samples, all 5. The first four would give √12.5
            // ≈ 3.54.
            Assert.Equal(5.0, ArrayTools.Rms(new[] { 3.0, 4, -3, -4, 5, 5, 5, 5 }, 4, 4), 6);
            // The mean here is 2.5, yet the result is 5, so the mean is not removed before
            // squaring.
            Assert.Equal(5.0, ArrayTools.Rms(new[] { 5f, -5, 5, 5 }), 6);
            Assert.Equal(5.0, ArrayTools.Rms(new short[] { 5, -5, 5, 5 }), 6);
            Assert.Equal(5.0, ArrayTools.Rms(new[] { 5, -5, 5, 5 }), 6);
            Assert.Equal(5.0, ArrayTools.Rms(new long[] { 5, -5, 5, 5 }), 6);
        }
    }
}
