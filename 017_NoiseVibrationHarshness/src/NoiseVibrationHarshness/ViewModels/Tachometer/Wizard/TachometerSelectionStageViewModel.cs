/*
 * Supplies the tachometer selection wizard stage with the controller's current input type and a
 * help text that matches it. The controller's input-change event, and one call made from the
 * constructor, both raise the input-type notification and rebuild HelpText. For square-wave input
 * the text comes from a cached format with the channel name filled in. The other cases use fixed
 * resource strings. Dispose detaches the handler.
 */
using System;
using System.Text;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.DependencyInjection;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Tach;

namespace NoiseVibrationHarshness.ViewModels.Tachometer.Wizard;

public sealed partial class TachometerSelectionStageViewModel : ObservableObject, IDisposable
{
    /// <summary>
    /// Parsed once per type from the resource string, which is expected to hold one placeholder for
    /// the channel name.
    /// </summary>
    private static readonly CompositeFormat SquareWaveHelpFormat = CompositeFormat.Parse(Resources.TachometerSelectionStageViewModel_SquareWaveHelp);

    private readonly IServiceProvider _serviceProvider;
    private bool _disposed;

    public TachometerSelectionStageViewModel(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
        var controller = serviceProvider.GetRequiredService<ITachController>();
        controller.TachInputChanged += TachInput_Changed;
        // Runs the handler once so HelpText is filled before the controller raises any change.
        TachInput_Changed(this, EventArgs.Empty);
    }

    public TachInputType TachometerInputType => _serviceProvider.GetRequiredService<ITachController>().TachometerInputType;

    /// <summary>
    /// The generated setter raises a change notification for HelpText, and the private set limits
    /// writes to Update_HelpText.
    /// </summary>
    [ObservableProperty]
    public partial string HelpText { get; private set; } = string.Empty;

    public void Dispose()
    {
        if (!_disposed)
        {
            _disposed = true;
            var controller = _serviceProvider.GetRequiredService<ITachController>();
            controller.TachInputChanged -= TachInput_Changed;
        }
    }

    private void TachInput_Changed(object? sender, EventArgs e)
    {
        OnPropertyChanged(nameof(TachometerInputType));
        Update_HelpText();
    }

    private void Update_HelpText()
    {
        // An input type with no case below leaves HelpText at its previous value.
        switch (this.TachometerInputType)
        {
            case TachInputType.OBDScan:
                this.HelpText = Resources.TachometerSelectionStageViewModel_DiagnosticHelp;
                break;

            case TachInputType.ElectricVehicleViaObd:
                this.HelpText = Resources.TachometerSelectionStageViewModel_ElectricVehicleDiagnosticHelp;
                break;

            case TachInputType.Square:
                var controller = _serviceProvider.GetRequiredService<ITachController>();
                // A negative index, for example -1, falls back to channel 0 for the name.
                var channelName = MelnoZa.Common.ChannelIndexesNamesAndNumbers.GetChannelName(controller.SquareWaveChannelIndex >= 0 ? controller.SquareWaveChannelIndex : 0);
                // The channel name is formatted with the user's current culture.
                this.HelpText = string.Format(System.Globalization.CultureInfo.CurrentCulture, SquareWaveHelpFormat, channelName);
                break;

            case TachInputType.Static:
                this.HelpText = Resources.TachometerSelectionStageViewModel_StaticHelp;
                break;
        }
    }
}
