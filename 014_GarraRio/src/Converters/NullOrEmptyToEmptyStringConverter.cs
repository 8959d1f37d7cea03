#region Using Directives

using System;
using System.Globalization;
using System.Windows.Data;

#endregion

namespace Converters
{
    /// <summary>
    /// Converter that replaces a null or empty value with an empty string.
    /// </summary>
    internal sealed class NullOrEmptyToEmptyStringConverter : IValueConverter
    {
        #region Member Functions

        /// <summary>
        /// Convert from value to result.
        /// </summary>
        /// <param name="value">Value that is converted into a result.</param>
        /// <param name="targetType">Unused.</param>
        /// <param name="parameter">Unused.</param>
        /// <param name="culture">Unused.</param>
        /// <returns>The value itself, or an empty string when it is null or empty.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (value != null) && !object.Equals(value, "") ? value : "";

        /// <summary>
        /// Convert back from result to string.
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
