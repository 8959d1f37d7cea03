using Velbebex.Interfaces.Probes;
using Velbebex.Helpers.Probes;
using System;
using System.Globalization;
using System.Windows.Data;


namespace GarraRio.Wpf.Helpers.Converters
{
    /// <summary>
    /// Converter to convert a <see cref="HardwareGroup" /> into an appropriate non-empty
    /// <see cref="string" />. Overridden to return an empty string if value is not a
    /// <see cref="HardwareGroup" />.
    /// </summary>
    internal sealed class HardwareGroupToLabelResourceIdConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or any non-HardwareGroup value gives an empty string, never null.
            if (value is not HardwareGroup hardwareGroup)
            {
                return string.Empty;
            }

            return HardwareGroupLocalizations.ToResourceString(hardwareGroup);
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
