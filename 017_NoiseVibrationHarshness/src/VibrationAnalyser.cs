/*
 * Connects a scope converter device to the vibration analyser's capture, tach, setup wizard,
 * licensing and channel-setting parts, and loads recorded data from files. The ActiveScope setter
 * moves device event subscriptions from the old converter to the new one. It checks the licence
 * and reloads channel settings only when the converter has changed. Small accessors resolve
 * collaborators from the service provider or create them on first use, and static helpers keep two
 * preference flags. LoadFromBinaryReader runs the file load on a background task while a modal
 * progress dialog blocks the UI thread. It keeps CurrentlyLoading set while that task owns the
 * load.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using QuavoRix;
using MelnoZa.Common;
using MelnoZa.Common.License;
using Microsoft.Extensions.DependencyInjection;
using NoiseVibrationHarshness.IntelligentProbes;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Views.PowertrainEditor;
using Velbebex.Common;
using Velbebex.Common.Dal.DeviceProbes;
using Velbebex.Devices;
using Velbebex.Numerics;
using Velbebex.Windows.Forms;

#region Full Class
namespace NoiseVibrationHarshness
{
    /// <summary>
    ///     A vibration analyser tool
    /// </summary>
    public partial class VibrationAnalyser : HellCatPlugIn, IVibrationAnalyserPlugin
    {
        #region ConverterForBaseClass

        /// <exclude />
        /// <summary>For Internal Use Only - a temporary mandatory attribute dictated by the design mode engine</summary>
        /// <value>The active scope.</value>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override IConverter ActiveScope // HellcatPlugIn
        {
            // Order matters here: remember the previous converter, detach from the old device,
            // swap the converter, refresh the dependent views, then check the licence and
            // re-attach. activeScope is updated only when a non-test converter and a scope device
            // are both present, so otherwise it keeps its earlier value.
            set
            {
                // activeScope takes the converter being replaced, before it is overwritten. The
                // check further down compares it with the new value to tell a real change from the
                // same converter being assigned again.
                if (this.vibrationSettings.Converter != null && this.captureController.ScopeDevice != null && !(this.vibrationSettings.Converter is ITestConverter))
                {
                    this.activeScope = this.vibrationSettings.Converter;
                }

                // Unsubscribing before the device is replaced stops the old device from calling
                // these handlers. It also stops the re-subscription below from adding a second
                // copy when the same device is assigned again.
                if (this.captureController.ScopeDevice != null)
                {
                    this.captureController.ScopeDevice.OverRange -= this.OnOverRange;
                    this.captureController.ScopeDevice.Disconnected -= this.OnScopeConnectionChanged;
                    this.captureController.ScopeDevice.LicenseStateChanged -= this.OnLicenseChanged;
                }

                this.captureController.ScopeDevice = value;

                this.vibrationSettings.Converter = value;

                // A live converter is in use, so the channel setup is switched to the behaviour
                // that does not load from a file.
                this.vibrationSettings.FileLoadingBehavior = new Gui.ChannelSetup.NoFileLoadingBehaviour();

                // The channel mapping may differ on the new device, so the tach's cached
                // square-wave channel index is dropped. This runs on the UI thread because the
                // setter may be called from another thread.
                this.ExecuteOnUiThread(new Action(this.GetTachController().InvalidateSquareWaveChannelIndex));

                this.channelOptions.ResetOnScreenSignalQualityIndicatorsAndSetRpmToZero();

                // An open setup wizard is moved to the new converter, and the range it showed for
                // the old one is cleared.
                if (this.GetWizardForm() != null)
                {
                    this.GetWizardForm().SetConverter(value);
                    this.GetWizardForm().ClearRange();
                }

                // The licence state stays null for a test converter or a null device. That null is
                // passed to ResetHistoryForViewsDueToLicensingChoice at the end of the setter.
                LicenseState? previousLicenseState = null;
                if (!(this.captureController.ScopeDevice is ITestConverter))
                {
                    if (this.captureController.ScopeDevice != null)
                    {
                        // This call may prompt the user for a licence key before it returns a
                        // state.
                        previousLicenseState = Licensing.GetLicenseStateAndPromptForKeyIfRequired(this, this.captureController.ScopeDevice, LicensePlugInNames.Nvh, this.featuresLookup);

                        // With a valid licence the wizard is no longer needed. SetWizardForm(null)
                        // closes the current one, and the VCI handler is told setup is complete.
                        if (previousLicenseState == LicenseState.LicenseOk)
                        {
                            this.SetWizardForm(null);
                            if (this.vciHandler != null)
                            {
                                this.vciHandler.SetWizardComplete(true);
                            }
                        }

                        this.channelOptions.SetActiveLicense(previousLicenseState.GetValueOrDefault());

                        if (this.vciHandler != null)
                        {
                            this.vciHandler.UpdateScopeConnectionOpen(true);
                        }

                        this.captureController.ScopeDevice.Disconnected += this.OnScopeConnectionChanged;
                        this.captureController.ScopeDevice.OverRange += this.OnOverRange;
                        this.captureController.ScopeDevice.LicenseStateChanged += this.OnLicenseChanged;

                        // After the swap, vibrationSettings.Converter holds the new value. Stored
                        // channel settings are loaded, or defaults applied, only when it differs
                        // from the converter remembered above.
                        if (this.vibrationSettings.Converter != this.activeScope)
                        {
                            if (!this.TryLoadChannelSettings())
                            {
                                this.vibrationSettings.SetDefaultConfiguration();
                            }

                            this.ResetPendingFlags();

                            this.channelOptions.UpdateEachNvhBoxControlsIsLessThanThreeChannelsProperty();
                        }

                        this.ConfigureChannelOptions();
                        this.vibrationSettings.AddConfigurationListener(this.UpdateFromConfiguration);
                    }
                    else
                    {
                        // With no device attached, configuration changes stop being forwarded to
                        // UpdateFromConfiguration.
                        this.vibrationSettings.RemoveConfigurationListener(this.UpdateFromConfiguration);
                    }
                }

                this.SetPreferredTimebaseSamplingFrequency();

                // When called off the UI thread with a window handle, only the licence refresh is
                // queued to the UI thread and the setter returns early. The history reset below
                // runs only on the UI thread.
                if (this.IsHandleCreated && this.InvokeRequired)
                {
                    this.BeginInvoke(new MethodInvoker(this.RefreshLicenseState));
                    return;
                }

                if (!this.InvokeRequired)
                {
                    this.ResetHistoryForViewsDueToLicensingChoice(previousLicenseState);
                }
            }
        }
        #endregion

        #region ConverterInterface

        /// <summary>
        /// Gets or sets the get last directory callback.
        /// </summary>
        /// <value>The get last directory callback.</value>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Func<string> GetLastDirectoryCallback
        {
            get => this.lastDirectoryProvider;
            set => this.lastDirectoryProvider = value;
        }

        #endregion

        #region Public Properties

        /// <exclude />
        /// <seealso cref="HellCatPlugIn.VirtualScope" />
        public override IConverter VirtualScope
        {
            get { return base.VirtualScope; }
            set
            {
                // While a file is loading, assigning null is ignored so the converter being loaded
                // is not dropped partway through.
                if (this.CurrentlyLoading && value == null)
                {
                    return;
                }

                base.VirtualScope = value;
            }
        }

        /// <summary>
        /// Gets the function generator.
        /// </summary>
        public Gui.FunctionGenerator.FunctionGenerator FunctionGenerator
        {
            get
            {
                // The generator is created on first access with the tach controller. Mute and
                // active changes both go to the same handler.
                if (this.functionGenerator == null)
                {
                    this.functionGenerator = new Gui.FunctionGenerator.FunctionGenerator(this.GetTachController());
                    this.functionGenerator.MutedStateChanged += this.OnGeneratorStateChanged;
                    this.functionGenerator.ActiveChanged += this.OnGeneratorStateChanged;
                }

                return this.functionGenerator;
            }
        }

        /// <exclude />
        /// <summary>For internal testing only</summary>
        /// <value>The current gear.</value>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int CurrentGear
        {
            // The gear is stored in the tach controller, which is resolved from the service
            // provider on each access, not in this class.
            get => this.GetTachController().CurrentGear;
            set => this.GetTachController().CurrentGear = value;
        }

        /// <exclude />
        ///  <summary>Gets or sets the active channel probe configuration for each channel</summary>
        /// <value>The channel probes.</value>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override IDeviceProbeStatus[] ChannelProbeStatuses
        {
            get => this.deviceProbes;
            set
            {
                // After the statuses are stored, the microphone/accelerometer flag, the preferred
                // sampling frequency and the cached square-wave channel all depend on them, so
                // each is refreshed here.
                this.deviceProbes = value;

                this.UpdateMicrophoneOrAccelerometerConnected();
                this.SetPreferredTimebaseSamplingFrequency();
                this.ExecuteOnUiThread(new Action(this.GetTachController().InvalidateSquareWaveChannelIndex));
            }
        }

        /// <summary>
        /// Gets the property holding the channel probe statuses.
        /// </summary>
        /// <value>
        /// The channel probe statuses property.
        /// </value>
        public ReadOnlyProperty<IDeviceProbeStatus[]> ChannelProbeStatusesProperty => this.deviceProbesProperty;

        #endregion

        #region Interface IPhysicalProbeStatuses

        /// <summary>
        /// Determines whether the microphone or triaxial accelerometer is connected
        /// </summary>
        /// <value>
        /// <c>true</c> if connected to a bnc device that is either a microphone or a triaxial accelerometer;
        /// otherwise, <c>false</c>.
        /// </value>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool BncPlusMicrophoneOrTriaxialAccelerometerConnected
        {
            get => this.bncPlusConnected;
            private set => this.bncPlusConnected = value;
        }

        /// <summary>
        /// Gets the vin that was selected in the Wizard - null if it hasn't been supplied or determined from the vehicle
        /// </summary>
        /// <value>
        /// The vin.
        /// </value>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string Vin
        {
            // The VIN is kept in the lastFileName field.
            get => this.lastFileName;
            private set => this.lastFileName = value;
        }

        /// <summary>
        /// Gets a value indicating whether this object has a vin
        /// </summary>
        /// <value>
        ///   <c>true</c> if this object has vin; otherwise, <c>false</c>.
        /// </value>
        public bool HasVin => !string.IsNullOrEmpty(this.Vin);

        /// <summary>
        /// Gets a value indicating whether this instance is currently loading a new converter from a specified file
        /// </summary>
        /// <value>
        ///   <c>true</c> if the load operation is underway; otherwise, <c>false</c>.
        /// </value>
        public bool CurrentlyLoading
        {
            // Kept in the isDirty field. LoadFromBinaryReader sets it to true, and clears it again
            // itself only if the background load never started.
            get => this.isDirty;
            private set => this.isDirty = value;
        }
        #endregion

        #region Accessors

        internal static VibrationAnalyser GetInstance()
        {
            // The most recently registered analyser, used by static helpers such as
            // WarnUserThatChangingASettingWillClearData.
            return instance;
        }

        private static void SetInstance(VibrationAnalyser analyser)
        {
            instance = analyser;
        }

        internal NvhSetupWizard GetWizardForm()
        {
            return this.analysisHost;
        }

        internal void SetWizardForm(NvhSetupWizard wizardForm)
        {
            // Passing null only closes the current wizard.
            if (this.analysisHost != null)
            {
                this.analysisHost.Close();
                if (this.analysisHost?.Modal == false) // null when Close raised FormClosed at once (Mono), which came here again; a wizard inside its ShowDialog is disposed by ShowSetupDialog when that returns
                {
                    this.analysisHost.Dispose();
                }
            }

            this.analysisHost = wizardForm;
        }

        private static Preferences GetPreferences()
        {
            return Preferences.Instance;
        }

        private static bool IsWarningDisabled()
        {
            // A missing preference reads as an empty string, so Trim never runs on null. The
            // stored value is compared after trimming and without regard to case.
            string value = GetPreferences().GetValue(StringLookup.GetString(30519), (string)null) ?? string.Empty;
            return !value.Trim().Equals(StringLookup.GetString(30450), StringComparison.OrdinalIgnoreCase);
        }

        private static void SetWarningDisabled(bool disabled)
        {
            // The flag is stored as one of two looked-up strings, not as a bool.
            GetPreferences()[StringLookup.GetString(30452)] = disabled ? StringLookup.GetString(30389) : StringLookup.GetString(30387);
        }

        private static bool IsSecondaryPreferenceSet()
        {
            // Read the same way as IsWarningDisabled: a missing value becomes empty, then it is
            // trimmed and compared case-insensitively.
            string value = GetPreferences().GetValue(StringLookup.GetString(30398), (string)null) ?? string.Empty;
            return !value.Trim().Equals(StringLookup.GetString(30328), StringComparison.OrdinalIgnoreCase);
        }

        private static void SetSecondaryPreference(bool set)
        {
            GetPreferences()[StringLookup.GetString(30306)] = set ? StringLookup.GetString(30246) : StringLookup.GetString(30268);
        }

        private ITachController GetTachController()
        {
            // GetRequiredService throws if ITachController is not registered, so every caller of
            // this accessor depends on that registration.
            return this.GetServiceProvider().GetRequiredService<ITachController>();
        }

        private IPowertrainEditor GetPowertrainEditor()
        {
            return this.GetServiceProvider().GetRequiredService<IPowertrainEditor>();
        }

        private PowertrainCollection GetPowertrainCollection()
        {
            // GetService returns null when the collection is not registered, unlike the required
            // lookups around it, so callers must allow for null.
            return this.GetServiceProvider().GetService<PowertrainCollection>();
        }

        private IntelligentProbeConnectionManager GetIntelligentProbeManager()
        {
            return this.GetServiceProvider().GetRequiredService<IntelligentProbeConnectionManager>();
        }

        private Gui.FunctionGenerator.FunctionGeneratorForm GetFunctionGeneratorForm()
        {
            // The form is created once and reuses the FunctionGenerator property, which creates
            // the generator itself on first use.
            if (this.functionGeneratorForm == null)
            {
                this.functionGeneratorForm = new Gui.FunctionGenerator.FunctionGeneratorForm(this.FunctionGenerator, this.GetVibrationController());
            }

            return this.functionGeneratorForm;
        }

        private bool IsSignalRangeAboveZero()
        {
            // A missing interface manager or missing range gives false. Otherwise the result is
            // true only when the range ends above zero, for example an end of 0.5 gives true and 0
            // gives false.
            NumericRange<double>? range = this.interfaceManager?.SignalHistory.Range;
            if (range.HasValue)
            {
                return range.Value.End > 0;
            }

            return false;
        }

        #endregion

        #region WarnUserThatChangingASettingWillClearData

        /// <summary>
        /// Warns the user that changing a setting will clear the captured data.
        /// </summary>
        /// <returns><c>true</c> if the setting may be changed; otherwise, <c>false</c>.</returns>
        public static bool WarnUserThatChangingASettingWillClearData()
        {
            // With no registered analyser the change is refused.
            if (GetInstance() == null)
            {
                return false;
            }

            // The prompt is shown only when there is captured data and IsWarningDisabled returns
            // true. Otherwise the change is allowed without asking.
            if (GetInstance().HasCapturedData && IsWarningDisabled())
            {
                bool doNotShowAgain = false;
                DialogResult result = DialogUtilities.ShowMessageBoxWithDoNotShowThisAgainOption(
                    Resources.VibrationAnalyser_WarnUserThatChangingASettingWillClearData_Changing_this_setting_will_cause_current_test_data_to_be_lost__Do_you_want_to_continue_,
                    MessageBoxButtons.YesNo,
                    MessageBoxDefaultButton.Button1,
                    Resources.VibrationAnalyzer_DontShowThisMessageAgain,
                    false,
                    out doNotShowAgain,
                    MessageBoxIcon.Warning,
                    Resources.VibrationAnalyser_WarnUserThatChangingASettingWillClearData_Change_Setting,
                    FormStartPosition.CenterParent);

                // The check box result is stored inverted: ticking "don't show again" stores
                // SetWarningDisabled(false).
                SetWarningDisabled(!doNotShowAgain);
                // Only an explicit Yes allows the change; No leaves the setting as it was.
                return result == DialogResult.Yes;
            }

            return true;
        }

        #endregion

        #region LoadingComplete

        /// <inheritdoc />
        public override void LoadingComplete(CommandLineParser commandLineParser, AppendedFileDataReader appendedFileDataReader)
        {
            // The base class finishes its own loading before the conversion request is checked.
            base.LoadingComplete(commandLineParser, appendedFileDataReader);

            // In conversion mode the data is exported to the requested file with the first format
            // the cache matches, a trace line is written, and the application exits. If no format
            // matches, nothing is exported but the application still exits.
            if (commandLineParser.AtfxConversionRequested)
            {
                string outputFilename = commandLineParser.OutputFilename;
                IList<FileExportFormat> exportFormats = this.FileExportSupport.GetFileExportFormats();
                FileExportFormat exportFormat = exportFormats.FirstOrDefault(ExportFormatCache.Instance.IsMatchingFileExtension);

                if (exportFormat != null)
                {
                    this.FileExportSupport.Export(outputFilename, exportFormat, true);
                }

                Tracer.WriteInfo(StringLookup.GetString(30251), "", true, false);
                Application.Exit();
            }
        }

        #endregion

        #region Probes

        /// <inheritdoc />
        public override void PhysicallyAttachedScopesProbesChanged()
        {
            // Any change to the physically attached probes ends the use of a virtual scope.
            if (this.VirtualScopeInUse)
            {
                this.DisconnectVirtualScope();
            }
        }

        /// <inheritdoc />
        public override string GetIntelligentProbeErrorMessage(IDeviceProbeStatus[] channelProbeStatuses, string descriptorTitle, IConverter converter)
        {
            // Messages are tried in order: the probe warning, then the empty-probe warning, then
            // the base class message. The first one that is not blank is returned.
            string message = GetProbeWarning(channelProbeStatuses);
            message = StringTools.IsNullOrWhiteSpace(message) ? GetEmptyProbeWarning(channelProbeStatuses) : message;
            message = StringTools.IsNullOrWhiteSpace(message) ? base.GetIntelligentProbeErrorMessage(channelProbeStatuses, descriptorTitle, converter) : message;

            // Only when every source reports no problem is the device setup applied and the
            // intelligent probe manager given the new statuses.
            if (StringTools.IsNullOrWhiteSpace(message))
            {
                this.ApplyDeviceSetup();
                this.GetIntelligentProbeManager().UpdateConnectedProbes(channelProbeStatuses);
            }

            return message;
        }

        #endregion

        #region Loading

        /// <inheritdoc />
        public override void LoadFromBinaryReader(BinaryReader binaryReader, Version fileVersion, AppendedFileDataReader appendedFileDataReader, string filename, LoadingProgressWindowsRequirements loadingProgressWindowsRequirements)
        {
            var context = new FileLoadContext();
            context.Analyser = this;
            context.Reader = binaryReader;
            context.FileVersion = fileVersion;
            context.FileDataReader = appendedFileDataReader;

            this.loadingStateCallback?.Invoke(false);
            this.CurrentlyLoading = true;
            // Once the task has started, this method leaves CurrentlyLoading set. The outer
            // finally clears it only if that start was never reached.
            bool loadingHandedOver = false;

            try
            {
                var operation = new LoadOperation();
                operation.LoadContext = context;
                operation.ProgressIndicator = new IndicatorForm();
                try
                {
                    // Callers that ask for no progress windows still get the dialog, because it
                    // drives the blocking wait, but it is kept hidden.
                    if (loadingProgressWindowsRequirements == LoadingProgressWindowsRequirements.None)
                    {
                        operation.ProgressIndicator.KeepHidden();
                    }

                    // The token is passed to the Task constructor, so a cancellation before the
                    // task starts stops it from running at all.
                    operation.cancellationSource = new CancellationTokenSource();
                    try
                    {
                        operation.LoadException = null;
                        Task loadTask = new Task(operation.ExecuteLoad, operation.cancellationSource.Token);
                        try
                        {
                            // The control is disabled and existing frequency masks and captured
                            // data are cleared before any loaded data arrives.
                            this.Enabled = false;
                            this.loadingStateCallback?.Invoke(false);
                            this.analyserDisplay.DiscardFrequencyMasks();
                            this.ClearingDataRequired(this, EventArgs.Empty);

                            operation.LoadCancelled = false;
                            // The Cancel handler is attached before the task starts, so a cancel
                            // request always reaches the operation.
                            operation.ProgressIndicator.Cancel += operation.OnCancelRequested;

                            if (this.ParentForm != null)
                            {
                                // Centres the dialog over this control's width and height, offset
                                // from the parent form's position. For example, a parent at left
                                // 100 with an 800-wide control and a 300-wide dialog gives left
                                // 350.
                                operation.ProgressIndicator.Left = this.ParentForm.Left + (this.Width - operation.ProgressIndicator.Width) / 2;
                                operation.ProgressIndicator.Top = this.ParentForm.Top + (this.Height - operation.ProgressIndicator.Height) / 2;
                            }

                            operation.ProgressIndicator.Height = ConstantProvider.GetInt(73);
                            // A marquee bar is used because the load reports no measurable
                            // progress.
                            operation.ProgressIndicator.Style = ProgressBarStyle.Marquee;
                            operation.ProgressIndicator.Message = AppResources.GetString(StringLookup.GetString(28946), false, false);
                            operation.ProgressIndicator.FormClosing += context.OnFormClosing;

                            // The task starts only after the dialog and its handlers are set up,
                            // so it cannot finish and close the dialog before that wiring exists.
                            loadTask.Start();
                            loadingHandedOver = true;

                            // ShowDialog blocks here, with the message loop still running, until
                            // the dialog is closed.
                            operation.ProgressIndicator.ShowDialog(this.ParentForm);
                            // This is set even when the load was cancelled or failed.
                            this.RecordedDataOriginatedWithAFileLoadOperation = true;

                            if (operation.LoadCancelled)
                            {
                                // After a cancel, capture is reset and the method returns; the
                                // finally blocks below still dispose the task, token source and
                                // dialog.
                                this.ResetCapture();
                                return;
                            }

                            if (operation.LoadException != null)
                            {
                                // An exception caught on the background task is raised again here
                                // on the UI thread, so the caller sees the load failure.
                                throw operation.LoadException;
                            }
                        }
                        finally
                        {
                            if (loadTask.IsCompleted) // the task closes the dialog from its last line, so it may still be ending here
                                loadTask.Dispose();
                        }
                    }
                    finally
                    {
                        // Each of the task, the token source and the dialog is disposed in its own
                        // finally, so each is released even if an earlier step throws.
                        operation.cancellationSource?.Dispose();
                    }
                }
                finally
                {
                    operation.ProgressIndicator?.Dispose();
                }
            }
            finally
            {
                // The flag is cleared here only when the load failed before the task was started.
                if (!loadingHandedOver)
                {
                    this.CurrentlyLoading = false;
                }
            }
        }

        #endregion
    }
}
#endregion
