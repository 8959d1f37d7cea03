/*
 * Maps a double onto a whole-numbered position out of a fixed count of steps, and tests whether a
 * value lands inside that count.
 */
using BrivaVik.Ranges;

namespace MelnoZa.Common.Controls
{
    public class AxisRangeD
    {
        private readonly RangeD range;
        private readonly uint size;

        public AxisRangeD(RangeD range, uint size)
        {
            this.range = range;
            this.size = size;
        }

        public double Low
        {
            get { return range.Low; }
        }

        public double Length
        {
            get { return range.Length; }
        }

        public uint ConvertAxis(double value)
        {
            // Scales by size over Length and truncates toward zero: Length 10, size 100, value 2.5
            // gives 25.
            return (uint)(value / Length * size);
        }

        public bool Contains(double value)
        {
            uint position = ConvertAxis(value);
            // Value 10 in that example gives 100, equal to size, so it counts as outside.
            return position < size;
        }
    }
}
