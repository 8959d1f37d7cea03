using System.Linq.Expressions;
using System.Windows;
using GarraRio.Wpf.Helpers;
using Velbebex.MVVM.Extensions;
using System.Windows.Input;
using System.Windows.Controls;

namespace GarraRio.Wpf.ChannelOptions;

/// <summary>
/// Interaction logic for ChannelRangeOptionView.xaml
/// </summary>
internal sealed partial class ChannelRangeOptionView
{
    /// <summary>
    /// HasLabel defaults to true, so the label shows unless markup sets it false.
    /// </summary>
    public static readonly DependencyProperty HasLabelProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ChannelRangeOptionView>(x => x.HasLabel), typeof(bool), typeof(ChannelRangeOptionView), new PropertyMetadata(true));

    public bool HasLabel
    {
        get => (bool)GetValue(HasLabelProperty);
        set => SetValue(HasLabelProperty, value);
    }

    public ChannelRangeOptionView()
    {
        InitializeComponent();

        // Prevents the internal scroll viewer from absorbing mouse events.
        // The event is re-raised to the grandparent so that the outer scroll viewer still scrolls.
        optionsListView.PreviewMouseWheel += (sender, e) =>
        {
            // Events already handled elsewhere are left alone, so none is forwarded twice.
            if (!e.Handled)
            {
                e.Handled = true;
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    Source = sender,
                    RoutedEvent = UIElement.MouseWheelEvent
                };
                // The copy goes to the list view's direct parent. With no UIElement parent, the
                // original stays handled and the wheel step is dropped.
                if (((Control)sender).Parent is not UIElement grandPa)
                {
                    return;
                }
                grandPa.RaiseEvent(eventArg);
            }
        };
    }
}
