using System;
using System.Windows.Data;
using System.Windows.Media;

namespace GarraRio.Wpf.Helpers.Converters;

/// <summary>
/// Converts from five inputs (IsEnabled, Selected and three SolidColourBrushes) to a brush.
/// </summary>
/// <remarks>It would be better if we could pass in three different brushes for the various states, but I don't believe this is possible.</remarks>
internal sealed class SelectedAndEnabledConverter : IMultiValueConverter
{
    /// <summary>
    /// Convert the five inputs to a brush for the output.
    /// </summary>
    /// <param name="values">0th parameter is the IsEnabled state, 1st parameter is the IsSelected state, 2nd to 4th parameters are the brushes used for the various states.</param>
    /// <param name="targetType">The type to convert to (unused).</param>
    /// <param name="parameter">The parameter for conversion (unused).</param>
    /// <param name="culture">The culture (should be fixed, (unused)).</param>
    /// <returns>The background brush when the component is both Enabled and IsSelected, the foreground brush when it is only selected, otherwise the brush for the unselected state.</returns>
    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Any other count yields a hot-pink brush rather than null, so a miswired binding still
        // renders something visible.
        if (values.Length != 5)
        {
            return new SolidColorBrush(Colors.HotPink);
        }

        // We understand that:
        // values[0] is whether the control is Enabled or not, as a Boolean.
        // values[1] is whether the control is Selected or not, as a Boolean.
        // values[2] should be the colour that we must optionally use when Selected or All is Set
        // values[3] is the ForegroundHotBrush which is the inverse colour of the background
        // values[4] is the brush used when the control is not selected

        var isEnabled = (values[0] is bool isEnabledAsBool) ? isEnabledAsBool : false;
        // Non-bool inputs, such as placeholders during load, count as false instead of throwing.
        var isSelected = (values[1] is bool isSelectedAsBool) ? isSelectedAsBool : false;
        var backgroundColourBrush = (values[2] is SolidColorBrush colorBrush) ? colorBrush : new SolidColorBrush(Colors.Transparent);
        var foregroundColourBrush = (values[3] is SolidColorBrush foregroundColorBrush) ? foregroundColorBrush : new SolidColorBrush(Colors.Transparent);
        // Any slot that is not a SolidColorBrush falls back to a new transparent brush, so a
        // missing brush renders as nothing.
        var transparentBrush = (values[4] is SolidColorBrush transparent) ? transparent : new SolidColorBrush(Colors.Transparent);

        // If the control is both enabled and selected, use the background colourBrush brush otherwise the transparent brush.
        if (isEnabled && isSelected)
        {
            return backgroundColourBrush;
        }

        // Enabled and selected uses values[2], and selected but disabled uses values[3]. When not
        // selected, values[4] is used whatever the enabled state.
        return isSelected ? foregroundColourBrush : transparentBrush;
    }

    /// <summary>
    /// Convert back from brush to enabled/selected is not implemented.
    /// </summary>
    /// <param name="value">Unused.</param>
    /// <param name="targetTypes">Unused.</param>
    /// <param name="parameter">Unused.</param>
    /// <param name="culture">Unused.</param>
    /// <exception cref="NotImplementedException">Not implemented.</exception>
    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        => throw new NotImplementedException();
}
