/*
 * Builds the resolution text for a channel from three bound values in two stages. The nested
 * multi-converter checks its inputs and reads a unit resource id through the localizer. It then
 * passes the effective and enhanced bit counts to the services-layer ChannelResolutionConverter.
 * The constructor installs that multi-converter as Converter1 and a LocalizedFormatConverter as
 * Converter2 of the CombiningConverter base.
 */
using Velbebex.GarraRio.Reactive.Channels;
using System;
using System.Globalization;
using System.Windows.Data;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.WPF.Converters;
using Velbebex.Services.Converters;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class ChannelResolutionConverter : CombiningConverter
    {
        private class ChannelResolutionMultiConverter : IMultiValueConverter
        {
            /// <summary>
            /// Resolved once, when each nested converter instance is created, and reused for every
            /// conversion after that.
            /// </summary>
            private readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>(Resources.id);
            private const string UnitNameResourceId = "Legacy.PerChannelPropertiesSmartView_X_Bits";

            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                // Expects exactly three values: a string, a bool and a ChannelResolution. Any
                // other shape returns null, so the binding gets no text instead of an exception.
                if (values == null ||
                    values.Length != 3 ||
                    !(values[0] is string) ||
                    !(values[1] is bool))
                {
                    return null;
                }

                var useEngUnitResourceConversion = (bool) values[1];
                if (!(values[2] is ChannelResolution))
                {
                    return null;
                }

                var resolution = (ChannelResolution) values[2];

                // The lookup yields a unit resource id rather than finished text. A missing or
                // empty entry returns null.
                var unitsResourceId = localizer.GetObject(UnitNameResourceId) as string;
                if (string.IsNullOrEmpty(unitsResourceId))
                {
                    return null;
                }

                // The namespace is written out in full because the name ChannelResolutionConverter
                // on its own would refer to the enclosing class.
                return Velbebex.Services.Converters.ChannelResolutionConverter.Convert(
                    useEngUnitResourceConversion,
                    resolution.EffectiveBits,
                    resolution.EnhancedBits,
                    unitsResourceId);
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }

        public ChannelResolutionConverter()
        {
            Converter1 = new ChannelResolutionMultiConverter();
            Converter2 = new LocalizedFormatConverter();
        }
    }
}
