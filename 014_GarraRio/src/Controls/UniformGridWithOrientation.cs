/*
 * Lays children out in uniform cells, filling each column from top to bottom before moving right.
 * MeasureOverride first resolves the grid size through UpdateComputedValues and stores it in two
 * fields that ArrangeOverride later reads, so arranging relies on a measure pass having run first,
 * which WPF guarantees. A nonzero FirstColumn that fits inside the grid is rejected with an
 * exception.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Converters;
using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.Controls;

/// <summary>
/// The uniform grid based on an orientation
/// </summary>
internal sealed class UniformGridWithOrientation : UniformGrid
{
    /// <summary>
    /// Grid size shared by both layout passes. When the base class's Rows or Columns is 0, that
    /// value is replaced by one derived from the visible child count.
    /// </summary>
    private int computedColumns;
    private int computedRows;

    protected override Size MeasureOverride(Size availableSize)
    {
        UpdateComputedValues();
        // Each child is offered one cell of the available space. The returned size is the largest
        // child scaled to the grid, e.g. 3 columns with a widest child of 40 gives a width of 120.
        Size result = new(availableSize.Width / computedColumns, availableSize.Height / computedRows);
        double maxWidth = 0.0;
        double maxHeight = 0.0;
        foreach (UIElement internalChild in base.InternalChildren)
        {
            internalChild.Measure(result);
            var desiredSize = internalChild.DesiredSize;
            if (maxWidth < desiredSize.Width)
            {
                maxWidth = desiredSize.Width;
            }
            if (maxHeight < desiredSize.Height)
            {
                maxHeight = desiredSize.Height;
            }
        }

        return new Size(
            maxWidth * computedColumns,
            maxHeight * computedRows
        );
    }

    private void UpdateComputedValues()
    {
        computedColumns = base.Columns;
        computedRows = base.Rows;
        // An out-of-range FirstColumn is reset. When Columns is 0, any FirstColumn counts as out
        // of range, so FirstColumn is always 0 further down in that case.
        if (base.FirstColumn >= computedColumns)
        {
            base.FirstColumn = 0;
        }

        if (base.FirstColumn > 0)
        {
            throw new NotImplementedException("The UniformGrid does not support an empty space while using Orientation");
        }

        if (computedRows != 0 && computedColumns != 0)
        {
            return;
        }

        // Collapsed children do not count toward the grid, and the count is at least 1, so the
        // divisions below never divide by zero.
        int value = Math.Max(base.InternalChildren
            .OfType<UIElement>()
            .Where((UIElement element) => element.Visibility != Visibility.Collapsed)
            .Count(), 1);
        if (computedRows == 0)
        {
            if (computedColumns > 0)
            {
                // Ceiling division: 5 children in 2 columns give (5+0+1)/2 = 3 rows.
                computedRows = (value + base.FirstColumn + (computedColumns - 1)) / computedColumns;
                return;
            }
            // With neither dimension set, the grid is square: 5 visible children give floor(sqrt
            // 5) = 2, and since 4 < 5 this is bumped to 3, making a 3×3 grid.
            computedRows = (int)Math.Sqrt(value);
            if (computedRows * computedRows < value)
            {
                computedRows++;
            }
            computedColumns = computedRows;
        }
        else if (computedColumns == 0)
        {
            // Ceiling division again: 5 children in 2 rows give (5+2-1)/2 = 3 columns.
            computedColumns = (value + computedRows - 1) / computedRows;
        }
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        Rect rect = new Rect(0.0, 0.0, finalSize.Width / computedColumns, finalSize.Height / computedRows);
        double height = rect.Height;
        // When the next position reaches this limit (the final height minus a value read from
        // ValueTable), placement wraps to the top of the next column.
        double val = finalSize.Height - ValueTable.GetDouble(3);
        rect.X += (double)rect.Width * (double)base.FirstColumn;
        foreach (UIElement internalChild in base.InternalChildren)
        {
            // Every child is arranged, collapsed ones included, but only visible children advance
            // the position, so a collapsed child receives the same rectangle as the next visible
            // one.
            internalChild.Arrange(rect);
            if (internalChild.Visibility != Visibility.Collapsed)
            {
                rect.Y += height;
                if (rect.Y >= val)
                {
                    rect.X += rect.Width;
                    rect.Y = 0.0;
                }
            }
        }
        return finalSize;
    }
    #region Public Dependency Properties

    public Orientation Orientation
    {
        get => (Orientation)GetValue(OrientationProperty);
        set => SetValue(OrientationProperty, value);
    }

    public static DependencyProperty OrientationProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<UniformGridWithOrientation>(view => view.Orientation),
        typeof(Orientation),
        typeof(UniformGridWithOrientation)
    );
    #endregion Public Dependency Properties
}
