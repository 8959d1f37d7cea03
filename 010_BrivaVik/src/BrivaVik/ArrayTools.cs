/*
 * Sorts double arrays in place with a recursive quicksort, and finds the maxima of short, int,
 * float and double values, arrays and inclusive sub-ranges. sort picks the middle index as the
 * pivot. _sortPartition moves elements not greater than the pivot to the left and returns the
 * pivot's final index. sort then recurses on both sides of that index, and _sortSwap is the only
 * step that writes to the array. The Max overloads share one scan: start from the first element of
 * the range and keep the larger value. Range variants check their bounds first, and out variants
 * also report the index.
 */
using System;

namespace BrivaVik
{
	public static partial class ArrayTools
	{
		public partial class ArrayToolsImpl
		{
			/// <summary>
			/// Sorts the inclusive range x0..x1; a range of one element or none (x0 &gt;= x1) is
			/// left as is, which ends the recursion.
			/// </summary>
			protected virtual void sort(double[] a, int x0, int x1)
			{
				int xPiv;

				if(x0 < x1)
				{
					// The middle index becomes the pivot, e.g. x0 = 2 and x1 = 7 give (2 + 7) / 2
					// = 4 by integer division.
					xPiv = this._sortPartition(a, x0, x1, (x1 + x0) / 2);


					//itt Sortolja az első szakaszt a végén rekurzívan
					sort(a, x0, xPiv - 1);

					//itt pedig a másodikat
					sort(a, xPiv + 1, x1);
				}
			}

			/// <summary>
			/// Parks the pivot value at x1, then i marks the end of the block of values not greater
			/// than p; the caller relies on the returned index holding p with no larger value
			/// before it.
			/// </summary>
			protected virtual int _sortPartition(double[] a, int x0, int x1, int xPiv)
			{

				int i;

				double p = a[xPiv];


				//pivot elem kiswappolása a végére
				_sortSwap(a, xPiv, x1);


				i = x0;


				//a baloldalra rendezi a pivoteleme szerint
				for(int j = x0; j < x1; j++)
				{
					if(a[j] <= p)
					{
						// Each element <= p is swapped to position i and i grows, so a[x0..i-1]
						// all stay <= p.
						_sortSwap(a, i++, j);
					}
				}

				// Moves the pivot from x1 into slot i, its sorted position; for example [3,1,2]
				// with pivot index 1 becomes [3,2,1], no element passes, and this swap gives
				// [1,2,3] with 0 returned.
				_sortSwap(a, x1, i);

				//visszatérés a pivot elem indexével
				return i;
			}

			//egyszerűen megcseréli a listában a megadott indexű elemeket
			protected virtual void _sortSwap(double[] a, int x0, int x1)
			{
				double c;

				c = a[x0];
				a[x0] = a[x1];
				a[x1] = c;
			}

			public virtual short Max(short v0, short v1)
			{
				return v0 > v1 ? v0 : v1;
			}

			public virtual short Max(short[] a)
			{
				// An empty array makes a[0] throw IndexOutOfRangeException, as in every
				// whole-array overload.
				short xMax = a[0];
				for(int x = 1; x < a.Length; x++)
				{
					xMax = a[x] > xMax ? a[x] : xMax;
				}
				return xMax;
			}


			public virtual short Max(short[] a, int start, int end)
			{
				// Both start and end are inclusive; start == end is allowed and returns that
				// single element.
				if(end < start || end >= a.Length || start < 0)
				{
					throw new ArgumentOutOfRangeException();
				}

				short xMax = a[start];
				for(int x = start + 1; x <= end; x++)
				{
					xMax = a[x] > xMax ? a[x] : xMax;
				}
				return xMax;
			}

			public virtual short Max(short[] a, out int index)
			{
				short xMax;
				index = 0;
				xMax = a[0];
				for(int x = 1; x < a.Length; x++)
				{
					// Strict > keeps the first index of a repeated maximum, e.g. {4,9,9} gives 9
					// at index 1.
					if(a[x] > xMax)
					{
						index = x;
						xMax = a[x];
					}
				}
				return xMax;
			}

