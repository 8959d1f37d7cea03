/*
 * Handles user and device events for a vibration analyser plugin: tachometer input changes,
 * keyboard shortcuts, probe reconnection, over-range updates, tab changes, the function generator
 * and the diagnostic interface status. Key presses flow from OnKeyUp into HandleKeyUp, which
 * toggles capture, steps the gear, places signal marks or requests a save, and then passes the
 * event on to the base class. These handlers read and write shared fields such as
 * interfaceManager, captureController, overRangeStates and nvhTab. Dispose detaches event handlers
 * before releasing the components it owns, and it clears the shared instance only while that
 * instance is still this object. Static helpers write example configuration files and turn
 * pressure signals back into voltage signals.
 */
#nullable enable

using System;
using System.Collections.Immutable;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QuavoRix.EventTypes;
using MelnoZa.Common;
using NAudio;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Tach;
using Velbebex.Automotive.Configuration;
using Velbebex.Collections.Generic;
using Velbebex.Common.Dal.DeviceProbes;
using Velbebex.Common.Preferences;
using Velbebex.Interfaces.DalDefinitions;
using Velbebex.Windows.Forms;
using BrivaVik.Signals;
using BrivaVik.Units;

namespace NoiseVibrationHarshness;

/// <summary>
/// An automotive noise vibration harshness analyser plugin.
/// </summary>
public partial class VibrationAnalyser : HellCatPlugIn, IVibrationAnalyserPlugin
{
    #region Methods

