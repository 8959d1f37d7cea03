/*
 * Lets WPF bindings turn a ThumbnailSize into a Size by handing it to the service-layer converter
 * of the same name; it works one way only.
 */
using Velbebex.Services.WaveformNavigator;
using System;
using System.Globalization;
using System.Windows.Data;
using Velbebex.Common.Types;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.WaveformNavigator;

namespace GarraRio.Wpf.WaveformNavigator;

internal sealed class ThumbnailSizeToVelbebexSizeConverter : IValueConverter
{
    /// <summary>
    /// Null or any value that isn't a ThumbnailSize gives an empty 0 by 0 size instead of failing.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        value is ThumbnailSize thumbnailSize
            ? Velbebex.Services.WaveformNavigator.ThumbnailSizeToVelbebexSizeConverter.Convert(thumbnailSize)
            : new Size(0, 0);

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
