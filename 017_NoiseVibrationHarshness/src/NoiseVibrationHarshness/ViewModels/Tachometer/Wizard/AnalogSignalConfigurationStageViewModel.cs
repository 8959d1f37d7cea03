/*
 * Backs the wizard stage for analog signal setup. It gives the view a ConnectionStatusViewModel
 * resolved once at construction and reports the controller's current input type. It raises a
 * change notification whenever the controller signals a new tach input.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using NoiseVibrationHarshness.Tach;
using CommunityToolkit.Mvvm.ComponentModel;

namespace NoiseVibrationHarshness.ViewModels.Tachometer.Wizard;

public sealed class AnalogSignalConfigurationStageViewModel : ObservableObject, IDisposable
{
    private readonly IServiceProvider m_serviceProvider;

    private bool m_disposed;

    /// <summary>
    /// Set once by the constructor and cleared to null in Dispose, so anything that reads it after
    /// disposal gets null.
    /// </summary>
    private ConnectionStatusViewModel? m_connectionStatusViewModel;

    public AnalogSignalConfigurationStageViewModel(IServiceProvider serviceProvider)
    {
        m_serviceProvider = serviceProvider;
        var controller = m_serviceProvider.GetRequiredService<ITachController>();
        
        ConnectionStatusViewModel = m_serviceProvider.GetRequiredService<ConnectionStatusViewModel>();

        controller.TachInputChanged += OnTachInputChanged;
    }

    public ConnectionStatusViewModel? ConnectionStatusViewModel
    {
        get => m_connectionStatusViewModel;
        private set => m_connectionStatusViewModel = value;
    }

    /// <summary>
    /// Not stored; each get asks the controller, so OnTachInputChanged only needs to raise the
    /// notification.
    /// </summary>
    public TachInputType TachometerInputType =>
        m_serviceProvider.GetRequiredService<ITachController>().TachometerInputType;

    public void Dispose()
    {
        if (m_disposed)
        {
            return;
        }

        m_disposed = true;

        var controller = m_serviceProvider.GetRequiredService<ITachController>();

        controller.TachInputChanged -= OnTachInputChanged;

        ConnectionStatusViewModel = null;
    }

    private void OnTachInputChanged(object? sender, EventArgs e)
    {
        OnPropertyChanged(nameof(TachometerInputType));
    }
}
