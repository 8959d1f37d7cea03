/*
 * Handles the vibration analyser plug-in's option changes, menus, calibration and setup wizards,
 * gear-change sounds and capture resets. SetupToolbars builds the options menu and subscribes to
 * the channel, powertrain and tach events that later reach these handlers. RunSetupWizard creates
 * the setup wizard form and wires its callbacks. ShowSetupDialog then shows it modally, or marks
 * the VCI handler's wizard as complete when it is not shown. OnSignalCreated and ResetCapture both
 * replace the shared signal history on interfaceManager. Most paths finish by refreshing ranges,
 * license state or captured data so the display matches the new settings.
 */
using System;
using System.IO;
using System.Media;
using System.Reflection;
using System.Windows.Forms;
using MelnoZa.Common;
using MelnoZa.Common.ErrorMessageHandling;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Settings;
using Microsoft.Extensions.DependencyInjection;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.History;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.ViewModels.Dialogs;
using NoiseVibrationHarshness.Views.Dialogs;
using NoiseVibrationHarshness.Views.Dialogs.AdvancedOptions;
using Velbebex;
using Velbebex.Collections.Generic.SparseArrayTools;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;
using SettingChangedEventArgs = MelnoZa.Common.Settings.SettingChangedEventArgs;
using Tracer = Velbebex.Common.Tracer;

namespace NoiseVibrationHarshness
{
    public partial class VibrationAnalyser: MelnoZa.Common.HellCatPlugIn, MelnoZa.Common.IVibrationAnalyserPlugin
    {
        private void OnSettingChanged(object sender, SettingChangedEventArgs args)
        {
            switch (sender)
            {
                case AdvancedOptions obj:
                    // Reacts only to changes raised by the advanced options object; each change
                    // flag is cleared after it has been handled so that the next event does not
                    // repeat the work.
                    if (obj.GScaleChanged | obj.SplWeightingChanged)
                    {
                        analyserDisplay.SetUnits(
                            VibrationSettings.GetAccelerationUnit(obj.AccelerationUnitType,
                            false),
                            VibrationSettings.GetSoundPressureUnit(obj.SplWeighting)
                        );

                        // A change of acceleration scale also resets the session, while a
                        // weighting change only updates the units.
                        if (obj.GScaleChanged)
                            analyserDisplay.ResetSession();

                        obj.GScaleChanged = obj.SplWeightingChanged = false;
                    }
                    
                    if (obj.FilterChanged)
                    {
                        // A filter change takes effect by restarting forward playback, if it is
                        // running.
                        interfaceManager.IfPlayingForwardsThenStopAndImmediatelyPlayAgain();
                        obj.FilterChanged = false;
                    }
                    
                    var max = vibrationSettings.NvhHardwareConfiguration.MaximumSensorFrequencyResponseInHz;
                    int? limits;
                    int max_freq;
                    // Without a file-loading limit the sensor maximum caps the frequency of
                    // interest. With a limit, the cap becomes the larger of the sensor maximum and
                    // the limit. Example: option 500 Hz, sensor 200 Hz gives 200 with no limit,
                    // and gives min(500, max(200, 1000)) = 500 with a 1000 Hz limit.
                    if (vibrationSettings.FileLoadingBehavior.AnalyserFrequencyLimit is not { } freq)
                        max_freq = Math.Min(advancedOptions.MaxFrequencyOfInterestValue, max);
                    else
                    {
                        max_freq = advancedOptions.MaxFrequencyOfInterestValue;
                        limits = vibrationSettings.FileLoadingBehavior.AnalyserFrequencyLimit;
                        max_freq = Math.Min(max_freq, Math.Max(max, (int)limits));
                    }
                    
                    analyserDisplay.SetHarmonicMarkerCount(obj.HarmonicMarkerCount);
                    // Converts the chosen maximum into the unit the options select, and the
                    // display range then runs from 1 up to that value.
                    var lagometer_limit_value = FrequencyUnitConverter.HzToRpm(max_freq,
                        FrequencyUnitFactory.Create(obj.MaxFrequencyOfInterestUnits));
                    analyserDisplay.SetDisplayRange(new RangeD(1, lagometer_limit_value));

                    // Called for every advanced-options change, even when none of the change flags
                    // were set.
                    RequestCapturedData(obj);
                    break;
            }
        }


