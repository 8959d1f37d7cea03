/*
 * Generic interval over any comparable type, with bounds fixed by the constructor and point tests
 * done through CompareTo.
 */
namespace BrivaVik.Ranges
{
	public class Range<T> : IRange<T>
		where T : System.IComparable<T>, System.IEquatable<T>, System.IComparable
	{//fields
		T lowBound;
		T highBound;

		public T Low => lowBound;
		public T High => highBound;

		/// <summary>
		/// Inclusive at both ends. The bounds are not reordered, so a range built with low above
		/// high includes nothing.
		/// </summary>
		public bool Includes(T d)
		{ if (d.CompareTo(lowBound) < 0) return false;
			if (d.CompareTo(highBound) > 0) return false;
			return true;
		}
		/// <summary>
		/// Mirror of Includes, so a value equal to either bound is not excluded.
		/// </summary>
		public bool Excludes(T d)
		{ if (d.CompareTo(lowBound) < 0) return true;
			return d.CompareTo(highBound) > 0;
		}
		public bool Includes(IRange<T> d)
			{ throw new System.Exception("Not yet implemented."); }
		public bool Excludes(IRange<T> d)
			{ throw new System.Exception("Not yet implemented."); }
		public T Limit(T d)
			{ throw new System.Exception("Not yet implemented."); }
		public bool Intersects(IRange<T> r)
			{ throw new System.Exception("Not yet implemented."); }
		public IRange<T> Intersection(IRange<T> r)
			{ throw new System.Exception("Not yet implemented."); }
		public IRange<T> Union(IRange<T> r)
			{ throw new System.Exception("Not yet implemented."); }
		public IRange<T> Union(IRange<T> r, bool strict)
			{ throw new System.Exception("Not yet implemented."); }
		/// <summary>
		/// Stores the bounds as given, without checking their order.
		/// </summary>
		public Range(T low, T high) { lowBound = low; highBound = high; }
	}
}
