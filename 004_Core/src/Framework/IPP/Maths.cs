/*
 * Managed versions of the vector arithmetic, statistics, block copies and level searches behind
 * the performance interfaces. MathsIPP forwards its element-wise and constant operations to one
 * MathsArrayIPP and one MathsConstantIPP, and does magnitude, log, multiply, mean and standard
 * deviation itself, with StandardDeviation calling Mean. Every ranged method of LevelsIPP first
 * calls End, which rejects a bad start and clips the end to the data, and Max reads its value
 * through MaxIndex. Most methods change the array they are given in place, while SquareRoot and
 * Abs return new arrays.
 */
using System;
using System.Runtime.InteropServices;
using Velbebex.Interfaces.Performance;

namespace Velbebex.Performance.IPP.Maths
{
    /// <summary>Element-wise array arithmetic in managed code.</summary>
    public class MathsArrayIPP : IMathsArray
    {
        public void Add(float[] src, float[] srcDst)
        {
            // Only the common length of the two arrays is added. Extra elements of a longer srcDst
            // are left unchanged.
            for (int i = 0; i < Math.Min(src.Length, srcDst.Length); i++)
            {
                srcDst[i] += src[i];
            }
        }

        public void Square(int start, int length, float[] data)
        {
            // The range is not clipped, so an index past the end of data throws
            // IndexOutOfRangeException.
            for (int i = start; i < start + length; i++)
            {
                data[i] *= data[i];
            }
        }

        public void SquareRoot(float[] src, out float[] dst)
        {
            // Math.Sqrt of a negative value gives NaN for that element.
            dst = System.Array.ConvertAll(src, v => (float)Math.Sqrt(v));
        }

        public void Abs(float[] src, out float[] dst)
        {
            dst = System.Array.ConvertAll(src, Math.Abs);
        }
    }

    /// <summary>Arithmetic with a constant in managed code.</summary>
    public class MathsConstantIPP : IMathsConstant
    {
        public void MultiplyConstant(float[] srcDst, float value)
        {
            for (int i = 0; i < srcDst.Length; i++)
            {
                srcDst[i] *= value;
            }
        }

        public void DivideByConstant(float[] srcDst, float value)
        {
            for (int i = 0; i < srcDst.Length; i++)
            {
                // Floating-point division by zero gives infinities, or NaN for a 0 element, rather
                // than an exception.
                srcDst[i] /= value;
            }
        }
    }

    /// <summary>The vector maths of the signal code, in managed code.</summary>
    public class MathsIPP : IMaths
    {
        private readonly MathsArrayIPP array = new MathsArrayIPP();
        private readonly MathsConstantIPP constant = new MathsConstantIPP();

        /// <summary>
        /// The two helper objects are created once per MathsIPP, and these members only forward to
        /// them.
        /// </summary>
        public void Add(float[] src, float[] srcDst) => array.Add(src, srcDst);

        public void Square(int start, int length, float[] data) => array.Square(start, length, data);

        public void SquareRoot(float[] src, out float[] dst) => array.SquareRoot(src, out dst);

        public void Abs(float[] src, out float[] dst) => array.Abs(src, out dst);

        public void MultiplyConstant(float[] srcDst, float value) => constant.MultiplyConstant(srcDst, value);

        public void DivideByConstant(float[] srcDst, float value) => constant.DivideByConstant(srcDst, value);

        public void Magnitude(Ipp32fc[] src, float[] dst, int length)
        {
            for (int i = 0; i < length; i++)
            {
                // The squares are summed in double, so components near the float limit don't
                // overflow before the square root. Only the first length elements are written.
                dst[i] = (float)Math.Sqrt((double)src[i].re * src[i].re + (double)src[i].im * src[i].im);
            }
        }

        public void Log10(float[] srcDst)
        {
            for (int i = 0; i < srcDst.Length; i++)
            {
                // An element of 0 becomes −Infinity and a negative element becomes NaN.
                srcDst[i] = (float)Math.Log10(srcDst[i]);
            }
        }

        public void Multiply(float[] src, float[] srcDst, int length)
        {
            for (int i = 0; i < length; i++)
            {
                srcDst[i] *= src[i];
            }
        }

        /// <summary>
        /// This is the sample deviation (divided by n−1) over the whole array.
        /// </summary>
        public float StandardDeviation(float[] data) => StandardDeviation(0, data.Length, data, true);

