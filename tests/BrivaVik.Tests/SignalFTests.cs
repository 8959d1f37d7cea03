using System.Drawing;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using Xunit;

namespace BrivaVik.Tests
{
    // SignalF (src/Added/SignalF.cs) drawn as 008's SimpleSignalView paints it: its client rectangle, the invalidated clip, MinMax.
    public class SignalFTests
    {
        public SignalFTests() => Ipp.Register();

        /// <summary>
        /// Counts the columns inside the clip that hold at least one pixel in the pen's colour. The
        /// Y range of -2 to 2 keeps the ±1 steps inside the 100-pixel height.
        /// </summary>
        internal static int DrawnColumns(Signal s, int clipWidth)
        {
            using var bmp = new Bitmap(200, 100);
            using (var g = Graphics.FromImage(bmp))
            using (var pen = new Pen(Color.Red))
                s.Draw(g, new Rectangle(0, 0, 200, 100), s.RangeX, new RangeD(-2, 2), new Rectangle(0, 0, clipWidth, 100), pen, DrawingMethods.MinMax);
            int n = 0;
            for (int x = 0; x < clipWidth; x++)
                for (int y = 0; y < bmp.Height; y++)
                    if (bmp.GetPixel(x, y).ToArgb() == Color.Red.ToArgb()) { n++; break; }
            return n;
        }

        /// <summary>
        /// The first half is 1 and the second -1. With n = 2000, samples 0–999 are 1 and 1000–1999
        /// are -1.
        /// </summary>
        internal static float[] Steps(int n)
        {
            var data = new float[n];
            for (int i = 0; i < n; i++)
                data[i] = i < n / 2 ? 1f : -1f;
            return data;
        }

        [Theory]
        [InlineData(200)]   // the whole canvas
        [InlineData(100)]   // its left half invalidated
        public void MinMaxDrawingOfManySamplesFillsTheClip(int clipWidth)
        {
            Assert.True(DrawnColumns(new SignalF(2000, 0.001, Steps(2000)), clipWidth) > clipWidth * 9 / 10);
        }
    }
}
