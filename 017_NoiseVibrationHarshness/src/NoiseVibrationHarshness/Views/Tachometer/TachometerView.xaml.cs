/*
 * Hosts the tachometer screen: it takes its view model and child views from the service provider
 * and places them in named content regions. When the view model reports a new tachometer input
 * type, it swaps the configuration region for the panel that matches that type. Changes are
 * applied through the dispatcher.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.DependencyInjection;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.ViewModels.Tachometer;
using UserControl = System.Windows.Controls.UserControl;

namespace NoiseVibrationHarshness.Views.Tachometer;

public partial class TachometerView: UserControl
{
    /// <summary>
    /// Kept so configuration panels can be resolved again whenever the input type changes.
    /// </summary>
    private readonly IServiceProvider serviceProvider;

    public TachometerView(IServiceProvider serviceProvider)
    {
        this.serviceProvider = serviceProvider;
        // Must run before the named content controls below are assigned, since XAML creates them.
        InitializeComponent();
        var viewModel = serviceProvider.GetRequiredService<TachometerViewModel>();
        DataContext = viewModel;
        viewModel.PropertyChanged += OnPropertyChanged;

        ReferenceSpeedSource.Content = serviceProvider.GetRequiredService<ReferenceSpeedSourceSelectorView>();
        // Starts with the panel the OBDScan case selects, whatever the view model's initial input
        // type is.
        TachConfiguration.Content = serviceProvider.GetRequiredService<EcuDataConfigurationView>();
        ConnectionStatus.Content = serviceProvider.GetRequiredService<ConnectionStatusView>();
    }

    /// <summary>
    /// The work is queued on the UI thread, so the input type is read when the queued action runs,
    /// not when the event fires.
    /// </summary>
    private void OnPropertyChanged(object? _, PropertyChangedEventArgs e) => Dispatcher.BeginInvoke(new Action(() =>
    {
        if(DataContext is not TachometerViewModel viewModel) return;
        if(e.PropertyName != nameof(TachometerViewModel.TachometerInputType)) return;

        var inputType = viewModel.TachometerInputType;
        // Input types without a case leave the current panel in place.
        switch(inputType)
        {
            case TachInputType.OBDScan:
                TachConfiguration.Content = serviceProvider.GetRequiredService<EcuDataConfigurationView>();
                break;

            case TachInputType.Square:
                TachConfiguration.Content = serviceProvider.GetRequiredService<AnalogSignalConfigurationView>();
                break;

            case TachInputType.Static:
                TachConfiguration.Content = serviceProvider.GetRequiredService<StaticRpmConfigurationView>();
                break;
        }
    }));

}
