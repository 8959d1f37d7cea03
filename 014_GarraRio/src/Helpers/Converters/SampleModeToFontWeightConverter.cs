using Velbebex.Interfaces.Timebase;
using System;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    /// <summary>
    /// Converter for converting between SampleMode and a FontWeight, this rely on the converter parameter
    /// is the SampleMode that is associated with the enclosing option so will need to be
    /// configured appropriately.
    /// </summary>
    internal sealed class SampleModeToFontWeightConverter : IValueConverter
    {
        #region Member Functions
        /// <summary>
        /// Convert from the SampleMode to the FontWeight.
        /// </summary>
        /// <param name="value">The value (SampleMode) that must be converted into FontWeight.</param>
        /// <param name="targetType">Unused.</param>
        /// <param name="parameter">The SampleMode component of the hosting control.</param>
        /// <param name="culture">Unused.</param>
        /// <returns><see cref="FontWeights.Bold"/> when the verticak and horizontal sample modes match, otherwise <see cref="FontWeights.Normal"/>.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The bound value is compared against the SampleMode named by the string parameter.
            if (value is SampleMode horizontalState)
            {
                // The parameter must be a string. An enum instance passed through x:Static fails
                // this test and always gives Normal. Enum.TryParse is case-sensitive here and also
                // accepts numeric text.
                if (parameter is string stringParameter
                    && Enum.TryParse<SampleMode>(stringParameter, out SampleMode verticalState)
                    && (horizontalState == verticalState))
                {
                    return FontWeights.Bold;
                }
            }

            return FontWeights.Normal;
        }

        /// <summary>
        /// Convert back not implemented.
        /// </summary>
        /// <param name="value">n/a</param>
        /// <param name="targetType">n/a</param>
        /// <param name="parameter">n/a</param>
        /// <param name="culture">n/a</param>
        /// <exception cref="NotImplementedException">Always thrown.</exception>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            => throw new NotImplementedException();
        #endregion
    }
}
