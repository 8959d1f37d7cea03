/*
 * Wrap panel that hides all its children when the available width is narrower than its first
 * child, and shows them again once there is more room. The first child's width plus its horizontal
 * margins is cached in a field between measure passes and serves as that threshold. If the first
 * child is not a FrameworkElement, normal wrap-panel measuring is used.
 */
using System.Windows;
using System.Windows.Controls;

namespace Converters;

/// <summary>
/// The help line panel which hides all help lines if the 1st help line does not fit into the given space
/// </summary>
internal sealed class CollapsingWrapPanel : WrapPanel
{
    private double firstChildWidth;

    private void SetChildrenVisibility(Visibility visibility)
    {
        foreach (UIElement child in base.Children)
        {
            child.Visibility = visibility;
        }
    }

    private Size GetResultSize(Size availableSize, Size desiredSize)
    {
        Size result = new(0.0, 0.0);
        if (double.IsPositiveInfinity(availableSize.Width))
        {
            result.Width = desiredSize.Width;
        }
        else
        {
            result.Width = availableSize.Width;
        }
        if (double.IsPositiveInfinity(availableSize.Height))
        {
            result.Height = desiredSize.Height;
        }
        else
        {
            result.Height = availableSize.Height;
        }
        return result;
    }

    protected override Size MeasureOverride(Size availableSize)
    {
        if (base.Children.Count > 0)
        {
            if (base.Children[0] is FrameworkElement frameworkElement)
            {
                if (frameworkElement.ActualWidth > 0.0)
                {
                    // Only a positive ActualWidth updates the cached threshold, so a first child
                    // that is collapsed or not yet laid out keeps the last recorded width. Before
                    // any layout the threshold is 0, so nothing collapses.
                    firstChildWidth = frameworkElement.ActualWidth + frameworkElement.Margin.Left + frameworkElement.Margin.Right;
                }
                if (availableSize.Width < firstChildWidth)
                {
                    // Checking the first child's visibility stops this branch from repeating once
                    // everything is already collapsed. The panel still reports the full available
                    // size, or the child's desired size along any infinite dimension.
                    if (frameworkElement.Visibility != Visibility.Collapsed)
                    {
                        SetChildrenVisibility(Visibility.Collapsed);
                        frameworkElement.Measure(availableSize);
                        return GetResultSize(availableSize, frameworkElement.DesiredSize);
                    }
                }
                // The comparison is strict, so a width exactly equal to the threshold leaves the
                // current visibilities unchanged.
                if (availableSize.Width > firstChildWidth)
                {
                    SetChildrenVisibility(Visibility.Visible);
                }
            }
            else
            {
                return base.MeasureOverride(availableSize);
            }
        }
        return base.MeasureOverride(availableSize);
    }
}