        private void SetupToolbars()
        {
            Tracer.WriteInfo(NoiseVibrationHarshnessStrings.MethodEnteredTracePoint);
            // Subscriptions are attached once here; the powertrain collection is only watched when
            // one exists.
            channelOptions.SignalHistoryOptionsEvent += SetSignalHistoryLength;
            var power_train_collection = GetPowertrainCollection();

            if (power_train_collection != null)
                power_train_collection.CollectionChanged += OnVehicleCollectionChanged;

            GetTachController().GearChanged += PlayGearChangeSound;

            // The menu item fields keep references for later enabling. The function-generator
            // entry starts disabled until UpdateFunctionGeneratorMenu turns it on.
            var graph_menu = new ToolStripMenuItem(
                Resources.Options_Menu_Options,
                null,
                new[]
                {
                    new ToolStripMenuItem(
                        Resources.Options_Menu_Item,
                        null,
                        OnSaveSettingsClick),
                    new ToolStripMenuItem(
                        Resources.Options_Menu_Advanced_Options,
                        null,
                        ShowAdvancedOptions),
                    calibrateMenuItem =  new ToolStripMenuItem(
                        Resources.VibrationAnalyser_SetupToolbars_Calibrate,
                        null,
                        ShowCalibrationWizard
                    ),
                    calibrationMenuItem = new ToolStripMenuItem(
                        Resources.VibrationAnalyser_InitializeComponent_Load_Audio_Files,
                        null,
                        OnLoadAudioFileClicked),
                    analysisMenuItem = new ToolStripMenuItem(
                        Resources.VibrationAnalyser_SetupToolbars_Function_Generator,
                        null,
                        ToggleFunctionGenerator) { Enabled = false }
                });
            
            Menu = graph_menu;
        }


        private void ShowCalibrationWizard(object Sender, EventArgs Args)
        {
            // The view model is built before the WPF check, but it is only stored and shown when
            // WPF is available.
            var view_model = new CalibrationWizardViewModel(
                vibrationSettings, 
                captureController);
            if (!WpfSupport.IsAvailable)
            {
                MessageBox.Show(this, Resources.WpfSupport_ViewNotAvailable, Resources.VibrationAnalyser_SetupToolbars_Calibrate);
                return;
            }

            calibrationWizard = view_model;

            // If the wizard's channel number exceeds the converter's channel count, the user must
            // accept that the data will be cleared. Declining abandons the calibration without
            // showing the wizard.
            if (vibrationSettings.Converter is not null 
                && (int)calibrationWizard.Channel.GetNumber() > vibrationSettings.Converter.ChannelCount())
            {
                if (WarnUserThatChangingASettingWillClearData())
                {
                    // Saves the warning flag, sets it to false for the channel reconfiguration and
                    // restores it afterwards, so the user's choice outlives this call.
                    var warning_disabled = IsWarningDisabled();
                    SetWarningDisabled(false);
                    ConfigureChannelOptions();
                    view_model.CalculateChannelNumberedChannelTag();
                    SetWarningDisabled(warning_disabled);
                }
                else
                    return;
            }
            
            view_model.ResetCaptureControl += OnViewDeactivated;
            ShowCalibrationWizardView(view_model);
            // The field holds the view model only while the wizard view is being shown.
            calibrationWizard = null;
            return;
        }

