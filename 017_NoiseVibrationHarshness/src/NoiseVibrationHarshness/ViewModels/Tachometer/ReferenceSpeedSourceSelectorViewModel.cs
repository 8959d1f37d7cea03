/*
 * Mirrors the tachometer controller's input type and square-wave availability into bindable
 * properties, and pushes the user's selection back to the controller. The constructor copies the
 * current state first and only then subscribes to controller and settings events. Each handler
 * either refreshes a property or raises a change notification. The generated partial hook writes
 * any new input type to the controller. When the square-wave channel disappears, a selected
 * VciInput is switched to VolatgeOrFrequency, and that change reaches the controller through the
 * same hook.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Tach;
using CommunityToolkit.Mvvm.ComponentModel;

namespace NoiseVibrationHarshness.ViewModels.Tachometer;

public sealed partial class ReferenceSpeedSourceSelectorViewModel : ObservableObject, IDisposable
{
    private readonly IServiceProvider m_serviceProvider;

    private bool m_disposed;

    public ReferenceSpeedSourceSelectorViewModel(IServiceProvider serviceProvider)
    {
        m_serviceProvider = serviceProvider;

        var tachometerController = m_serviceProvider.GetRequiredService<ITachController>();
        var settings = m_serviceProvider.GetRequiredService<VibrationSettings>();

        // A negative SquareWaveChannelIndex means there is no square-wave channel; an index of 0
        // or above enables the analog option.
        AnalogEnabled = tachometerController.SquareWaveChannelIndex >= 0;

        // If the controller's value differs from the property's default, the generated hook writes
        // that same value straight back to the controller.
        TachometerInputType = tachometerController.TachometerInputType;

        settings.NotifyConfigurationChanged += HandleHardwareConfigurationChanged;
        tachometerController.SquareWaveChannelIndexChanged += OnSquareWaveChannelIndexChanged;
        tachometerController.TachInputChanged += OnTachometerInputChanged;
    }

    /// <summary>
    /// Read fresh from settings on every get; HandleHardwareConfigurationChanged raises the
    /// notification that makes bindings read it again.
    /// </summary>
    public bool AnalogSignalInputTypeSelectable =>
        m_serviceProvider.GetRequiredService<VibrationSettings>().ChannelsConfiguration.ConfigurationBehaviour
            .IsTachChannelAvailable;

    [ObservableProperty]
    public partial TachInputType TachometerInputType { get; set; }

    [ObservableProperty]
    public partial bool AnalogEnabled { get; set; }

    private ITachController Controller => m_serviceProvider.GetRequiredService<ITachController>();

    private VibrationSettings Settings => m_serviceProvider.GetRequiredService<VibrationSettings>();

    public void Dispose()
    {
        if (m_disposed)
        {
            return;
        }

        m_disposed = true;

        // Handlers are removed from whatever the provider resolves now, so detaching only works if
        // it returns the same instances the constructor subscribed to.
        Controller.TachInputChanged -= OnTachometerInputChanged;
        Settings.NotifyConfigurationChanged -= HandleHardwareConfigurationChanged;
        Controller.SquareWaveChannelIndexChanged -= OnSquareWaveChannelIndexChanged;
    }

    partial void OnTachometerInputTypeChanged(TachInputType value)
    {
        Controller.TachometerInputType = value;
    }

    private void OnSquareWaveChannelIndexChanged(object? sender, EventArgs e)
    {
        if (Controller.SquareWaveChannelIndex < 0)
        {
            // If the square wave input is not available, we cannot use the VCI input.
            if (TachometerInputType == TachInputType.VciInput)
            {
                TachometerInputType = TachInputType.VolatgeOrFrequency;
            }
        }

        // Here we enable or disable the analog input depending on the square wave channel.
        AnalogEnabled = Controller.SquareWaveChannelIndex >= 0;
    }

    private void OnTachometerInputChanged(object? sender, EventArgs e)
    {
        if (sender is not ITachController controller)
        {
            return;
        }

        // The generated setter ignores an unchanged value, so an echo of a value the hook just
        // pushed stops here.
        TachometerInputType = controller.TachometerInputType;
    }

    private void HandleHardwareConfigurationChanged()
    {
        OnPropertyChanged(nameof(AnalogSignalInputTypeSelectable));
    }
}
