/*
 * One-way WPF value converter that turns a software filter string into localized display text.
 * Convert compares the bound value with two lookup strings to pick a resource id, then asks a
 * localizer resolved from the IoC container for the matching text. A null, non-string or unmatched
 * value yields an empty string.
 */
namespace GarraRio.Wpf.ChannelOptions.Probes.ValidatingTabs.Options
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using Velbebex.MVVM.IoC;
    using Velbebex.MVVM.Resources;

    internal sealed class SoftwareFilterToDisplayString : IValueConverter
    {
        /// <summary>
        /// Resolved once per converter instance, when the converter is constructed.
        /// </summary>
        private readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>(Lookups.StringTable.GetString(49043));
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string resourceId = string.Empty;
            
            string filter = value as string;

            if (filter != null)
            {                 
                resourceId = SoftwareFilterToResourceId(filter);
            }

            // Skips the localizer call when no filter matched, so the empty id is returned as is.
            if (resourceId != string.Empty)
            {
                resourceId = (string)localizer.GetObject(resourceId);
            }

            return resourceId;
        }

        private static string SoftwareFilterToResourceId(string filter)
        {
            string resourceId = string.Empty;

            // Matching is an exact, case-sensitive string comparison against the two lookup
            // values.
            if (filter == Lookups.StringTable.GetString(48870))
            {
                resourceId = Lookups.StringTable.GetString(48831);
            }
            else if (filter == Lookups.StringTable.GetString(48795))
            {
                resourceId = Lookups.StringTable.GetString(48912);
            }

            return resourceId;
        }

        /// <summary>
        /// Only source-to-target binding is supported; any write-back throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
