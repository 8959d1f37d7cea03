/*
 * Lets property grids show a RangeSB as text and parse typed text back into one, while
 * ExpandableObjectConverter still expands the value into its members and handles every non-string
 * conversion.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using BrivaVik.Ranges;

/// <summary>
/// Converts RangeSB values to and from strings
/// </summary>
internal sealed class RangeSbTypeConverter: ExpandableObjectConverter
{	public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
	{	if (destinationType==typeof(string)) return true;
		return base.CanConvertTo(context, destinationType);
	}
	/// <summary>
	/// A string target holding something other than a RangeSB falls through to the base converter.
	/// </summary>
	public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
	{	if (destinationType==typeof(string))
		{	if (value is RangeSB) return value.ToString();
		}
		return base.ConvertTo(context, culture, value, destinationType);
	}
	public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
	{	if (sourceType==typeof(string)) return true;
		return base.CanConvertFrom(context, sourceType);
	}
	/// <summary>
	/// Nothing here catches exceptions, so anything RangeSB.Parse throws reaches the caller.
	/// </summary>
	public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
	{	if (value is string) return RangeSB.Parse((string)value);
		return base.ConvertFrom(context, culture, value);
	}
}
