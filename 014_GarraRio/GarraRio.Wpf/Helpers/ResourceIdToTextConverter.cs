using System;
using System.Globalization;
using System.Windows.Data;

using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;

namespace GarraRio.Wpf.Helpers.Converters
{
    /// <summary>The text of a resource id in the strings table (the id itself when the table has none).</summary>
    internal sealed class ResourceIdToTextConverter : IValueConverter
    {
        private static readonly Localizer Localizer = VelbebexIoC.Default.Resolve<Localizer>(nameof(ResourceIdToTextConverter));

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is string id ? Localizer?.GetString(id) ?? id : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
