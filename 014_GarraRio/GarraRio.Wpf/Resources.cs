using System.Resources;

namespace GarraRio.Wpf
{
    /// <summary>
    ///     The resource ids of this assembly's texts (keys of the strings table read through the Localizer),
    ///     and <see cref="Strings" />, the table itself for bindings to a resource manager.
    /// </summary>
    internal static class Resources
    {
        /// <summary>The IoC label of the converters' localizer.</summary>
        internal const string id = "GarraRio.Wpf.Resources";

        internal const string ResXValueLabel_Undefined = "Undefined";
        internal const string VerticalScale_NotAvailable = "VerticalScale.NotAvailable";

        internal const string VehicleDetailsResourceType = "VehicleDetails";
        internal const string ResVelbebexDmioViewModel_Mileage_km = "VehicleDetails.Diesel.Mileage";
        internal const string ResVelbebexMioViewModel_Mileage_Km = "VehicleDetails.Mileage";
        internal const string ResVelbebexDmioViewModel_RunningTime_h = "VehicleDetails.Diesel.RunningTime";
        internal const string ResVelbebexMioViewModel_RunningTime_h = "VehicleDetails.RunningTime";
        internal const string ResVelbebexDmioViewModel_VehicleRegistrationMark = "VehicleDetails.Diesel.RegistrationMark";
        internal const string ResVelbebexMioViewModel_VehicleRegistrationMark = "VehicleDetails.RegistrationMark";

        /// <summary>The strings table (the names of its entries are used through nameof).</summary>
        internal static class Strings
        {
            private static ResourceManager resourceManager;

            internal static ResourceManager ResourceManager =>
                resourceManager ??= new ResourceManager("GarraRio.Wpf.Velbebex.Resources.Strings", typeof(Strings).Assembly);

            internal static string MultiFormat => ResourceManager.GetString(nameof(MultiFormat));
            internal static string Busy => ResourceManager.GetString(nameof(Busy));
            internal static string Opened => ResourceManager.GetString(nameof(Opened));
            internal static string Streaming => ResourceManager.GetString(nameof(Streaming));
            internal static string Closed => ResourceManager.GetString(nameof(Closed));
            internal static string Detecting => ResourceManager.GetString(nameof(Detecting));
            internal static string Device_Removed => ResourceManager.GetString(nameof(Device_Removed));
            internal static string Opening => ResourceManager.GetString(nameof(Opening));
        }
    }
}

namespace Velbebex.MVVM.WPF.Converters
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Data;

    using Velbebex.MVVM.IoC;
    using Velbebex.MVVM.Resources;

    /// <summary>
    ///     Puts values into a localized format: as a multi-value converter the first value is the format and
    ///     the others its arguments; as a value converter the parameter (or "{0}") is the format. Arguments that
    ///     are keys of the strings table are shown as their text.
    /// </summary>
    public sealed class LocalizedFormatConverter : IMultiValueConverter, IValueConverter
    {
        private static Localizer Localizer => VelbebexIoC.Default.Resolve<Localizer>(nameof(LocalizedFormatConverter));

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length == 0)
                return string.Empty;

            var format = values[0] as string ?? "{0}";
            return Format(format, values.Skip(1).ToArray(), culture);
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Format(parameter as string ?? "{0}", new[] { value }, culture);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotSupportedException();

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();

        private static string Format(string format, object[] args, CultureInfo culture)
        {
            var localizer = Localizer;
            var texts = args.Select(a => a is string key && localizer != null ? localizer.GetString(key) : a).ToArray();
            try
            {
                return string.Format(culture, Localizer?.GetString(format) ?? format, texts);
            }
            catch (FormatException)
            {
                return string.Join(" ", texts);
            }
        }
    }
}
