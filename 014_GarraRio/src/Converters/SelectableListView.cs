namespace Converters
{
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// A listview whose selected item cannot be cleared with a click on whitespace.
    /// </summary>
    internal sealed class SelectableListView : ListView
    {
        /// <summary>

        /// Raises the <see cref="E:System.Windows.Controls.Control.MouseUp" /> event.

        /// </summary>

        /// <param name="e">Event data for the event.</param>

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            // Set before the button check, so right and middle releases are consumed too.
            e.Handled = true;
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }
        
            // find the item which was just clicked on
            var el = base.ContainerFromElement((System.Windows.DependencyObject)e.OriginalSource) as System.Windows.FrameworkElement;
            // A release outside any item container, or on an item whose content is not in Items,
            // leaves the selection unchanged.
            if (el is not null && el is ListBoxItem item && base.Items.Contains(item.Content))
            {
                // set the selected item
                base.SelectedItem = item.Content;
            }
        }

        /// <summary>Raises the <see cref="E:PreviewMouseDown" /> event.</summary>
        /// <param name="e">The <see cref="MouseButtonEventArgs" /> instance containing the event data.</param>
        /// <remarks>This override prohibits mouse interactions in the listview.</remarks>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            // Swallowing every preview mouse-down keeps the ListView's own selection handling from
            // running, so a click on whitespace cannot clear the selection.
            e.Handled = true;
        }
    }
}
