/*
 * Reduces a button's four flags into one ThemedIconState for a one-way multi-binding.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Velbebex.Services.Themes;

namespace Converters;

/// <summary>
/// Combines a button's enabled, selected, pressed and hover flags
/// into one icon state.
/// </summary>
internal sealed class IconStateConverter : IMultiValueConverter
{
    public object Convert(
        object[] value,
        Type targetType,
        object parameter,
        CultureInfo culture)
    {
        // Too few values, or any non-bool value such as an unresolved binding's placeholder, falls
        // back to Unchecked.
        if (value.Length < 4)
        {
            return ThemedIconState.Unchecked;
        }

        bool isEnabled;
        bool isSelected;
        bool isPressed;
        bool isMouseOver;
        object obj = value[0];
        if (obj is not bool)
        {
            return ThemedIconState.Unchecked;
        }
        isEnabled = (bool)obj;
        obj = value[1];
        if (obj is not bool)
        {
            return ThemedIconState.Unchecked;
        }

        isSelected = (bool)obj;
        obj = value[2];
        if (obj is not bool)
        {
            return ThemedIconState.Unchecked;
        }

        isPressed = (bool)obj;
        obj = value[3];
        if (obj is not bool)
        {
            return ThemedIconState.Unchecked;
        }

        isMouseOver = (bool)obj;
        // Priority is disabled, then pressed, hover and checked, so an enabled, selected, hovered
        // button shows Hover rather than Checked.
        if (!isEnabled)
        {
            return ThemedIconState.Disabled;
        }
        if (isPressed)
        {
            return ThemedIconState.Pressed;
        }
        if (isMouseOver)
        {
            return ThemedIconState.Hover;
        }
        if (isSelected)
        {
            return ThemedIconState.Checked;
        }
        return ThemedIconState.Unchecked;
    }

    public object[] ConvertBack(
        object value,
        Type[] targetType,
        object parameter,
        CultureInfo culture)
    {
        // The binding is one-way; reverse conversion throws.
        throw new NotSupportedException();
    }
}
