/*
 * Base Grid for table controls that adds a LabelVisible dependency property, defaulting to
 * Visible.
 */
using Velbebex.MVVM.Extensions;
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.SerialDecoding.Table.Controls;

internal class TableControlBase : Grid
{
    /// <summary>
    /// The registered name is taken from a typed expression over LabelVisible, so it stays in step
    /// with the CLR wrapper below.
    /// </summary>
    public static readonly DependencyProperty LabelVisibleProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<TableControlBase>(control => control.LabelVisible),
        typeof(Visibility),
        typeof(TableControlBase),
        new UIPropertyMetadata(Visibility.Visible));

    public Visibility LabelVisible
    {
        get => (Visibility)GetValue(LabelVisibleProperty);
        set => SetValue(LabelVisibleProperty, value);
    }
}
