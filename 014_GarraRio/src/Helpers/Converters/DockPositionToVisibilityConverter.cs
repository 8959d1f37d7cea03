/*
 * Decides whether an element assigned to one of four numbered slots is visible for the current
 * DockPosition. The slot number comes as a string converter parameter. The converter returns
 * Hidden rather than Collapsed, so a hidden element keeps its layout space.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Velbebex.Common.Types.Views;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class DockPositionToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null parameter, or a value that is not a DockPosition, hides the element.
            if (!(value is DockPosition position && parameter != null))
            {
                return Visibility.Hidden;
            }

            // An unparsable parameter gives 0, which matches no slot, so such an element is
            // visible only for All.
            int.TryParse(parameter as string, out var positionAsInt);

            // Each side shows two slots: Left shows 1 and 2, Top shows 1 and 3, Right shows 2 and
            // 4, and Bottom shows 3 and 4. For example, parameter "3" is visible for Top and
            // Bottom.
            switch (position)
            {
                case DockPosition.None:
                {
                    return Visibility.Hidden;
                }
                case DockPosition.Left:
                {
                    return (positionAsInt == 1) || (positionAsInt == 2) ? Visibility.Visible : Visibility.Hidden;
                }
                case DockPosition.Top:
                {
                    return (positionAsInt == 1) || (positionAsInt == 3) ? Visibility.Visible : Visibility.Hidden;
                }
                case DockPosition.Right:
                {
                    return (positionAsInt == 2) || (positionAsInt == 4) ? Visibility.Visible : Visibility.Hidden;
                }
                case DockPosition.Bottom:
                {
                    return ((positionAsInt == 3) || (positionAsInt == 4) ? Visibility.Visible : Visibility.Hidden);
                }
                case DockPosition.All:
                {
                    return Visibility.Visible;
                }
                // Any DockPosition value not listed above hides the element.
                default:
                {
                    return Visibility.Hidden;
                }
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
