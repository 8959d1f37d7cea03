/*
 * Comparison operators numbered from zero in declaration order, so Equal is the default value.
 */
using System;
using System.Dynamic;
using System.Windows;

namespace GarraRio.Wpf.Helpers.Converters
{
	/// <summary>
	/// Comparison operator kind
	/// </summary>
	public enum ComparisonKind
	{
		Equal = 0,
		NotEqual,
		LessThan,
		LessThanOrEqual,
		GreaterThan,
		GreaterThanOrEqual

	}
}
