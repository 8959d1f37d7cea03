/*
 * Hosts the layout that InitializeComponent loads and adds two double dependency properties, one
 * for the top edge and one for the bottom, which bindings and styles can set. The static
 * constructor registers both before any instance exists, so the wrapper properties can read and
 * write them from the first construction on.
 */
using System.Windows;
using System.Windows.Controls;
using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.Controls;

/// <summary>
/// Interaction logic for VerticalScrollContentGradientLayer.xaml
/// </summary>
internal sealed partial class VerticalScrollContentGradientLayer : UserControl
{
    public static DependencyProperty TopGradientDistanceProperty;
    public static DependencyProperty BottomGradientDistanceProperty;

    public double TopGradientDistance
    {
        get { return (double)GetValue(TopGradientDistanceProperty); }
        set { SetValue(TopGradientDistanceProperty, value); }
    }

    public double BottomGradientDistance
    {
        get { return (double)GetValue(BottomGradientDistanceProperty); }
        set { SetValue(BottomGradientDistanceProperty, value); }
    }

    public VerticalScrollContentGradientLayer()
    {
        InitializeComponent();
    }

    static VerticalScrollContentGradientLayer()
    {
        // Both are registered with no metadata, so each distance reads 0.0 until something sets
        // it.
        TopGradientDistanceProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<VerticalScrollContentGradientLayer>(x => x.TopGradientDistance), typeof(double), typeof(VerticalScrollContentGradientLayer));
        BottomGradientDistanceProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<VerticalScrollContentGradientLayer>(x => x.BottomGradientDistance), typeof(double), typeof(VerticalScrollContentGradientLayer));
    }
}
