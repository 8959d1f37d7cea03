/*
 * WPF adapters for the zoom slider that pass values to and from the shared Velbebex converters,
 * and that derive the slider maximum from an index using the one-two-five scaler.
 */
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Tracer;
using Velbebex.Services.Converters;
using Velbebex.Services.Engineering;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Graph;

/// <summary>
/// This is for the zoom slider.
/// </summary>
internal sealed class ZoomSliderConverter : IValueConverter
{
    public object? Convert(object? value, Type? targetType, object? parameter, CultureInfo? culture)
    {
        // A value that is not an EngineeringNumber is handed on as null.
        return Velbebex.Services.Converters.ZoomSliderConverter.ConvertUp(value as EngineeringNumber);
    }

    public object? ConvertBack(object? value, Type? targetType, object? parameter, CultureInfo? culture)
    {
        // A non-double slider value yields null instead of a converted number.
        if (value is not double number)
            return null;

        return Velbebex.Services.Converters.ZoomSliderConverter.ConvertBack(number);
    }
}

sealed internal class ZoomMaximumConverter : IValueConverter
{
    public object? Convert(object? value, Type? targetType, object? parameter, CultureInfo? culture)
    {
        if (value is null)
        {
            return 1.0;
        }

        // Unboxing needs a boxed double; any other boxed type, even an int, throws
        // InvalidCastException.
        var index = (double)value;

        if (double.IsInfinity(index) || double.IsNaN(index))
        {
            ReactiveTracer.WriteLine(TraceLevel.Error, "number is invalid, returning null");
            return null;
        }

        // Indexes below 1.0 are clamped to 1.0, so 0.4 gives 1.0; larger values go through the
        // scaler.
        return index < 1.0 ? 1.0 : OneTwoFiveScaler.ScaleValueToIndex(index);
    }

    public object? ConvertBack(object? value, Type? targetType, object? parameter, CultureInfo? culture)
    {
        return null;
    }
}
