/*
 * Multi-value converter that picks a themed icon state from two bound flags. A true second value
 * gives Disabled; otherwise a true first value gives Highlighted; anything else gives Neutral.
 */
using System.Globalization;
using System.Windows.Data;

using Velbebex.Services.Themes;

namespace GarraRio.Wpf.Measurements;

internal sealed class IsSelectedAndIsMouseOverToThemedImageStateConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // With fewer than two bound values it returns Neutral instead of indexing past the end of
        // the array.
        if (values.Length < 2)
        {
            return ThemedIconState.Neutral;
        }

        bool isMouseOver = GetBool(values[0]);
        if (GetBool(values[1]))
        {
            return ThemedIconState.Disabled;
        }

        return isMouseOver ? ThemedIconState.Highlighted : ThemedIconState.Neutral;
    }

    private static bool GetBool(object value)
    {
        // Non-bool inputs, such as null, count as false.
        return value is bool asBool ? asBool : false;
    }

    public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
