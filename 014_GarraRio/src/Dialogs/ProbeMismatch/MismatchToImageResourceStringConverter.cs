/*
 * Turns a probe match state into one of three strings for binding. Several states share one
 * string: NoMisMatch, NoProbeConnected and ManualOverride all give "ItemNoMismatch". Input that
 * isn't a state gives an empty string, and converting back is not supported.
 */
using System.Globalization;
using System.Windows.Data;
using Velbebex.GarraRio.Reactive.Probes;

namespace GarraRio.Wpf.Dialogs.ProbeMismatch;

internal sealed class MismatchToImageResourceStringConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is not ProbeMatchItemState state)
        {
            return string.Empty;
        }

        // A state value not listed here, such as an out-of-range cast number, throws instead of
        // falling back.
        return state switch
        {
            ProbeMatchItemState.NoMisMatch or ProbeMatchItemState.NoProbeConnected
                or ProbeMatchItemState.ManualOverride => "ItemNoMismatch",
            ProbeMatchItemState.NewProbe => "ItemNewProbe",
            ProbeMatchItemState.MisMatch or ProbeMatchItemState.MismatchWarning => "ItemMismatch",
            _ => throw new ArgumentOutOfRangeException(),
        };
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
