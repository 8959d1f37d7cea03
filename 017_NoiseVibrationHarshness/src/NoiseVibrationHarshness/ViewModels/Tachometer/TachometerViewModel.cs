/*
 * Exposes the tachometer controller's input type and VCI connection state as read-only bindable
 * properties without caching anything. Each getter queries the controller resolved from the
 * service provider. The controller's events only raise PropertyChanged, so bindings read the
 * values again. Dispose detaches both handlers, and repeated calls return early.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using NoiseVibrationHarshness.Tach;
using CommunityToolkit.Mvvm.ComponentModel;

namespace NoiseVibrationHarshness.ViewModels.Tachometer;

/// <summary>
/// ViewModel to encapsulate all tachometer related properties and commands. Avoiding all control interactions
/// to go through the MainWindow.
/// </summary>
public sealed class TachometerViewModel : ObservableObject, IDisposable
{
    private readonly IServiceProvider m_serviceProvider;
    
    private bool m_disposed;

    public TachometerViewModel(IServiceProvider serviceProvider)
    {
        m_serviceProvider = serviceProvider;
        var controller = serviceProvider.GetRequiredService<ITachController>();
        
        controller.TachInputChanged += OnTachInputChanged;
        controller.VciConnectedStateChanged += OnVciConnectedStateChanged;
    }

    /// <summary>
    /// True only while the VCI state is Streaming or StaticRpm; every other state disables the
    /// controls.
    /// </summary>
    public bool ControlsEnabled
    {
        get
        {
            var controller = Controller;
            return controller.VciConnectedState == VciConnectedState.Streaming ||
                   controller.VciConnectedState == VciConnectedState.StaticRpm;
        }
    }

    public TachInputType TachometerInputType => Controller.TachometerInputType;

    private ITachController Controller => m_serviceProvider.GetRequiredService<ITachController>();
    
    public void Dispose()
    {
        if (m_disposed)
        {
            return;
        }

        m_disposed = true;
        
        // Detaching relies on the provider returning the same controller the constructor
        // subscribed to.
        var controller = Controller;
        controller.TachInputChanged -= OnTachInputChanged;
        controller.VciConnectedStateChanged -= OnVciConnectedStateChanged;
    }

    private void OnTachInputChanged(object? sender, EventArgs e)
    {
        OnPropertyChanged(nameof(TachometerInputType));
    }
    
    /// <summary>
    /// The event carries no data; ControlsEnabled is recomputed from the controller when bindings
    /// read it again.
    /// </summary>
    private void OnVciConnectedStateChanged(object? sender, EventArgs e)
    {
        OnPropertyChanged(nameof(ControlsEnabled));    
    }
}