    /// <summary>
    /// Acts only when the sender is a tach controller and ignores any other sender. Capture is
    /// enabled when the input type uses the vehicle communication interface, but it is forced off
    /// while road speed calculation is on.
    /// </summary>
    public void OnTachInputChanged(object? sender, EventArgs e)
    {
        if (sender is ITachController tachController)
        {
            if (!advancedOptions.CalculateRoadSpeed)
            {
                analyserDisplay.SetCaptureState(tachController.TachometerInputType.UsesVehicleCommunicationInterface());
            }
            else
            {
                analyserDisplay.SetCaptureState(false);
            }

            UpdateFromConfiguration();
            // A clearing request is raised only when a signal history exists, so changing the tach
            // input with no history raises none.
            if (interfaceManager?.SignalHistory != null)
            {
                ClearingDataRequired(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// The dialog appears only when data has been captured and the secondary preference is set. In
    /// every other case the method returns true without asking.
    /// </summary>
    public bool ConfirmResettingCaptureWithUser()
    {
        if (HasCapturedData && IsSecondaryPreferenceSet())
        {
            var dontShowThisMessageAgain = false;
            var dlgResult = DialogUtilities.ShowMessageBoxWithDoNotShowThisAgainOption(
                Resources.VibrationAnalyser_ConfirmResettingCaptureWithUser_Are_you_sure_you_would_like_to_reset_the_current_capture_,
                MessageBoxButtons.YesNo,
                MessageBoxDefaultButton.Button1,
                Resources.VibrationAnalyzer_DontShowThisMessageAgain,
                false,
                out dontShowThisMessageAgain,
                MessageBoxIcon.Question,
                Resources.VibrationAnalyser_ConfirmResettingCaptureWithUser_Reset_Current_Capture,
                FormStartPosition.CenterParent);
            // The preference is stored as the inverse of the tick box, so ticking "don't show
            // again" stores false and later calls skip the dialog and return true.
            SetSecondaryPreference(!dontShowThisMessageAgain);

            return dlgResult == DialogResult.Yes;
        }

        return true;
    }

    public override void NewPhysicalScopeConnected()
    {
        DisconnectVirtualScope();
    }

    /// <summary>
    /// Acts only on events that are not already handled. The base handler always runs, and its
    /// result is what this method returns.
    /// </summary>
    public override bool HandleKeyUp(KeyEventArgs e)
    {
        if (!e.Handled)
        {
            var keyCode = e.KeyCode;
            switch (keyCode)
            {
                // Space toggles capture: it stops with true while capturing and otherwise starts a
                // capture.
                case Keys.Space:
                    if (interfaceManager.Capturing)
                    {
                        Stop(true);
                    }
                    else
                    {
                        StartCapture();
                    }

                    e.Handled = true;
                    break;

                // Code for manual reset of gear number
                case Keys.PageUp:
                case Keys.Up:
                    // The gear is read once and written back one higher. The Down and PageDown
                    // case below does the same with one lower, so a gear of 3 becomes 4 or 2.
                    var localCurrentGear = CurrentGear;
                    CurrentGear = localCurrentGear + 1;
                    e.Handled = true;
                    break;

                case Keys.PageDown:
                case Keys.Down:
                    localCurrentGear = CurrentGear;
                    CurrentGear = localCurrentGear - 1;
                    e.Handled = true;
                    break;

                // Signal marks.
                case Keys.End:
                    interfaceManager.PlaceSignalMark();
                    e.Handled = true;
                    break;

                default:
                    // The remaining keys come from ConstantProvider values. One places a signal
                    // mark. One requests a save with true, but only during capture, and marks the
                    // event handled either way. One opens help and leaves the event unhandled.
                    if (keyCode == (Keys)ConstantProvider.ith(81))
                    {
                        interfaceManager.PlaceSignalMark();
                        e.Handled = true;
                    }
                    else if (keyCode == (Keys)ConstantProvider.ith(82))
                    {
                        if (interfaceManager.Capturing)
                        {
                            // The delegate is copied to a local and invoked with null-conditional
                            // access, so nothing is raised when there are no subscribers.
                            var handler = saveFileRequested;
                            handler?.Invoke(true);
                        }

                        e.Handled = true;
                    }
                    else if (keyCode == (Keys)ConstantProvider.ith(83))
                    {
                        OnHelpClick(null, EventArgs.Empty);
                    }

                    break;
            }
        }

        return base.HandleKeyUp(e);
    }

    /// <summary>
    /// attempt to resume collecting if the user opted to continue data collection while waiting for break out box reconnection by invoking <see cref="StartCapture"/>.
    /// </summary>
    public override void OptionallyResumeCollectingAfterProbesReconnectedInOriginalConfiguration()
    {
        // Capture resumes only if the user chose to keep collecting while waiting for the probes
        // to reconnect. Otherwise nothing happens.
        if (ProbeChangeDuringCaptureHandling.StartDataCaptureAfterProbesHaveBeenRestored)
        {
            StartCapture();
        }
    }

    /// <summary>
    /// Releases the unmanaged resources used by the <see cref="Control" /> and optionally releases the
    /// managed resources.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Handlers are detached first, so the tab control, the probe-change dialog and the
            // capture controller stop calling into this object while its parts are disposed.
            mainTabs.SelectedIndexChanged -= OnTabChanged;
            ProbeChangeDuringCaptureHandling.DialogClosedManually -= OnCommandClick;
            captureController.TriaxialOverRangeStateUpdated -= OnOverRangeStatesUpdated;

            foreach (var helpItem in HelpItems)
            {
                helpItem.Dispose();
            }

            captureController.Dispose();
            refreshTimer.Dispose();
            indicatorForm?.Dispose();
            functionGenerator?.Dispose();
            calibrationMenuItem?.Dispose();
            analysisMenuItem?.Dispose();
            calibrateMenuItem?.Dispose();
            analysisEngine.Dispose();
            GetHost()?.Dispose();

            if (components != null)
            {
                components.Dispose();
            }
        }

        // This check runs whether or not disposing is true. It clears the shared instance only
        // when that instance is this object, so a newer instance stays in place.
        if (ReferenceEquals(this, GetInstance()))
        {
            SetInstance(null);
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Handles the KeyUp event of the <see cref="VibrationAnalyser"/>.
    /// </summary>
    /// <param name="e">The event arguments.</param>
    protected override void OnKeyUp(KeyEventArgs e)
    {
        // The event counts as handled if it already was or if HandleKeyUp returns true. The
        // assignment stores that result in e.Handled, and base.OnKeyUp runs only when neither
        // holds.
        if (!(e.Handled = e.Handled | HandleKeyUp(e)))
        {
            base.OnKeyUp(e);
        }
    }

    private static string GetProbeWarning(IDeviceProbeStatus[]? probeStatuses)
    {
        // Returns the empty string for null input or when no probe reports a component error. If
        // any probe reports one, for example one of three statuses, it returns the
        // probe-identification-failed text.
        var result = "";
        if (probeStatuses != null)
        {
            if (probeStatuses.Any(p => p.ProbeComponentErrorOccurred))
            {
                result = MelnoZa.Common.Properties.Resources.ProbeIdentificationFailed;
            }
        }

        return result;
    }

    /// <summary>
    /// Has the same shape as GetProbeWarning but always returns the empty string and ignores its
    /// argument.
    /// </summary>
    private static string GetEmptyProbeWarning(IDeviceProbeStatus[]? probeStatuses) => "";

    /// <summary>
    /// Adds the probes supported for strobe RPM detection, in debug builds.
    /// </summary>
    [Conditional("DEBUG")]
    private static void AddStrobeSupportedProbes()
    {
        // Because of the Conditional("DEBUG") attribute, calls to this method are removed from
        // non-debug builds. The two extra probes are therefore appended to the strobe-supported
        // list only in debug builds.
        var microphonePutativeTypes = BncPlusProbesSupportedForStrobeRpmDetection;

        BncPlusProbesSupportedForStrobeRpmDetection = ArrayExtensions.Append(microphonePutativeTypes, new VelbebexConnectProbe?[] { VelbebexConnectProbe.VelbebexBNC2TachProbe, VelbebexConnectProbe.BncPlusMicrophone });
    }

    /// <summary>
    /// Generate advanced configuration example
    /// </summary>
    private static void LoadExampleConfiguration()
    {
        // Returns at once unless advancedConfigSeeded is set. SaveConfiguration catches its own
        // errors, so the catch below only sees exceptions raised while building the example or
        // standard configuration.
        if (!advancedConfigSeeded)
        {
            return;
        }

        try
        {
            var config = AdvancedConfiguration.GetExampleConfiguration();
            SaveConfiguration("VibrationAnalyzer-DigitalFilterConfiguration_Exception.xml", config);
            config = AdvancedConfiguration.GetStandardConfiguration();
            SaveConfiguration("VibrationAnalyzer-DigitalFilterConfiguration_Standard.xml", config);
        }
        catch (Exception)
        {
            Trace.WriteLine("AdvancedConfiguration.GetExampleConfiguration threw an exception");
        }
    }

    private static void SaveConfiguration(string configurationFilePath, AdvancedConfiguration config)
    {
        // The path starts as the bare file name, so the trace message still names a file if
        // reading LocalUserData or creating the directory throws before the path is combined.
        var examplesPath = configurationFilePath;
        try
        {
            var userData = ApplicationPaths.LocalUserData;
            Directory.CreateDirectory(userData);
            examplesPath = Path.Combine(userData, configurationFilePath);
            config.Save(examplesPath);
        }
        catch (Exception e)
        {
            Trace.WriteLine($"VibrationAnalyser.SaveAdvancedConfigurationExample failed to save configuration file \"{examplesPath}\"  (exception : {e.GetType()}");
        }
    }

    private static void InvalidatePressureSignals(Velbebex.Collections.Generic.SparseArrayTools.SparseArray<Signal>? signals)
    {
        if (signals is null)
        {
            return;
        }

        // Every non-null signal whose Y unit is the Pressure instance, compared by reference, is
        // rescaled by a constant factor, relabelled as voltage and invalidated. All other signals
        // are left untouched.
        foreach (var signal in signals.SparseValuesWithoutIndexes)
        {
            if (signal is not null && ReferenceEquals(signal.UnitY, StaticUnits.Pressure))
            {
                signal.ScaleY *= ConstantProvider.itk(5);
                signal.UnitY = StaticUnits.Voltage;
                signal.Invalidate();
            }
        }
    }

    #endregion

    private void OnOverRangeStatesUpdated(object? sender, SimpleValueChangedEventArgs<ImmutableArray<TriaxialVoltageOverRangeState>> e)
    {
        // The new states are stored before the indicators refresh, because
        // UpdateOverrangeIndicators reads them from the field.
        overRangeStates = e.NewValue;

        UpdateOverrangeIndicators();
    }

    private void UpdateMicrophoneOrAccelerometerConnected()
    {
        // True when any channel probe's name appears in the strobe-supported list. With no probes
        // the result is false.
        var connected = ChannelProbeStatuses.Any(probe => BncPlusProbesSupportedForStrobeRpmDetection.Contains(probe.ProbeName));
        BncPlusMicrophoneOrTriaxialAccelerometerConnected = connected;
    }

    private void OnTabChanged(object? sender, EventArgs e)
    {
        // The editor receives the previous tab and the new one before nvhTab is overwritten, so
        // swapping these two lines would pass the new tab twice.
        GetPowertrainEditor().TabChanged(nvhTab, (NVHTab)mainTabs.SelectedIndex);
        nvhTab = (NVHTab)mainTabs.SelectedIndex;
    }

    private void ToggleFunctionGenerator(object? sender, EventArgs e)
    {
        try
        {
            // Activation can throw MmException when no audio output device exists. In that case an
            // error box is shown and the form is not opened. Otherwise the form is shown, owned by
            // this control, unless it is already visible.
            FunctionGenerator.Active = true;
        }
        catch (MmException)
        {
            MessageBox.Show(
                this,
                Resources.VibrationAnalyser_OnFunctionGeneratorMenuItemClicked_No_audio_output_device_was_found_,
                null,
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);

            return;
        }

        if (!GetFunctionGeneratorForm().Visible)
        {
            GetFunctionGeneratorForm().Show(this);
        }
    }

    private void RefreshVciDiagnostics(object? sender, EventArgs e)
    {
        // The defaults describe no device and no vehicle in the disconnected colour. The vehicle
        // is checked only after the interface reports a connection, so "vehicle connected" never
        // appears without a detected device.
        var statusText = Resources.DiagnosticDeviceNotDetected;
        var statusColor = disconnectedColor;
        var detailText = Resources.DiagnosticDeviceVehicleNotConnected;
        var detailColor = disconnectedColor;

        // This local function captures the computed values and runs on the UI thread. It changes
        // the text boxes only when the sender is the diagnostic menu item, so other callers
        // compute the status but display nothing.
        void DiagnosticCommunicationsInterfaceUpdate()
        {
            if (!ReferenceEquals(sender, onDiagnosticCommunicationsToolStripMenuItem))
            {
                return;
            }

            statusLabelTextBox.Text = statusText;
            statusLabelTextBox.BackColor = statusColor;
            vehicleStatusTextBox.Text = detailText;
            vehicleStatusTextBox.BackColor = detailColor;
        }

        if (GetTachController().VciCommunicationHandler != null && GetTachController().VciCommunicationHandler.IsVciConnected())
        {
            statusColor = connectedColor;
            statusText = GetTachController().VciCommunicationHandler.VciName + " " + Resources.DiagnosticDeviceFound;
            if (GetTachController().VciCommunicationHandler.IsVehicleConnected())
            {
                detailColor = connectedColor;
                detailText = Resources.DiagnosticDeviceVehicleConnected;
            }
        }

        this.ExecuteOnUiThread(DiagnosticCommunicationsInterfaceUpdate);
    }
}
