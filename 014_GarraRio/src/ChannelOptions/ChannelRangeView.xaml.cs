/*
 * Turns three boolean binding values into the selected and hinted states of a range button. The
 * view itself only loads its XAML. Each converter returns false unless it gets exactly three
 * values of the expected types. ConvertBack throws, so these converters only work in one-way
 * bindings.
 */
using System;
using System.Windows;
using GarraRio.Wpf.Helpers;
using GarraRio.Wpf.Helpers.Definitions;
using System.Windows.Data;

namespace GarraRio.Wpf.ChannelOptions;

/// <summary>
/// Interaction logic for ChannelRangeView.xaml
/// </summary>
internal sealed partial class ChannelRangeView
{
    public  ChannelRangeView()
    {
        InitializeComponent();
    }
}

internal sealed class RangeHintedButtonIsSelectedLogicConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (values == null || values.Length != 3)
        {
            return false;
        }
        if (values[0] is bool && values[1] is bool && values[2] is bool)
        {
            var manual = (bool)values[0];
            var selected = (bool)values[1];
            var autoMode = (bool)values[2];
            // True only when the first and third flags are set and the second is not; for example,
            // (true, false, true) gives true.
            return manual && autoMode && !selected;
        }

        return false;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

internal sealed class RangeHintedButtonIsHintedLogicConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Three values are required, but only the first two are type-checked, and the third is
        // never read.
        if (values == null || values.Length != 3 || values[0] is not bool || values[1] is not bool)
        {
            return false;
        }
        else
        {
            var manual = (bool)values[0];
            var selected = (bool)values[1];
            // True when both the first and second flags are set, whatever the third value is.
            return manual && selected;
        }
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
