#region Using Directives

using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

#endregion

namespace Converters
{
    /// <summary>
    /// Converter that produces a <see cref="Visibility"/> value for a given int, determining whether it should be visible or not.
    /// </summary>
    internal sealed class IntToVisibilityConverter : IValueConverter
    {
        #region Member Functions

        /// <summary>
        /// Convert from int to <see cref="Visibility"/>.
        /// </summary>
        /// <param name="value">Int holding the value that will be converted into visibility.</param>
        /// <param name="targetType">Unused.</param>
        /// <param name="parameter">Unused.</param>
        /// <param name="culture">Unused.</param>
        /// <returns><see cref="Visibility.Collapsed"/> if the argument is greater than 0 or not an int, <see cref="Visibility.Visible"/> otherwise.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The mapping is inverted: only zero and negative ints are visible. Null, strings such
            // as "0", and other numeric types such as long or short are not int, so they collapse.
            return value is int elementVisibility ? (elementVisibility > 0 ? Visibility.Collapsed : Visibility.Visible) : Visibility.Collapsed;
        }

        /// <summary>
        /// Convert back from <see cref="Visibility"/> to int.
        /// </summary>
        /// <param name="value">Unused.</param>
        /// <param name="targetType">Unused.</param>
        /// <param name="parameter">Unused.</param>
        /// <param name="culture">Unused.</param>
        /// <returns>Nothing, should throw an exception.</returns>
        /// <exception cref="NotImplementedException">Always thrown.</exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();

        #endregion
    }
}
