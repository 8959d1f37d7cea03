using System;
using System.Linq;
using System.Windows.Forms;
using BrivaVik.Units;
using MelnoZa.Common;
using MelnoZa.Common.License;
using MelnoZa.Common.Options;
using NoiseVibrationHarshness.Gui.ChannelSetup;
using NoiseVibrationHarshness.Settings;
using Velbebex.Common;
using Velbebex.Windows.Forms;
using SettingChangedEventArgs = MelnoZa.Common.Settings.SettingChangedEventArgs;

namespace NoiseVibrationHarshness;

// The members the other parts of the vibration analyser call and none of them holds.
public partial class VibrationAnalyser
{
    private readonly ToolStripMenuItem onDiagnosticCommunicationsToolStripMenuItem = new ToolStripMenuItem();
    private readonly ToolStripTextBox statusLabelTextBox = new ToolStripTextBox { ReadOnly = true };
    private readonly ToolStripTextBox vehicleStatusTextBox = new ToolStripTextBox { ReadOnly = true };

    /// <summary>The scope reports an input over its range.</summary>
    private void OnOverRange(object? sender, EventArgs e)
    {
        Tracer.WriteWarning("The scope reported an input over its range");
        this.ExecuteOnUiThread(UpdateOverrangeIndicators);
    }

    /// <summary>Reports the triaxial channels whose voltage is over range.</summary>
    private void UpdateOverrangeIndicators()
    {
        var overRangeChannels = overRangeStates
            .Select((state, index) => (state, index))
            .Where(a => a.state == TriaxialVoltageOverRangeState.OverRange)
            .Select(a => a.index + 1)
            .ToArray();

        if (overRangeChannels.Length > 0)
        {
            ShowMessageOnApplicationsStatusBar($"Input over range on channel {string.Join(", ", overRangeChannels)}");
        }
    }

    /// <summary>Sets the scope's sample rate to the one the configured sensors want.</summary>
    private void SetPreferredTimebaseSamplingFrequency()
    {
        ApplyDeviceSetup();
    }

    /// <summary>Applies the licence read when the scope was chosen, and starts a new capture when it allows none (a test opened from a file stays).</summary>
    private void ResetHistoryForViewsDueToLicensingChoice(LicenseState? licenseState)
    {
        ApplyLicenseState(licenseState);

        if (licenseState is { } state && !state.HasAnyPermission() && !RecordedDataOriginatedWithAFileLoadOperation)
        {
            ResetCapture();
        }
    }

    /// <summary>Enables what the licence of the scope allows (the scope's own licence when <paramref name="licenseState"/> is null).</summary>
    private void ApplyLicenseState(LicenseState? licenseState)
    {
        LicenseState state = licenseState
            ?? (captureController.ScopeDevice is null
                ? default
                : Licensing.GetLicenseStateWithoutPromptForKey(captureController.ScopeDevice, LicensePlugInNames.Nvh, featuresLookup));

        channelOptions.SetActiveLicense(state);
        UpdateFunctionGeneratorMenu(state.HasAnyPermission());
        HandleStartPageUpdate(state);
    }

    /// <summary>Shows whether the plug-in may capture with the connected scope.</summary>
    private void HandleStartPageUpdate(LicenseState licenseState)
    {
        bool licensed = licenseState.HasAnyPermission();
        if (calibrateMenuItem is not null)
        {
            calibrateMenuItem.Enabled = licensed && !interfaceManager.Capturing;
        }

        ShowMessageOnApplicationsStatusBar(licensed || captureController.ScopeDevice is null
            ? string.Empty
            : Properties.Resources.Message_Device_Not_Licenced);
    }

    /// <summary>Shows the configuration of <paramref name="settings"/> in the channel set-up.</summary>
    private static void ApplyChannelOptions(ChannelOptions options, VibrationSettings settings)
    {
        options.InitializeSensorModeList();
        options.UpdateSensorList();
        options.UpdateRanges();
        options.UpdateEachNvhBoxControlsIsLessThanThreeChannelsProperty();
    }

    /// <summary>The road speed unit of the program changed: the history and the tachometer take it.</summary>
    private void OnCommonOptionChanged(object? sender, EventArgs e)
    {
        if (sender is Option { Value: Unit unit })
        {
            interfaceManager.SignalHistory?.ScaleRoadSpeed(unit.Base);
            channelOptions.SetRoadSpeedUnits(unit.Base);
        }
    }

    /// <summary>An advanced option changed: the menus and the views follow it.</summary>
    private void OnAdvancedOptionChanged(object? sender, SettingChangedEventArgs e)
    {
        UpdateMenuVisibility();
        analyserDisplay.RefreshView();
    }
}