        private void RunSetupWizard()
        {
            // When the wizard is disabled, no form is created and the VCI handler is told at once
            // that the wizard is complete.
            if (advancedOptions.EnableNvhWizard)
            {
                SetWizardForm(new NvhSetupWizard(this, GetServiceProvider()));
                GetWizardForm().AddWizardCompleteHandler(OnWizardCompleted);
                GetWizardForm().AddMoveToTabHandler(SelectTab);
                GetWizardForm().AddTachInputHandler(ApplyTachometerInputType);
                GetWizardForm().AddRevertingHandler(ResetTachometerInput);
                GetWizardForm().AddVehicleTypeChangedHandler(ApplyVehicleType);

                if (vciHandler != null)
                    GetWizardForm().SetVciHandler(vciHandler);
            }
            else
            {
                vciHandler?.SetWizardComplete(true);
            }

            // With a command-line parser, a tach controller and a VCI handler all present, the
            // wizard is marked complete whether or not a wizard form was created.
            if (commandLineParser != null && GetTachController() != null && vciHandler != null)
                vciHandler.SetWizardComplete(true);
        }

        private void ApplyVehicleType(object sender, EventArgs args)
        {
            if (sender is NvhSetupWizard wizard)
                GetTachController().VehicleType = wizard.SelectedVehicleType;
        }

        private void ResetPendingFlags()
        {
            isCaptureStarted = true;
            isGraphRangeReset = true;
        }

        private void ResetTachometerInput()
        {
            GetTachController().TachometerInputType = default;
        }

        private void ApplyTachometerInputType(TachInputType inputType)
        {
            // Choosing the tach channel when the configuration reports none available resets the
            // sensor setup to its default before the input type is applied.
            if (inputType == TachInputType.TachChannel
                && !vibrationSettings.ChannelsConfiguration.ConfigurationBehaviour.IsTachChannelAvailable)
            {
                vibrationSettings.NvhHardwareConfiguration.SensorSetup = default;
            }

            GetTachController().TachometerInputType = inputType;
        }

        private void SelectTab(NVHTab tab)
        {
            // Tab indexes follow the fixed order Sensor, Tachometer, VehicleInfo, RecordAnalyse (0
            // to 3); any other value throws ArgumentException.
            mainTabs.SelectedIndex = tab switch
            {
                NVHTab.Sensor => 0,
                NVHTab.Tachometer => 1,
                NVHTab.VehicleInfo => 2,
                NVHTab.RecordAnalyse => 3,
                _ => throw new ArgumentException($"{StringLookup.itb(22406)}{tab}", StringLookup.itb(22349))
            };
        }

        private void OnWizardCompleted(bool loadFile)
        {
            // Loading a file takes over completion. Otherwise the wizard counts as complete only
            // when the chosen tach input uses the vehicle communication interface.
            if (loadFile)
                InvokeLoadFile();
            else if (GetTachController() != null && vciHandler != null)
                vciHandler.SetWizardComplete(GetTachController().TachometerInputType.UsesVehicleCommunicationInterface());

            // Dropping the form reference here does not end a ShowSetupDialog in progress, because
            // that method holds its own local reference.
            SetWizardForm(null);
        }

        private void ShowSetupDialog()
        {
            // The dialog is shown only when a form exists, the run was not aborted, the wizard is
            // enabled and the graphical interface is not suppressed; in every other case the
            // wizard is just marked complete.
            if (GetWizardForm() != null
                && !isAborted
                && advancedOptions.EnableNvhWizard
                && !ErrorMessageHandler.SuppressGraphicalUserInterface)
            {
                using (var wizard = GetWizardForm()) // disposed once shown: Mono's ShowDialog may never end for a dialog disposed inside it
                    wizard.ShowDialog(this);
                return;
            }

            vciHandler?.SetWizardComplete(true);
        }

        private void PlayGearChangeSound(object sender, EventArgs args)
        {
            // Sounds play only during capture.
            if (!interfaceManager.Capturing)
                return;

            try
            {
                // The embedded resource name is built from the namespace and the current gear. A
                // missing resource yields a null stream and no sound, and any exception is traced
                // rather than thrown.
                var assembly = GetType().GetTypeInfo().Assembly;
                using Stream stream = assembly.GetManifestResourceStream(
                    $"{GetType().Namespace}{StringLookup.itb(22200)}{CurrentGear}{StringLookup.itb(22165)}");

                if (stream != null)
                {
                    using var player = new SoundPlayer(stream);
                    player.Play();
                }
            }
            catch (Exception exception)
            {
                Tracer.WriteExceptionAsInfo(exception, true);
            }
        }

