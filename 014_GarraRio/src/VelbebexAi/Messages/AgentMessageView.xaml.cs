/*
 * Redirects mouse-wheel scrolling from an embedded Markdown viewer to the nearest enclosing
 * ScrollViewer: the preview handler swallows the wheel event, FindAncestorScroller walks up the
 * visual tree, and a copy of the event is raised on the scroller it finds.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MdXaml;

namespace GarraRio.Wpf.VelbebexAi.Messages;

/// <summary>
/// Interaction logic for AgentMessageView.xaml
/// </summary>
internal sealed partial class AgentMessageView : UserControl
{
    public AgentMessageView()
    {
        InitializeComponent();
    }

    private void OnMarkdownPreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        // Set first, so the Markdown viewer never scrolls itself, even when no outer scroller
        // exists.
        e.Handled = true;

        var scroller = FindAncestorScroller(sender as MarkdownScrollViewer);
        if (scroller == null)
        {
            return;
        }

        var forwardedEvent = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
        {
            RoutedEvent = MouseWheelEvent,
            Source = sender
        };

        scroller.RaiseEvent(forwardedEvent);
    }

    private static ScrollViewer? FindAncestorScroller(DependencyObject? start)
    {
        DependencyObject? current = start;

        while (current != null)
        {
            // The parent is taken before the type test, so start itself is never returned even if
            // it is a ScrollViewer.
            current = VisualTreeHelper.GetParent(current);
            if (current is ScrollViewer scroller)
            {
                return scroller;
            }
        }

        return null;
    }
}
