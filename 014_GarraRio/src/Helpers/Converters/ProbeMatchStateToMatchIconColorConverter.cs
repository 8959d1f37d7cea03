using System;
using System.Windows.Data;
using Velbebex.GarraRio.Reactive.Probes;
using Velbebex.Services.Themes;

namespace GarraRio.Wpf.Helpers.Converters;

/// <summary>
/// Converter for converting between a <see cref="ProbeMatchItemState"/> and a Color to be used for the icon
/// displayed in the Probe match notification when a probe is found.
/// </summary>
internal sealed class ProbeMatchStateToMatchIconColorConverter : IValueConverter
{
    /// <summary>
    /// Convert from the provided state into the icon colour.
    /// </summary>
    /// <param name="value">The (ProbeMatchItemState) value to convert.</param>
    /// <param name="targetType">n/a</param>
    /// <param name="parameter">n/a</param>
    /// <param name="culture">n/a</param>
    public object? Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Any value that is not a ProbeMatchItemState, including null, gives null, so no colour is
        // applied.
        if (value is ProbeMatchItemState state)
        {
            // Matched uses the success colour, NotFound the warning colour and Incompatible the
            // error colour. Any other state falls back to the primary foreground colour.
            return state switch
            {
                ProbeMatchItemState.Matched => ThemeArgsExtensions.ToResourcedHTMLColour(ThemeArgs.foreground_success_default),
                ProbeMatchItemState.NotFound => ThemeArgsExtensions.ToResourcedHTMLColour(ThemeArgs.foreground_warning_default),
                ProbeMatchItemState.Incompatible => ThemeArgsExtensions.ToResourcedHTMLColour(ThemeArgs.foreground_error_default),
                _ => ThemeArgsExtensions.ToResourcedHTMLColour(ThemeArgs.foreground_primary_default),
            };
        }

        return null;
    }

    /// <summary>
    /// Convert back not implemented.
    /// </summary>
    /// <param name="value">n/a</param>
    /// <param name="targetType">n/a</param>
    /// <param name="parameter">n/a</param>
    /// <param name="culture">n/a</param>
    /// <exception cref="NotImplementedException">Always thrown.</exception>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        => throw new NotImplementedException();
}
