/*
 * Exposes a length, a fill brush and an orientation flag as dependency properties on a
 * UserControl, and this class has no drawing or input logic of its own. The defaults are set at
 * registration: a length of 5.0, a red brush and horizontal orientation.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.Controls;

internal sealed class ViewportSplitter : UserControl
{
    public static DependencyProperty LengthProperty;
    public static DependencyProperty FillProperty;
    public static DependencyProperty IsHorizontalProperty;

    public double Length
    {
        get { return (double)GetValue(LengthProperty); }
        set { SetValue(LengthProperty, value); }
    }

    public Brush Fill
    {
        get { return (Brush)GetValue(FillProperty); }
        set { SetValue(FillProperty, value); }
    }

    public bool IsHorizontal
    {
        get { return (bool)GetValue(IsHorizontalProperty); }
        set { SetValue(IsHorizontalProperty, value); }
    }

    static ViewportSplitter()
    {
        LengthProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ViewportSplitter>(x => x.Length), typeof(double), typeof(ViewportSplitter), new PropertyMetadata(5.0d));
        // The default brush is created once, here, and the same instance serves every splitter
        // that leaves Fill unset.
        FillProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ViewportSplitter>(x => x.Fill), typeof(Brush), typeof(ViewportSplitter), new UIPropertyMetadata(new SolidColorBrush(Colors.Red)));
        IsHorizontalProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ViewportSplitter>(x => x.IsHorizontal), typeof(bool), typeof(ViewportSplitter), new PropertyMetadata(true));
    }
}
