/*
 * Maps a bound boolean to a font size, choosing the medium size from Fonts for true and the large
 * size for false, null or any non-bool value.
 */
using System.Globalization;
using System.Windows.Data;
using Velbebex.Services.Definitions;

namespace GarraRio.Wpf.Toolbars;

internal sealed class BooleanToFontSizeConverter: IValueConverter
{
    public object Convert(object?   value,
                          Type?     targetType,
                          object?   parameter,
                          CultureInfo? culture)
    {
        // The cast makes the boxed result a double, which is the type a FontSize target takes.
        return (double)((value as bool? ?? false) ? Fonts.Medium : Fonts.Large);
    }

    public object ConvertBack(object?   value,
                              Type?     targetType,
                              object?   parameter,
                              CultureInfo? culture)
    {
        throw new NotSupportedException();
    }
}
