/*
 * Hosts a grid popup whose layout comes from XAML loaded by InitializeComponent, and exposes a
 * bindable probe option view model through its own dependency property, separate from the grid's
 * DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Controls;

internal sealed partial class ProbeAutoSetupPopup : Grid
{
    /// <summary>
    /// No metadata is given, so the value stays null until a binding or setter supplies a view
    /// model.
    /// </summary>
    public static readonly DependencyProperty ChannelProbeOptionDataContextProperty  = DependencyProperty. Register(Velbebex.MVVM.Extensions.ExpressionExtensions.GetPropertyNameFromTypedExpression<ProbeAutoSetupPopup> (x => x.ChannelProbeOptionDataContext), typeof(Velbebex.ViewModels.ChannelOptions.Probes.ChannelProbeOptionViewModel), typeof(ProbeAutoSetupPopup));

    public ProbeAutoSetupPopup()
    {
        InitializeComponent();
    }

    public Velbebex.ViewModels.ChannelOptions.Probes.ChannelProbeOptionViewModel ChannelProbeOptionDataContext
    {
        get => (Velbebex.ViewModels.ChannelOptions.Probes.ChannelProbeOptionViewModel)GetValue(ChannelProbeOptionDataContextProperty);
        set => SetValue(ChannelProbeOptionDataContextProperty, value);
    }
}
