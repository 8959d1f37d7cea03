/*
 * One-way WPF value converter that turns a string into a delta-T ruler label, so "5 ms" becomes
 * "ΔT = 5 ms".
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Velbebex.MVVM;

namespace GarraRio.Wpf.Rulers.Converters;

internal sealed class ViewportToHorizontalRulerStringConverter : IValueConverter
{
    public object? Convert(
        object? sender,
        Type type,
        object? parameter,
        CultureInfo culture)
    {
        // Any input that is not a string, including null, yields null rather than a label.
        if (sender is not string s)
        {
            return null;
        }

        return "\u0394T = " + s;
    }

    public object? ConvertBack(
        object? sender,
        Type type,
        object? parameter,
        CultureInfo culture)
    {
        // Conversion back is not supported, so bindings that use this converter must not be
        // two-way.
        throw new NotSupportedException();
    }
}
