/*
 * Builds the same action image key as the full-size converter but ends it with the small-menu
 * postfix, giving the small variant of an action's icon; non-strings yield an empty string.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters.Actions;

internal sealed class ActionCallbackToSmallImageResourceIdConverter: IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is not string name) return string.Empty;

        return ResourceIds.ResourcePrefixActionImage + name + ResourceIds.ResourcePostfixActionSmallMenuImage;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
}
