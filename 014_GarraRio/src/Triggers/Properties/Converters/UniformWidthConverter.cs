/*
 * Splits a bound width evenly among at most five slots, taking the slot count from a string
 * collection in a multi-binding.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace GarraRio.Wpf.Triggers.Properties.Converters
{
  /// <summary>
  /// Computes a uniform width from an available width and an item count.
  /// </summary>
  internal sealed class UniformWidthConverter : IMultiValueConverter
  {
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      if (values.Length < 2)
      {
        return 0;
      }

      if (values[0] is not double width)
      {
        return 0;
      }

      var items = values[1] as IEnumerable<string>;

      if (items is null)
      {
        return 0;
      }

      // The count is clamped to 1..5: width 300 with 3 items gives 100, with none gives 300, and
      // with 8 gives 60.
      return width / Math.Min(Math.Max(items.Count(), 1), 5);
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
