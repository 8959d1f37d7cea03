/*
 * Builds a brush for a source from two bound values: slot 0 holds the source's colour in the
 * library's own Color type, and slot 1 holds a flag that must be exactly true. For any other flag
 * the "Sample.Disabled" resource is returned; otherwise the colour is copied channel by channel
 * into a WPF colour and wrapped in a new brush.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Color = Velbebex.Common.Types.Drawing.Color;
using MediaColor = System.Windows.Media.Color;

namespace GarraRio.Wpf.Toolbars;

internal sealed class SourceColourConverter: IMultiValueConverter
{
    public object Convert(object?[] values, 
                          Type?     targetType, 
                          object?   parameter,
                          CultureInfo? culture)
    {
        // The check fails for false, null and every non-bool, so an unresolved binding also shows
        // the disabled look.
        if (values[1] is not true)
        {
            return Application.Current.FindResource("Sample.Disabled") ?? Color.Black;
        }
        
        // A missing or non-Color value is drawn as black.
        Color sourceColour = values[0] as Color? ?? Color.Black;

        // Copying all four channels, alpha included, keeps the source colour's transparency.
        MediaColor colour = default;
        
        colour.R = sourceColour.R;
        colour.G = sourceColour.G;
        colour.B = sourceColour.B;
        colour.A = sourceColour.A;

        return new SolidColorBrush(colour);
    }

    public object[] ConvertBack(object?  value, 
                                Type?[]  targetTypes, 
                                object?  parameters,
                                CultureInfo? culture)
    {
        throw new NotSupportedException();
    }
}
