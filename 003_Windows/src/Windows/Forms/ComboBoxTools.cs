using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using QuavoRix;
using Velbebex.Windows.Forms;
#nullable enable
namespace Velbebex.Windows.Forms;

public static class ComboBoxTools {
    /// <summary>Gets the maximum pixel width for the control's items, plus padding.</summary>
    public static int GetApproximateControlWidthRequiredForItems(this ComboBox comboBox) {
        ArgumentNullException.ThrowIfNull(comboBox);
        int width = 0;
        foreach(var item in comboBox.Items) {
            string itemName = (ReflectionTools
                               .GetPropertyValueOrDefault<string>(item, comboBox.DisplayMember, a => a.ToString())
            );

            // Measured with the control's current font, so a later font change leaves this width
            // stale.
            width = Math.Max(width, TextRenderer.MeasureText(itemName, comboBox.Font).Width);
        }

        int scrollBarArrowWidth = SystemInformation.HorizontalScrollBarArrowWidth;
        // The widest text is padded by four scroll-bar arrow widths; with an arrow width of 17
        // that adds 68 pixels. With no items the result is this padding alone.
        width += scrollBarArrowWidth * 4;
        return width;
    }

    /// <summary>Sets the ComboBox's width to the larger of its current width and the width required for its items,
    /// limited to the specified maximum width.</summary>
    public static void ExpandWidthToFitItemsInDropDownList(this ComboBox comboBox,
                                                                  int maximumAllowedWidth = Int32.MaxValue) {
        ArgumentNullException.ThrowIfNull(comboBox);
        int newWidth = Math.Max(comboBox.Width, comboBox.GetApproximateControlWidthRequiredForItems());
        // The cap is applied last, so a control already wider than the maximum is narrowed to it.
        newWidth = Math.Min(newWidth, maximumAllowedWidth);
        comboBox.Width = newWidth;
    }
    
    /// <summary>Sets the item selection index to a value that literally does not index an element in the ComboBox: -1.</summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void RemoveItemSelection(this ComboBox comboBox) {
        ArgumentNullException.ThrowIfNull(comboBox);
        comboBox.SelectedIndex = -1;
    }

    /// <summary>Returns whether no item is selected in the combobox.</summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool NoItemSelected(this ComboBox comboBox) {
        ArgumentNullException.ThrowIfNull(comboBox);
        // Any negative index counts as no selection, not only -1.
        return comboBox.SelectedIndex < 0;
    }
}
