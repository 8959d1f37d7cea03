/*
 * Keeps a bindable static RPM value in two-way sync with the tachometer controller. Edits go to
 * the controller through the generated property hook, and the controller's StaticRpmChanged event
 * copies its value back.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using NoiseVibrationHarshness.Tach;
using CommunityToolkit.Mvvm.ComponentModel;

namespace NoiseVibrationHarshness.ViewModels.Tachometer;

public sealed partial class StaticRpmConfigurationViewModel : ObservableObject, IDisposable
{
    private readonly IServiceProvider m_serviceProvider;

    private bool m_disposed;
    
    public StaticRpmConfigurationViewModel(IServiceProvider serviceProvider)
    {
        m_serviceProvider = serviceProvider;
        var tachometerController = serviceProvider.GetRequiredService<ITachController>();

        tachometerController.StaticRpmChanged += OnStaticRpmChanged;
        
        // Overwrites the 12500 initializer. The handler is already attached, so any change event
        // this write causes returns the same value, which the generated setter ignores.
        StaticRpm = tachometerController.StaticRpm;
    }

    [ObservableProperty]
    public partial double StaticRpm { get; set; } = 12500;
    
    public void Dispose()
    {
        if (m_disposed)
        {
            return;
        }

        m_disposed = true;
        
        var controller = m_serviceProvider.GetRequiredService<ITachController>();
        controller.StaticRpmChanged -= OnStaticRpmChanged;
    }

    /// <summary>
    /// Two overloads share this name: this one is the generated property hook, and the other is the
    /// controller's event handler.
    /// </summary>
    partial void OnStaticRpmChanged(double value)
    {
        m_serviceProvider.GetRequiredService<ITachController>().StaticRpm = value;
    }

    private void OnStaticRpmChanged(object? sender, EventArgs e)
    {
        if (sender is not ITachController controller)
        {
            return;
        }
        
        StaticRpm = controller.StaticRpm;
    }
}
