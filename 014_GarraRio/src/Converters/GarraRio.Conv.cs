/*
 * One-way WPF converters that take all their constants from ValueTable: two compare the bound
 * value with one ValueLozengeStyle and return one of two Visibility values, and one turns a
 * nullable int into a plain int.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Velbebex.Measurements.Helpers;
using GarraRio.Wpf.Graph;
namespace Converters;
/// <summary>
/// Null and the table style give the same Visibility, and any other value gives the second one, so
/// for non-null input this is the mirror of LozengeStyleMatchVisibilityConverter.
/// </summary>
internal sealed class LozengeStyleToVisibilityConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
	{
		if (value == null)
		{
			return (Visibility)ValueTable.GetInt(3);
		}
		if (!((ValueLozengeStyle)ValueTable.GetInt(3)).Equals(value))
		{
			return (Visibility)ValueTable.GetInt(1);
		}
		return (Visibility)ValueTable.GetInt(3);
	}
	public object ConvertBack(object value, Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
	{
		throw new NotSupportedException();
	}
}
/// <summary>
/// Only a value equal to the table style gets the second Visibility; null and every other value get
/// the first.
/// </summary>
internal sealed class LozengeStyleMatchVisibilityConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
	{
		if (value == null)
		{
			return (Visibility)ValueTable.GetInt(3);
		}
		if (((ValueLozengeStyle)ValueTable.GetInt(3)).Equals(value))
		{
			return (Visibility)ValueTable.GetInt(1);
		}
		return (Visibility)ValueTable.GetInt(3);
	}
	public object ConvertBack(object value, Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
	{
		throw new NotSupportedException();
	}
}
internal sealed class NullableIntToIntConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
	{
		// Anything that is not a boxed int, null included, returns the table default instead of
		// throwing.
		return (value as int?).GetValueOrDefault(ValueTable.GetInt(4));
	}
	public object ConvertBack(object value, Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
	{
		throw new NotSupportedException();
	}
}
