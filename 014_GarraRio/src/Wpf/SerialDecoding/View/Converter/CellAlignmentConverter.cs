namespace GarraRio.Wpf.SerialDecoding.Converter
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using PresentationAlignment = Velbebex.Common.Types.DataPresentation.TextAlignment;
    /// <summary>
    /// Converter to Determine the alignment of a cell based on column settings.
    /// </summary>
    internal sealed class CellAlignmentConverter : IMultiValueConverter
    {
        /// <summary>
        /// Converts the values to a display text alignment.
        /// </summary>
        /// <param name="values">The array values to convert.</param>
        /// <param name="targetType">The target type of the conversion.</param>
        /// <param name="parameter">The parameters to the conversion.</param>
        /// <param name="culture">The culture to use for conversion.</param>
        /// <returns>The converted <see cref="TextAlignment"/>.</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            //  If we don't have the right number of values return the default.
            if (values.Length < 2)
            {
                // Expects values[0] to be a presentation alignment array and values[1] a boxed int
                // display index. Any other value at index 1 makes the cast below throw.
                return TextAlignment.Left;
            }
            //  Get the alignment array.
            var alignments = values[0] as PresentationAlignment[];
            //  Get the display index.
            var index = (int)values[1];
            //  If we didn't get a text alignment array or the column is out of array bounds then use the default.
            if (alignments is null ||
                index < 0 ||
                alignments.Length <= index)
            {
                // Example: with three alignments, index 3 or -1 falls back to Left, while index 2
                // reads alignments[2]. Only PresentationAlignment.Left maps to Left; every other
                // member maps to Right.
                return TextAlignment.Left;
            }
            //  Return the alignment based on the array.
            return alignments[index] is PresentationAlignment.Left ? TextAlignment.Left : TextAlignment.Right;
        }
        /// <summary>
        /// Converts the values back.
        /// </summary>
        /// <param name="value">The value to perform the conversion back on.</param>
        /// <param name="targetTypes">The target types to convert to.</param>
        /// <param name="parameter">The parameters to the conversion.</param>
        /// <param name="culture">The culture to use for conversion.</param>
        /// <returns>The converted values.</returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
