/*
 * Turns a channel resolution into the display value of a static converter method of the same name.
 */
using Velbebex.GarraRio.Reactive.Channels;
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
	internal sealed class ChannelResEnhancementConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Non-resolution input, null included, gives null.
			if (value is not ChannelResolution res) return null;

			// Only the effective and enhanced bit counts are passed on, and the static method
			// decides the result's form.
			return Velbebex.Services.Converters.ChannelResEnhancementConverter.Convert(res.EffectiveBits, res.EnhancedBits);
		}

public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) { throw new NotImplementedException(); }
	}
}
