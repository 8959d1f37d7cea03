using System;

namespace BrivaVik.Ranges;

/// <summary>
/// Basic interface for value ranges.
/// </summary>
public interface IRange
{
	/// <summary>
	/// The lowest value in the range.
	/// </summary>
	double Low { get; }

	/// <summary>
	/// The highest value in the range.
	/// </summary>
	double High { get; }

	/// <summary>
	/// Gets the length of this Range.
	/// </summary>
	double Length { get; }

	/// <summary>
	/// Returns a clone of this range.
	/// </summary>
	/// <returns>A clone of this range.</returns>
	IRange Clone();

	/// <summary>
	/// Returns true if the given argument is included in the range.
	/// </summary>
	/// <param name="d"></param>
	/// <returns></returns>
	bool Includes(double d);

	/// <summary>
	/// Returns true if the given argument is not included in the range.
	/// </summary>
	/// <param name="d"></param>
	/// <returns></returns>
	bool Excludes(double d);

	/// <summary>
	/// Returns true if the given arguemnt is included in the range.
	/// </summary>
	/// <param name="d"></param>
	/// <returns></returns>
	bool Includes(IRange d);

	/// <summary>
	/// Returns true if the given argument is not included in the range.
	/// </summary>
	/// <param name="d"></param>
	/// <returns></returns>
	bool Excludes(IRange d);

	/// <summary>
	/// Returns a value forced to lie within the range.
	/// Values greater than the maximum of the range is set to the maximum.
	/// Values less than the minimum of the range is set to the minimum.
	/// </summary>
	/// <param name="d"></param>
	/// <returns></returns>
	double Limit(double d);

	/// <summary>
	/// Returns true if the range intersects the argument.
	/// </summary>
	/// <param name="r"></param>
	/// <returns></returns>
	bool Intersects(IRange r);

	/// <summary>
	/// Returns the range spanning the intersection between the range and the argument.
	/// </summary>
	/// <param name="r"></param>
	/// <returns></returns>
	IRange Intersection(IRange r);

	/// <summary>
	/// Returns the range spanning the union between the range and the argument.
	/// </summary>
	/// <param name="r"></param>
	/// <returns></returns>
	IRange Union(IRange r);

	/// <summary>
	/// Returns the range spanning the union between the range and the argument.
	/// </summary>
	/// <param name="r"></param>
	/// <param name="strict"></param>
	/// <returns></returns>
	IRange Union(IRange r, bool strict);

	/// <inheritdoc/>
	int GetHashCode();

	/// <inheritdoc/>
	string ToString();

	/// <inheritdoc/>
	string ToString(string format);
}
