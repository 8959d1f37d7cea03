using System;
using System.Globalization;
using System.Windows.Data;
using Velbebex.Services.Helpers;
namespace GarraRio.Wpf.Toolbars.Converters
{
    /// <summary>
    /// Converts a set of values; timebase index, samples, and a BOOL value indicating the selection option of SAMPLES or
    /// DURATION to be displayed and returns a string.
    /// </summary>
    internal sealed class SamplesToStringConverter: IMultiValueConverter
    {
        /// <summary>
        /// Combines time base index and num samples to give string value.
        /// </summary>
        /// <param name="values"> Values into the conversion. </param>
        /// <param name="targetType"> The type of the binding target. </param>
        /// <param name="parameter"> Any parameter passed to the converter. </param>
        /// <param name="culture"> The culture to use when converting. </param>
        /// <returns> A string if successful otherwise an empty string. </returns>
        public  object  Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // These are fixed positions in the MultiBinding's value array, so reordering the child
            // bindings in XAML would swap the time base index and the sample count.
            const int timeBaseIndexPos = 0;
            const int numSamplesPos = 1;

            Int32 timeBaseIndex = default;

            // There must be three items, time-base index, number samples and an option boolean to display an duration.
            if (values.Length < 3)
            {
                return string.Empty;
            }

            // Get the time base index if it is of type int.
            if (values[timeBaseIndexPos] is Int32)
            {
                timeBaseIndex = (Int32)values [timeBaseIndexPos];
            }
            else
            {
                // Any value that is not a boxed Int32 gives an empty string instead of throwing.
                // Examples are DependencyProperty.UnsetValue while a binding is still resolving,
                // or a boxed long.
                return string.Empty;
            }

            // Get the number of samples if it is of type int.
            if (!(values[numSamplesPos] is Int32))
            {
                return string.Empty;
            }
            int samples = (Int32)values [numSamplesPos];

            return SamplesHelper.GetSamplesString(timeBaseIndex, samples);
        }

        public object [] ConvertBack(object value, Type [] targetTypes, object parameter, CultureInfo culture)
        {
            // The conversion is one-way only, so a TwoWay MultiBinding using this converter would
            // throw here.
            throw new NotSupportedException();
        }
    }
}
