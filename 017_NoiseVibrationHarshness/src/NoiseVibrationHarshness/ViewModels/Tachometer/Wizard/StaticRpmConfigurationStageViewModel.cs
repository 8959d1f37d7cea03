/*
 * Exposes the tach controller's input type to the static RPM wizard stage, raising a property
 * change whenever the controller reports that the input changed. The subscription made in the
 * constructor stays in place until Dispose removes it.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.DependencyInjection;
using NoiseVibrationHarshness.Tach;

namespace NoiseVibrationHarshness.ViewModels.Tachometer.Wizard;

public sealed class StaticRpmConfigurationStageViewModel : ObservableObject, IDisposable
{
    private readonly IServiceProvider _serviceProvider;
    private bool _disposed;

    public StaticRpmConfigurationStageViewModel(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
        var controller = serviceProvider.GetRequiredService<ITachController>();
        controller.TachInputChanged += TachInput_Changed;
    }

    /// <summary>
    /// Read from the controller on every access, so the value after a notification is always
    /// current.
    /// </summary>
    public TachInputType TachometerInputType => _serviceProvider.GetRequiredService<ITachController>().TachometerInputType;

    public void Dispose()
    {
        // Repeated Dispose calls are no-ops after the first.
        if (!_disposed)
        {
            _disposed = true;
            var controller = _serviceProvider.GetRequiredService<ITachController>();
            controller.TachInputChanged -= TachInput_Changed;
        }
    }

    private void TachInput_Changed(object? sender, EventArgs e) => OnPropertyChanged(nameof(TachometerInputType));
}
