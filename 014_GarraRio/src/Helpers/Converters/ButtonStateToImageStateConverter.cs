/*
 * Derives a themed icon state from button state flags bound in order as enabled, mouse-over,
 * checked and pressed, so one icon can follow all four.
 */
using Converters;
using Velbebex.Services.Themes;
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class ButtonStateToImageStateConverter : IMultiValueConverter
    {
        /// <inheritdoc />
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Too few values, or any slot not holding a bool, falls back to Normal instead of
            // throwing.
            if (values.Length < ValueTable.GetInt(13)) return ThemedIconState.Normal;

            if (values[0] is not bool) return ThemedIconState.Normal;
            bool enabled = (bool)values[0];

            bool isPressed;
            // Slots are read out of order (pressed, then checked, then mouse-over), but every one
            // must be a bool before any state is chosen.
            if (values[3] is bool)
                isPressed = (bool)values[3];
            else
                return ThemedIconState.Normal;

            bool isChecked;
            if (values[2] is bool)
                isChecked = (bool)values[2];
            else
                return ThemedIconState.Normal;

            bool isMouseOver;
            if (values[1] is bool)
                isMouseOver = (bool)values[1];
            else
                return ThemedIconState.Normal;

            // Precedence runs disabled, pressed, checked, hover, normal; for example enabled true,
            // over true, checked true and pressed false gives Checked, and enabled false gives
            // Disabled whatever the rest.
            if (!enabled) return ThemedIconState.Disabled;
            if (isPressed) return ThemedIconState.Pressed;
            if (isChecked) return ThemedIconState.Checked;
            if (isMouseOver) return ThemedIconState.Hover;
            return ThemedIconState.Normal;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture) { throw new NotImplementedException(); }
    }
}
