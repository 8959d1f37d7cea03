/*
 * Picks one of four brushes for a samples indicator from three bound booleans, taken in the order
 * cursor-overflow flag, channel-active flag and overflow flag. The brushes are read from
 * application resources once, when the converter is constructed, with a transparent brush used for
 * any missing key, so later changes to those resources are not seen. An inactive channel wins over
 * both overflow flags, and the cursor flag wins over the plain overflow flag.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace GarraRio.Wpf.Toolbars.Converters;

internal sealed class SamplesColorConverter: IMultiValueConverter
{
    /// <summary>
    /// Resolved once in the constructor and shared by every Convert call.
    /// </summary>
    private readonly SolidColorBrush _disabledBrush,
                                     _enabledBrush,
                                     _overflowBrush,
                                     _disabledOverflowBrush;
    
    public object Convert(object?[] values,
                          Type?     targetType,
                          object?   parameter,
                          CultureInfo? culture)
    {
        // Any slot that is not a bool, such as an unset value while a binding is still resolving,
        // gives the disabled brush.
        if (values[0] is not bool isCursorOverFlow     ||
            values[1] is not bool isChannelActive      ||
            values[2] is not bool isOverflow)
        {
            return _disabledBrush;
        }
        
        if (!isChannelActive) { return _disabledBrush; }
        
        // Example: an active channel with both overflow flags true returns the disabled-overflow
        // brush, not the overflow brush.
        if (isCursorOverFlow) { return _disabledOverflowBrush; }

        if (isOverflow) { return _overflowBrush; }

        return _enabledBrush;
    }

    public object[] ConvertBack(object?    value,
                                Type?[]    targetTypes,
                                object?    parameter,
                                CultureInfo? culture)
    {
        throw new NotSupportedException();
    }

    public SamplesColorConverter()
    {
        // A missing key gives null, which the cast passes through to the transparent fallback; a
        // resource of another type fails the cast.
        _disabledBrush = (SolidColorBrush)(
                             Application.Current.Resources["Samples.Disabled"]
                          ) ??
                         Brushes.Transparent;
        
        _enabledBrush = (SolidColorBrush)(
                            Application.Current.Resources["Samples.Enabled"]
                         ) ??
                        Brushes.Transparent;
        
        _overflowBrush = (SolidColorBrush)(
                             Application.Current.Resources["Samples.Overflow"]
                         ) ??
                         Brushes.Transparent;
        
        _disabledOverflowBrush = (SolidColorBrush)(
                                     Application.Current.Resources["Samples.DisabledOverflow"]
                                 ) ??
                                 Brushes.Transparent;
    }
}
