/*
 * Multi-binding converter that resolves a theme color named by the second bound value and returns
 * it as a Color, or as a SolidColorBrush when the target type is exactly Brush.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;
using Velbebex.Services.Themes;

namespace Converters
{
    //------------------------------------------------------------------------------------------

    internal sealed class ThemeColorConverter : IMultiValueConverter
    {
        #region " Public Methods "

        //--------------------------------------------------------------------------------------

        public object Convert(object[] values,
                            Type         targetType,
                            object       parameter,
                            CultureInfo  culture)
        {
            // Any count other than two passes the first value through, or null when none are
            // bound.
            if (values.Length != 2)
            {
                return values.FirstOrDefault();
            }

            object resourcePath = ThemeHelpers.ResolveResource(Theme.Instance.GetFullResourcePath(values[1].ToString()));

            // This means resourcePath is null; an unresolved name yields default Color, with all
            // channels zero, even for a Brush target.
            if (!(resourcePath is not null))
            {
                return default(Color);
            }

            byte[] argb = ResourceColorStringConverter.ToByteArray(resourcePath as string);

            // Three bytes are read as opaque RGB, so {16,32,48} gives A=255, R=16, G=32, B=48;
            // with four or more bytes the first is alpha.
            var color = argb.Length < 4 ?
                                       Color.FromArgb(255, argb[0], argb[1], argb[2]) :
                                       Color.FromArgb(argb[0], argb[1], argb[2], argb[3]);

            // The check is exact type equality, so a SolidColorBrush or object target gets the
            // Color.
            if (targetType == typeof(Brush))
            {
                return new SolidColorBrush(color);
            }
            else
            {
                return color;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion    //--" Public Methods "
    }
}
