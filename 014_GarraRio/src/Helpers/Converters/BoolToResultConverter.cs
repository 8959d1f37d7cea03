/*
 * Shows a bool as a localized pass or fail string, looked up by key through a Localizer resolved
 * from the IoC container.
 */
using Converters;
using Velbebex.MVVM.Resources;
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class BoolToResultConverter : IValueConverter
    {
        /// <summary>
        /// Resolved once when the converter is constructed and reused by every Convert call.
        /// </summary>
        private readonly Localizer _sl = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<Localizer>(StringTable.GetString(53415));

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unlike the other bool converters here, null or non-bool input throws instead of
            // getting a default.
            if (value is not bool passed) throw new Exception(StringTable.GetString(53455));
            return passed ? _sl.GetString("pass") : _sl.GetString("fail");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) { throw new NotImplementedException(); }
    }
}