        public float StandardDeviation(int start, int length, float[] data, bool sample)
        {
            // An empty range, or a sample deviation over a single value, returns 0 instead of
            // dividing by zero.
            if (length < 1 || (sample && length < 2))
            {
                return 0f;
            }

            double mean = Mean(start, length, data);
            double sum = 0;
            for (int i = start; i < start + length; i++)
            {
                sum += (data[i] - mean) * (data[i] - mean);
            }

            // For example, {1,2,3,4} has mean 2.5 and squared deviations summing to 5. The sample
            // result is √(5/3) ≈ 1.291 and the population result is √1.25 ≈ 1.118.
            return (float)Math.Sqrt(sum / (sample ? length - 1 : length));
        }

        public float Mean(int start, int length, float[] data)
        {
            if (length < 1)
            {
                return 0f;
            }

            double sum = 0;
            for (int i = start; i < start + length; i++)
            {
                // The sum is kept in double, and the mean is rounded to float only on return.
                sum += data[i];
            }

            return (float)(sum / length);
        }
    }
}

namespace Velbebex.Performance.IPP.Array
{
    /// <summary>Block copies in managed code.</summary>
    public class ArrayIPP : IArray
    {
        public unsafe void Copy32(IntPtr src, IntPtr dst, int length)
        {
            // The length counts 4-byte elements. Multiplying in long keeps length × 4 from
            // overflowing an int.
            Buffer.MemoryCopy((void*)src, (void*)dst, (long)length * 4, (long)length * 4);
        }
    }
}

namespace Velbebex.Performance.IPP.Convert
{
    /// <summary>Type conversions of arrays in managed code.</summary>
    public class ConvertIPP : IConvert
    {
    }
}

namespace Velbebex.Performance.IPP.Levels
{
    /// <summary>Levels of signals in managed code.</summary>
    public class LevelsIPP : ILevels
    {
        /// <summary>
        /// These overloads cover the whole array, so an empty array throws through End.
        /// </summary>
        public void MinMax(short[] data, out short min, out short max) => MinMax(0, data.Length, data, out min, out max);

        public void MinMax(float[] data, out float min, out float max) => MinMax(0, data.Length, data, out min, out max);

        public void MinMax(int start, int length, short[] data, out short min, out short max)
        {
            int end = End(start, length, data.Length);
            // Both extremes start at the first element of the range, so a range of one element
            // returns that element twice.
            min = max = data[start];
            for (int i = start + 1; i < end; i++)
            {
                // The else is enough here: once an element sets a new minimum it can't also exceed
                // the maximum, because min ≤ max always holds.
                if (data[i] < min)
                {
                    min = data[i];
                }
                else if (data[i] > max)
                {
                    max = data[i];
                }
            }
        }

        public void MinMax(int start, int length, float[] data, out float min, out float max)
        {
            int end = End(start, length, data.Length);
            min = max = data[start];
            for (int i = start + 1; i < end; i++)
            {
                if (data[i] < min)
                {
                    min = data[i];
                }
                else if (data[i] > max)
                {
                    max = data[i];
                }
            }
        }

        public float Max(int start, int length, float[] data)
        {
            MaxIndex(start, length, data, out float max);
            return max;
        }

        public int MaxIndex(int start, int length, float[] data, out float max)
        {
            int end = End(start, length, data.Length);
            int index = start;
            for (int i = start + 1; i < end; i++)
            {
                // The strict comparison keeps the earliest of equal maxima. For example, {1,5,5}
                // gives index 1.
                if (data[i] > data[index])
                {
                    index = i;
                }
            }

            max = data[index];
            return index;
        }

        public void MaxEvery(float[] src, float[] srcDst)
        {
            for (int i = 0; i < Math.Min(src.Length, srcDst.Length); i++)
            {
                // This keeps a running element-wise maximum in srcDst over the common length of
                // the two arrays.
                srcDst[i] = Math.Max(src[i], srcDst[i]);
            }
        }

        public void ZeroCrossingIppZCR(float[] values, int length, out float count)
        {
            count = 0;
            for (int i = 1; i < length; i++)
            {
                // Zero counts as non-negative. For example, {−1,0,2,−3} changes sign twice, from
                // −1 to 0 and from 2 to −3. A length of 1 or less gives 0.
                if ((values[i - 1] < 0) != (values[i] < 0))
                {
                    count++;
                }
            }
        }

        /// <summary>The end of the range, clipped to the data; the start must lie inside the data.</summary>
        private static int End(int start, int length, int dataLength)
        {
            if (start < 0 || start >= dataLength || length < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(start), "The range is empty or starts outside the data.");
            }

            // For example, start 8 and length 5 in data of length 10 give an end of 10.
            return Math.Min(start + length, dataLength);
        }
    }
}
