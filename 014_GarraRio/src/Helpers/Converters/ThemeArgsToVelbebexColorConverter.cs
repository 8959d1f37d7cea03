/*
 * Turns a ThemeArgs value into a Velbebex color. The theme resource path is resolved to a string,
 * and its bytes become the color channels.
 */
using System;
using System.Windows.Data;
using Velbebex.Services.Themes;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class ThemeArgsToVelbebexColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Anything other than ThemeArgs, including null, gives the default color.
            if (value is not ThemeArgs themeArgs)
            {
                return default(Velbebex.Common.Types.Drawing.Color);
            }

            var bytes = ResourceColorStringConverter.ToByteArray(ThemeHelpers.ResolveResource(Theme.Instance.GetFullResourcePath(themeArgs.ToString())) as string);
            // With fewer than four bytes, 255 is passed first, then the first three bytes, so
            // {10,20,30} becomes FromArgb(255,10,20,30). Otherwise the first four bytes are passed
            // in order.
            return (bytes.Length < 4) ? Velbebex.Common.Types.Drawing.Color.FromArgb(255, bytes[0], bytes[1], bytes[2]) : Velbebex.Common.Types.Drawing.Color.FromArgb(bytes[0], bytes[1], bytes[2], bytes[3]);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
