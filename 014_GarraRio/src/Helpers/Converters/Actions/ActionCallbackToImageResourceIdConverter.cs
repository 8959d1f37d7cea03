/*
 * Builds an image resource key by wrapping an action callback name in the action-image prefix and
 * postfix from ResourceIds; null or non-string values give an empty string.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters.Actions;

internal sealed class ActionCallbackToImageResourceIdConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is not string action) return string.Empty;

        // For an action named "Save" the key is the prefix, then "Save", then the postfix, with no
        // separators added.
        return ResourceIds.ResourcePrefixActionImage + action + ResourceIds.ResourcePostfixActionImage;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
}
