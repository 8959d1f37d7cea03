/*
 * Code-behind for a row of insertable items, carrying the same ButtonWidth and Columns layout
 * properties as the section view. This lets the values be bound through to each row.
 */
namespace GarraRio.Wpf.MathsChannels.FormulaEditor.InsertItemsSections.Sections;

using System.Windows;
using Velbebex.MVVM.Extensions;

internal sealed partial class InsertableItemRowView
{
    /// <summary>
    /// The property name is taken from the wrapper expression so the two stay in step. The default
    /// width is 1.
    /// </summary>
    public static readonly DependencyProperty ButtonWidthProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<InsertableItemRowView>(c => c.ButtonWidth),
        typeof(int),
        typeof(InsertableItemRowView),
        new PropertyMetadata(1));

    /// <summary>
    /// Column count for the row, also defaulting to 1 when nothing is bound.
    /// </summary>
    public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<InsertableItemRowView>(c => c.Columns),
        typeof(int),
        typeof(InsertableItemRowView),
        new PropertyMetadata(1));

    public InsertableItemRowView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The wrapper reads and writes through the dependency property, so bound values and values set
    /// in code share one store.
    /// </summary>
    public int ButtonWidth
    {
        get => (int) GetValue(ButtonWidthProperty);
        set => SetValue(ButtonWidthProperty, value);
    }

    public int Columns
    {
        get => (int) GetValue(ColumnsProperty);
        set => SetValue(ColumnsProperty, value);
    }
}
