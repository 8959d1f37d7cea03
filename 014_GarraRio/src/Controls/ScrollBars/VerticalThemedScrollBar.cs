/*
 * Vertical variant of the base scroll bar, setting Orientation at construction.
 */
using System.Windows.Controls;


namespace GarraRio.Wpf.Controls.ScrollBars
{
    sealed class VerticalThemedScrollBar : ThemedScrollBarBase
    {
        public VerticalThemedScrollBar() => Orientation = Orientation.Vertical;
    }
}