			public virtual short Max(short[] a, int start, int end, out int index)
			{
				short xMax;
				if(end < start || end >= a.Length || start < 0)
				{
					throw new ArgumentOutOfRangeException();
				}
				// Index starts at start, so the reported position is counted from the beginning of
				// the whole array, not the range.
				index = start;
				xMax = a[start];
				for(int x = start + 1; x <= end; x++)
				{
					if(a[x] > xMax )
					{
						index = x;
						xMax = a[x];
					}
				}
				return xMax;
			}

			public virtual int Max(int v0, int v1)
			{
				return v0 > v1 ? v0 : v1;
			}

			public virtual int Max(int[] a)
			{
				int xMax = a[0];
				for(int x = 1; x < a.Length; x++)
				{
					xMax = a[x] > xMax ? a[x] : xMax;
				}
				return xMax;
			}


			public virtual int Max(int[] a, int start, int end)
			{
				if(end < start || end >= a.Length || start < 0)
				{
					throw new ArgumentOutOfRangeException();
				}

				int xMax = a[start];
				for(int x = start + 1; x <= end; x++)
				{
					xMax = a[x] > xMax ? a[x] : xMax;
				}
				return xMax;
			}

			public virtual int Max(int[] a, out int index)
			{
				int xMax;
				index = 0;
				xMax = a[index];
				for(int x = 1; x < a.Length; x++)
				{
					if(a[x] > xMax)
					{
						index = x;
						xMax = a[x];
					}
				}
				return xMax;
			}

			public virtual int Max(int[] a, int start, int end, out int index)
			{
				int xMax;
				if(end < start || end >= a.Length || start < 0)
				{
					throw new ArgumentOutOfRangeException();
				}
				index = start;
				xMax = a[start];
				for(int x = start + 1; x <= end; x++)
				{
					if(a[x] > xMax)
					{
						index = x;
						xMax = a[x];
					}
				}
				return xMax;
			}


			/// <summary>
			/// If either value is NaN the comparison is false, so v1 is returned.
			/// </summary>
			public virtual float Max(float v0, float v1)
			{
				return v0 > v1 ? v0 : v1;
			}

			public virtual float Max(float[] a)
			{
				float xMax = a[0];
				for(int x = 1; x < a.Length; x++)
				{
					xMax = a[x] > xMax ? a[x] : xMax;
				}
				return xMax;
			}


			public virtual float Max(float[] a, int start, int end)
			{
				if(end < start || end >= a.Length || start < 0)
				{
					throw new ArgumentOutOfRangeException();
				}

				float xMax = a[start];
				for(int x = start + 1; x <= end; x++)
				{
					xMax = a[x] > xMax ? a[x] : xMax;
				}
				return xMax;
			}

			public virtual float Max(float[] a, out int index)
			{
				float xMax;
				index = 0;
				xMax = a[0];
				for(int x = 1; x < a.Length; x++)
				{
					if(a[x] > xMax)
					{
						index = x;
						xMax = a[x];
					}
				}
				return xMax;
			}

			public virtual float Max(float[] a, int start, int end, out int index)
			{
				float xMax;
				if(end < start || end >= a.Length || start < 0)
				{
					throw new ArgumentOutOfRangeException();
				}
				index = start;
				xMax = a[start];
				for(int x = start + 1; x <= end; x++)
				{
					if(a[x] > xMax)
					{
						index = x;
						xMax = a[x];
					}
				}
				return xMax;
			}

			public virtual double Max(double v0, double v1)
			{
				return v0 > v1 ? v0 : v1;
			}

			public virtual double Max(double[] a)
			{
				double xMax = a[0];
				for(int x = 1; x < a.Length; x++)
				{
					xMax = a[x] > xMax ? a[x] : xMax;
				}
				return xMax;
			}


			public virtual double Max(double[] a, int start, int end)
			{
				if(end < start || end >= a.Length || start < 0)
				{
					throw new ArgumentOutOfRangeException();
				}

				double xMax = a[start];
				for(int x = start + 1; x <= end; x++)
				{
					xMax = a[x] > xMax ? a[x] : xMax;
				}
				return xMax;
			}
		}
	}
}
