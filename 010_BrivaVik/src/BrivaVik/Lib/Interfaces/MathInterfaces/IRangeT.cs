using System;

namespace BrivaVik.Ranges;

/// <summary>
/// Basic interface for value ranges.
/// </summary>
public interface IRange<T> where T : IComparable<T>, IEquatable<T>, IComparable
{
	/// <summary>
	/// The lowest value in this range.
	/// </summary>
	T Low { get; }

	/// <summary>
	/// The highest value in this range.
	/// </summary>
	T High { get; }

	/// <summary>
	/// Returns true if the given argument is included in the range.
	/// </summary>
	/// <param name="d"></param>
	/// <returns></returns>
	bool Includes(T d);

	/// <summary>
	/// Returns true if the given argument is not included in the range.
	/// </summary>
	/// <param name="d"></param>
	/// <returns></returns>
	bool Excludes(T d);

	/// <summary>
	/// Returns true if the given arguemnt is included in the range.
	/// </summary>
	/// <param name="d"></param>
	/// <returns></returns>
	bool Includes(IRange<T> d);

	/// <summary>
	/// Returns true if the given argument is not included in the range.
	/// </summary>
	/// <param name="d"></param>
	/// <returns></returns>
	bool Excludes(IRange<T> d);

	/// <summary>
	/// Returns a value forced to lie within the range.
	/// Values greater than the maximum of the range is set to the maximum.
	/// Values less than the minimum of the range is set to the minimum.
	/// </summary>
	/// <param name="d"></param>
	/// <returns></returns>
	T Limit(T d);

	/// <summary>
	/// Returns true if the range intersects the argument.
	/// </summary>
	/// <param name="r"></param>
	/// <returns></returns>
	bool Intersects(IRange<T> r);

	/// <summary>
	/// Returns the range spanning the intersection between the range and the argument.
	/// </summary>
	/// <param name="r"></param>
	/// <returns></returns>
	IRange<T> Intersection(IRange<T> r);

	/// <summary>
	/// Returns the range spanning the union between the range and the argument.
	/// </summary>
	/// <param name="r"></param>
	/// <returns></returns>
	IRange<T> Union(IRange<T> r);

	/// <summary>
	/// Returns the range spanning the union between the range and the argument.
	/// </summary>
	/// <param name="r"></param>
	/// <param name="strict"></param>
	/// <returns></returns>
	IRange<T> Union(IRange<T> r, bool strict);
}
