/*
 * Converts RangeI values to and from strings through the component model. ToString produces the
 * text and RangeI.Parse reads it back, while other types and values go to
 * ExpandableObjectConverter, which also lets the range show its properties as expandable children.
 */
using System;
using System.ComponentModel;
using BrivaVik.Ranges;

sealed class RangeIConverter : ExpandableObjectConverter
{
    public override bool CanConvertTo( ITypeDescriptorContext context, Type destinationType )
    {
        if ( destinationType == typeof( string ) )
            return true;
        return base.CanConvertTo( context, destinationType );
    }
    public override object? ConvertTo( ITypeDescriptorContext? context, System.Globalization.CultureInfo? culture, object? value, Type destinationType )
    {
        if ( destinationType == typeof( string ) )
        {
            // A value that is not a RangeI falls through to the base conversion, even when a
            // string is requested.
            if ( value is RangeI ri )
                return ri.ToString();
        }
        return base.ConvertTo( context, culture, value, destinationType );
    }

    public override bool CanConvertFrom( ITypeDescriptorContext context, Type sourceType )
    {
        if ( sourceType == typeof( string ) )
            return true;
        return base.CanConvertFrom( context, sourceType );
    }

    public override object? ConvertFrom( ITypeDescriptorContext context, System.Globalization.CultureInfo? culture, object? value )
    {
        // Whatever RangeI.Parse returns or throws passes straight to the caller, and non-string
        // input goes to the base converter.
        if ( value is string v )
            return RangeI.Parse( v );
        return base.ConvertFrom( context, culture, value );
    }

}