        private void OnSignalCreated(object sender, SignalCreatedEventArgs args)
        {
            // A newly created signal is treated as microphone input, and the existing capture is
            // cleared before the new history is installed.
            vibrationSettings.NvhHardwareConfiguration.UsesMicrophone = true;
            ResetCapture();

            // Reads the road-speed unit from the common options and falls back to kilometres per
            // hour when the option holds no unit.
            var speed_unit = (Unit)SimpleIoC.Current.Resolve<ICommonOptions>().Option(StringLookup.itb(22113)).Value;
            UnitBase speed_unit_base = speed_unit?.Base ?? TorleLia.BrivaVik.Core.Units.RoadSpeedUnits.Kph;

            // The collection initializer puts null at index 0 and the new signal at index 1.
            var signals = new SparseArray<Signal>(null, 0) { null, args.Signal };
            signals.ExpandOnWrite = true; // as the history's own array: the channels it lacks read as empty (saving reads each channel)
            SetSignalHistory(new SignalHistory(
                signals,
                ConstantProvider.ith(31),
                vibrationSettings,
                GetTachController(),
                args.SampleRate,
                speed_unit_base));
            // Sets the capture flag before UpdateRanges and Refresh so that they see the new
            // history as started.
            isCaptureStarted = true;
            UpdateRanges();
            Refresh();
        }

        private void SetSignalHistoryLength(int seconds)
        {
            // Changing the history length raises ClearingDataRequired, because data recorded under
            // the old length is discarded.
            interfaceManager.SignalHistory.MaximumSignalTimeInSeconds = seconds;
            ClearingDataRequired(this, EventArgs.Empty);
        }

        private void RefreshLicenseState()
        {
            ApplyLicenseState(null);
        }

        private void OnLicenseChanged(object sender, EventArgs args)
        {
            RefreshLicenseState();
        }

        private void UpdateFunctionGeneratorMenu(bool enabled)
        {
            // Disabling also hides an open function-generator form; enabling never shows it.
            if (analysisMenuItem != null)
                analysisMenuItem.Enabled = enabled;

            if (!enabled && functionGeneratorForm != null)
                GetFunctionGeneratorForm().Hide();
        }

        private void ResetCapture()
        {
            Tracer.WriteInfo(StringLookup.itb(20978));
            // Replaces the history with an empty clone. The later steps then run in order: vehicle
            // selection, clearing the analysis cache, the sample-rate normaliser reset, deferred
            // initialisation, license refresh, and clearing the file-origin flag.
            interfaceManager.SignalHistory = interfaceManager.SignalHistory.CloneEmpty(vibrationSettings);
            ApplyVehicleSelection();
            analysisEngine?.ClearCache();
            CaptureControllerSampleRateNormalizer.SignalCaptureHasBeenReset();
            deferredInitialisation?.Invoke();
            RefreshLicenseState();
            RecordedDataOriginatedWithAFileLoadOperation = false;
        }

        private void ConfigureChannelOptions()
        {
            // Detaches the deferred initialisation for the duration of ApplyChannelOptions and
            // then reattaches it. Anything reading the field during that call finds null, and the
            // action stays pending for the next ResetCapture.
            var deferred = deferredInitialisation;
            deferredInitialisation = null;
            ApplyChannelOptions(channelOptions, vibrationSettings);
            deferredInitialisation = deferred;
        }

        private void ShowAdvancedOptions(object obj, EventArgs args)
        { 
            Tracer.WriteInfo(NoiseVibrationHarshnessStrings.NewMethodEnteredTracePoint);
            
            // Custom settings are saved only when WPF is available and the advanced options view
            // returns true.
            if (WpfSupport.IsAvailable && ShowAdvancedOptionsView())
                SaveCustomSettings(new EmptyFeatureInitializer());
        }
    }
}
