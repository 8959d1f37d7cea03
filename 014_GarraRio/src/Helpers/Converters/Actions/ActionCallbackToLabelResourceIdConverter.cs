/*
 * Builds a label resource key from an action callback name: the prefix, the name, the label
 * postfix, then a label type that is the button type unless ConverterParameter supplies a string.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using GarraRio.Wpf.Helpers;

namespace GarraRio.Wpf.Helpers.Converters.Actions;

internal sealed class ActionCallbackToLabelResourceIdConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is not string action) return string.Empty;

        var labelType = ResourceIds.ActionLabelTypeButton;
        // Any string parameter replaces the default, even an empty one, which leaves the key
        // ending at the postfix.
        if (parameter is string criterionTarget) labelType = criterionTarget;

        return ResourceIds.ResourcePrefixActionLabel + action + ResourceIds.ResourcePostfixActionLabel + labelType;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
}
