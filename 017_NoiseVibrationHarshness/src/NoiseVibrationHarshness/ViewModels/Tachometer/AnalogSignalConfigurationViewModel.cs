using CommunityToolkit.Mvvm.ComponentModel;

using MelnoZa.Common;

using Microsoft.Extensions.DependencyInjection;

using NoiseVibrationHarshness.Tach;

using System.Diagnostics.CodeAnalysis;

namespace NoiseVibrationHarshness.ViewModels.Tachometer;

/// <summary>
/// Sets up the analog signal configurations.
/// </summary>
public sealed partial class AnalogSignalConfigurationViewModel : ObservableObject, IDisposable
{
    private readonly IServiceProvider serviceProvider;
    private bool isDisposed;

    /// <summary>
    /// Initializes a new <see cref="AnalogSignalConfigurationViewModel"/> instance.
    /// </summary>
    /// <param name="serviceProvider">The current service provider.</param>
    public AnalogSignalConfigurationViewModel(IServiceProvider serviceProvider)
    {
        this.serviceProvider = serviceProvider;

        // These subscriptions give the controller a reference to this instance; Dispose must be
        // called to detach both handlers, or the instance stays reachable through the controller.
        ITachController tachController = GetTachController();
        tachController.SquareWaveChannelIndexChanged += OnSquareWaveChannelIndexChanged;
        tachController.PulsesPerRevolutionChanged += OnPulsesPerRevolutionChanged;

        ScopeChannelIndex squareWaveChannelIndex = tachController.SquareWaveChannelIndex;
        // Setting the generated property runs OnPulsesPerRevolutionChanged, which writes the value
        // back to the controller; the setter's equality check keeps the resulting change event
        // from looping.
        PulsesPerRevolution = tachController.PulsesPerRevolution;

        // A negative index means no square-wave channel is assigned; the controls are then hidden
        // and the name left empty.
        ControlsVisible = squareWaveChannelIndex >= 0;
        ChannelName = ControlsVisible
            ? ChannelIndexesNamesAndNumbers.GetChannelName(squareWaveChannelIndex)
            : string.Empty;
    }

    /// <summary>
    /// Gets or sets the pulses-per-revolution of the currently-connected tachometer.
    /// </summary>
    [ObservableProperty]
    private double pulsesPerRevolution;

    /// <summary>
    /// Gets or sets whether the channel controls are visible.
    /// </summary>
    [ObservableProperty]
    private bool controlsVisible = true;

    /// <summary>
    /// Gets or sets the name of the channel.
    /// </summary>
    public string ChannelName
    {
        get;
        private set
        {
            if (field != value)
            {
                field = value;
                OnPropertyChanged();
            }
        }
    } = string.Empty;

    /// <summary>
    /// Resolved on every use instead of stored; Dispose detaches the handlers only if the provider
    /// returns the same controller the constructor subscribed to.
    /// </summary>
    private ITachController GetTachController() => serviceProvider.GetRequiredService<ITachController>();

    /// <summary>
    /// Passes a changed pulses-per-revolution on to the currently-connected tachometer.
    /// </summary>
    /// <param name="value">The new pulses-per-revolution.</param>
    partial void OnPulsesPerRevolutionChanged(double value) => GetTachController().PulsesPerRevolution = value;

    /// <summary>
    /// Releases the resources used by the <see cref="AnalogSignalConfigurationViewModel"/> instance.
    /// </summary>
    public void Dispose()
    {
        // A second call does nothing.
        if (!isDisposed)
        {
            isDisposed = true;

            ITachController tachController = GetTachController();
            tachController.PulsesPerRevolutionChanged -= OnPulsesPerRevolutionChanged;
            tachController.SquareWaveChannelIndexChanged -= OnSquareWaveChannelIndexChanged;
        }
    }

    private void OnPulsesPerRevolutionChanged(object? sender, EventArgs _)
    {
        // Events raised by anything other than a tach controller are ignored.
        if (sender is ITachController tachController)
        {
            PulsesPerRevolution = tachController.PulsesPerRevolution;
        }
    }

    private void OnSquareWaveChannelIndexChanged(object? sender, EventArgs _)
    {
        if (sender is ITachController tachController)
        {
            ScopeChannelIndex tachChannelIndex = tachController.SquareWaveChannelIndex;
            ControlsVisible = tachChannelIndex >= 0;
            ChannelName = ControlsVisible
                ? ChannelIndexesNamesAndNumbers.GetChannelName(tachChannelIndex)
                : string.Empty;
        }
    }
}
