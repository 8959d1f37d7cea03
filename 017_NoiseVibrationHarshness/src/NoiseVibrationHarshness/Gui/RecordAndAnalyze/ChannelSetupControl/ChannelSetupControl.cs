/*
 * Keeps a mode drop-down, an interface-count spinner and a container of per-interface boxes in
 * step with the hardware configuration held by the vibration settings. Data flows both ways:
 * SetVibrationSettings and the settings' configuration listener push the configuration into the
 * controls, while the handlers wired in the constructor write box edits into NvhBoxConfigurations
 * by box index and raise configurationChanged, setupChanged or sensorChanged for the owner. When a
 * probe connection manager is set, its probe changes re-pick the mode and, in Multiple mode,
 * resize the configuration list. UpdateControls runs from either setter only once both the
 * settings and the probe manager are present, so the two setters may be called in either order.
 */
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.License;
using NoiseVibrationHarshness.IntelligentProbes;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;
using Velbebex.Windows.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Axis = NoiseVibrationHarshness.Settings.HardwareConfiguration.Axes.Axis;
using Interface = NoiseVibrationHarshness.Settings.HardwareConfiguration.Axes.Interface;
using SensorInput = NoiseVibrationHarshness.Settings.HardwareConfiguration.Sensor.SensorInput;
using SensorOrientation = NoiseVibrationHarshness.Settings.HardwareConfiguration.Sensor.SensorOrientation;

namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze
{
	internal sealed partial class ChannelSetupControl : UserControl
	{
        /// <summary>
        /// Taken from the current settings and null when there are none; its sensor-changed
        /// subscription is moved whenever the settings are replaced.
        /// </summary>
        private NvhHardwareConfiguration? nvhBoxConfiguration;
        /// <summary>
        /// Set by UpdateModeItems just before it assigns a new selection; the SelectedIndexChanged
        /// handler that this assignment raises reads it, resets the horizontal graph range if it is
        /// true, and clears it.
        /// </summary>
        private bool resetGraphRangeOnSetupChange;
        private LicenseState? currentUserLicense;
        /// <summary>
        /// Raised after edits that change what is measured: mode, voltage range, axis enable state
        /// or interface count.
        /// </summary>
        private event EventHandler? setupChanged;
        /// <summary>
        /// Raised for every configuration edit, including sensor changes and probe-driven resizes,
        /// which do not raise setupChanged.
        /// </summary>
        private event EventHandler? configurationChanged;
        /// <summary>
        /// Raised only when the file loading behaviour allows freeing the tach channel and the
        /// configuration reports a tach change for the new channel count.
        /// </summary>
        private event EventHandler? tachChangeRequested;
        /// <summary>
        /// Raised only when a box reports a sensor input that differs from the stored one.
        /// </summary>
        private event EventHandler? sensorChanged;
        private VibrationSettings? vibrationSettings;
        private IntelligentProbeConnectionManager? intelligentProbeConnectionManager;

		public ChannelSetupControl()
		{
			// Resource text is applied after InitializeComponent so it replaces the designer's
			// placeholder label text.
			InitializeComponent();
			SetText();

            // Each handler gets the box index from the container and indexes NvhBoxConfigurations
            // with it, so that index must be within the configuration list.
            nvhBoxContainer.SubscribeToChangedEvents(
                NvhBoxAxisChanged,
                NvhBoxInterfaceChanged,
                NvhBoxSensorInputChanged,
                NvhBoxSensorNotesChange,
                NvhBoxSensorOrientationChange,
                NvhBoxVoltageRangeChange);
        }

        /// <summary>
        /// The events are private, so these methods are the only way outside code can subscribe or
        /// unsubscribe.
        /// </summary>
        public void AddSetupChanged(EventHandler e) => setupChanged += e;
        public void RemoveSetupChanged(EventHandler e) => setupChanged -= e;
        public void AddConfigurationChanged(EventHandler e) => configurationChanged += e;
        public void RemoveConfigurationChanged(EventHandler e) => configurationChanged -= e;
        public void AddTachChangeRequested(EventHandler e) => tachChangeRequested += e;
        public void RemoveTachChangeRequested(EventHandler e) => tachChangeRequested -= e;
        public void AddSensorChanged(EventHandler e) => sensorChanged += e;
        public void RemoveSensorChanged(EventHandler e) => sensorChanged -= e;
        public VibrationSettings? GetVibrationSettings() => vibrationSettings;

        public void SetVibrationSettings(VibrationSettings? value)
        {
            vibrationSettings = value;
            
            // The old configuration is unhooked before it is replaced, so sensor changes from a
            // previous settings object no longer reach the boxes.
            if (nvhBoxConfiguration != null)
                nvhBoxConfiguration.NvhBoxConfigurationSensorChanged -= NvhBoxSensorInputChangedFromSettings;

            // Null settings clear the configuration and return before the container or the
            // listener are touched.
            if (vibrationSettings == null)
            {
                nvhBoxConfiguration = null;
                return;
            }

            // The configuration may be null even with settings present; the container still gets
            // the settings, but no sensor listener is attached and UpdateControls returns early.
            nvhBoxConfiguration = vibrationSettings.NvhHardwareConfiguration;

            nvhBoxContainer.SetVibrationSettings(vibrationSettings);

            if(nvhBoxConfiguration != null)
                nvhBoxConfiguration.NvhBoxConfigurationSensorChanged += NvhBoxSensorInputChangedFromSettings;

            if (GetProbeConnectionManager() != null)
                UpdateControls();

            // Each call with non-null settings registers a listener that pushes later
            // configuration changes into the drop-down, spinner and boxes.
            vibrationSettings.AddConfigurationListener(new(VibrationSettingsConfigurationChanged));
        }

        public IntelligentProbeConnectionManager? GetProbeConnectionManager() => intelligentProbeConnectionManager;

        public void SetProbeConnectionManager(IntelligentProbeConnectionManager? value)
        {
            // Moves the probe-change subscription from the old manager to the new one, so only the
            // current manager triggers refreshes.
            var old = intelligentProbeConnectionManager;

            if(old != null)
            {
                old.IntelligentProbesChanged -= IntelligentProbesConnectionChanged;
            }

            intelligentProbeConnectionManager = value;

            var ipcm = intelligentProbeConnectionManager;

            if(ipcm != null)
            {
                ipcm.IntelligentProbesChanged += IntelligentProbesConnectionChanged;
            }

            // Mirrors the check in SetVibrationSettings, so whichever setter runs second draws the
            // boxes.
            if(GetVibrationSettings() != null && intelligentProbeConnectionManager != null)
                UpdateControls();
        }

        public void SetLicenseState(LicenseState state)
        {
            currentUserLicense = state;
        }

        public void SetVibrationSignalQuality(double value, int percentageOfProgressDone) => nvhBoxContainer.SetVibrationSignalQuality(value, percentageOfProgressDone);
        public void ResetSignalQualityIndicators() => nvhBoxContainer.ResetOnScreenSignalQualityIndicators();

        public void RefreshSensorSetupSelection()
        {
            // The old setup comes from the selected item of the same list that the fallback search
            // reads, so it is kept whenever anything is selected; the fallback order applies only
            // when nothing is selected.
            SensorSetup? oldSetup = GetSensorSetup();
            SensorSetup? newSetup = SetModeItemsToMatchAvailableChannelsAndKeepTheOldSelectionIfPossible(oldSetup);

            SetSensorSetupDropDown(newSetup);

            UpdateControls();
        }

        public void UpdateSensorLists()
        {
            // Does nothing while no configuration is set.
            if (nvhBoxConfiguration != null)
            {
                nvhBoxContainer.UpdateSensorLists(nvhBoxConfiguration.NvhBoxConfigurations);
            }
        }
        public void UpdateVoltageRanges()
        {
            if (nvhBoxConfiguration != null)
            {
                nvhBoxContainer.UpdateVoltageRanges(nvhBoxConfiguration.NvhBoxConfigurations);
            }
        }
        public void UpdateChannelLayout() => nvhBoxContainer.UpdateEachNvhBoxControlsIsLessThanThreeChannelsProperty();

        public void SetControlsEnabled(bool enabled)
        {
            // Only the interface label is disabled alongside its spinner; the mode label keeps its
            // state.
            comboBoxMode.Enabled = enabled;
            nvhBoxContainer.SetEnabledStateForNvhBoxControls(enabled);
            numericUpDownNumberOfInterfaces.Enabled = enabled;
            labelInterfaces.Enabled = enabled;
        }

        private SensorSetup? GetSensorSetup()
        {
            // Null when nothing is selected or the selected object is not a SensorSetupItem.
            if (comboBoxMode.SelectedItem is not SensorSetupItem item)
                return null;

            return item.SensorSetup;
        }

        /// <summary>
        /// Selects the list entry for value, or, if the list lacks it, appends the matching entry
        /// from the settings' available setups and rebuilds the list. Example: list holds
        /// SingleAxis and ThreeAxis, value is Multiple and the settings offer it, so Multiple is
        /// appended and selected. With no value, no settings or no matching setup, the selection is
        /// cleared instead. Every path passes true, so a resulting selection change resets the
        /// graph range.
        /// </summary>
        private void SetSensorSetupDropDown(SensorSetup? value)
        {
            if (!value.HasValue)
            {
                UpdateModeItems(null, null, true);
                return;
            }

            List<SensorSetupItem> items = comboBoxMode.Items.Cast<SensorSetupItem>().ToList();

            SensorSetupItem? existingItem = items.FirstOrDefault(i => i.SensorSetup == value);
            if (existingItem != null)
            {
                UpdateModeItems(null, existingItem, true);
                return;
            }

            var settings = GetVibrationSettings();
            if (settings == null)
            {
                UpdateModeItems(null, null, true);
                return;
            }

            SensorSetupItem? availableItem = settings.AllAvailableSensorSetups.FirstOrDefault(i => i.SensorSetup == value);
            if (availableItem == null)
            {
                UpdateModeItems(null, null, true);
                return;
            }

            items.Add(availableItem);
            UpdateModeItems(items, availableItem, true);
        }

        /// <summary>
        /// Fallback order: without a probe manager SingleAxis; with one Multiple, then
        /// TriaxialPlusBncPlusMicrophone, BncPlusTriaxial, ThreeAxisPlusSingle; then the first list
        /// entry; null only for an empty list. Example: no manager, value ThreeAxis not listed,
        /// list holds SingleAxis, so SingleAxis is returned.
        /// </summary>
        private SensorSetup? SetModeItemsToMatchAvailableChannelsAndKeepTheOldSelectionIfPossible(SensorSetup? value)
        {
            SensorSetupItem[] cachedItems = comboBoxMode.Items.Cast<SensorSetupItem>().ToArray();

            bool IsAvailable(SensorSetup? setup) => cachedItems.FirstOrDefault(i => i.SensorSetup == setup) != null;

            if (IsAvailable(value))
                return value;

            if (GetProbeConnectionManager() == null)
            {
                if (IsAvailable(SensorSetup.SingleAxis))
                    return SensorSetup.SingleAxis;
            }
            else
            {
                if (IsAvailable(SensorSetup.Multiple))
                    return SensorSetup.Multiple;
                if (IsAvailable(SensorSetup.TriaxialPlusBncPlusMicrophone))
                    return SensorSetup.TriaxialPlusBncPlusMicrophone;
                if (IsAvailable(SensorSetup.BncPlusTriaxial))
                    return SensorSetup.BncPlusTriaxial;
                if (IsAvailable(SensorSetup.ThreeAxisPlusSingle))
                    return SensorSetup.ThreeAxisPlusSingle;
            }

            if(cachedItems.Length > 0)
            {
                return cachedItems.First().SensorSetup;
            }

            return null;
        }

        private void RequestTachChangeIfRequired()
        {
            var settings = GetVibrationSettings();

            if (settings == null || !settings.FileLoadingBehavior.CanFreeUpTachChannel)
                return;

            // The count comes from the drop-down and spinner, so in the mode handler it reflects
            // the new selection while the configuration still holds the previous setup.
            int channelCount = GetChannelCount();

            if (nvhBoxConfiguration != null && nvhBoxConfiguration.TachChangeRequired(channelCount))
                tachChangeRequested?.Invoke(this, EventArgs.Empty);
        }

        private void comboBoxMode_SelectedIndexChanged(object? sender, EventArgs e)
        {
            // A cleared selection (index -1) returns here, so no setup is written and no event is
            // raised.
            if (comboBoxMode.SelectedIndex < 0)
                return;

            RequestTachChangeIfRequired();

            SensorSetup? value = GetSensorSetup();

            if (nvhBoxConfiguration != null && value != null)
            {
                nvhBoxConfiguration.SensorSetup = value.Value;

                // Order here is: tach request, write the setup, show or hide the spinner, then
                // configurationChanged before setupChanged.
                SetNumberOfInterfacesUpDownVisibility();

                configurationChanged?.Invoke(this, EventArgs.Empty);
                setupChanged?.Invoke(this, EventArgs.Empty);
            }

            if (resetGraphRangeOnSetupChange)
            {
                GetVibrationSettings()?.ResetHorizontalGraphRange();
                resetGraphRangeOnSetupChange = false;
            }
        }

        /// <summary>
        /// Fills the set-up list with <paramref name="items"/> (the set-ups the settings offer when null and the list
        /// is empty) and selects <paramref name="selectedItem"/>; <paramref name="resetGraphRange"/> resets the graph
        /// range when the selection changes the set-up.
        /// </summary>
        private void UpdateModeItems(List<SensorSetupItem>? items, SensorSetupItem? selectedItem, bool resetGraphRange)
        {
            // The settings' setups are loaded only when no items are given and the list is empty;
            // null items otherwise keep the current list.
            if (items is null && comboBoxMode.Items.Count == 0)
            {
                items = GetVibrationSettings()?.AllAvailableSensorSetups.ToList();
            }

            if (items is not null)
            {
                comboBoxMode.BeginUpdate();
                comboBoxMode.Items.Clear();
                comboBoxMode.Items.AddRange(items.ToArray());
                comboBoxMode.EndUpdate();
            }

            // Matching by setup value lets an item from another list, such as the settings' list,
            // select the equal entry in this one.
            SensorSetupItem? toSelect = selectedItem is null
                ? null
                : comboBoxMode.Items.Cast<SensorSetupItem>().FirstOrDefault(i => i.SensorSetup == selectedItem.SensorSetup);

            // The flag is set only when the selection really changes, so re-selecting the current
            // item raises no SelectedIndexChanged and resets no graph range.
            if (!Equals(comboBoxMode.SelectedItem, toSelect))
            {
                resetGraphRangeOnSetupChange = resetGraphRange;
                comboBoxMode.SelectedItem = toSelect;
            }
        }

        /// <summary>Makes the interface boxes and the interface count show the hardware configuration.</summary>
        private void UpdateControls()
        {
            if (nvhBoxConfiguration == null)
                return;

            nvhBoxContainer.MakeNvhBoxControlsReflectConfigurations(nvhBoxConfiguration.NvhBoxConfigurations);
            SetNumberOfInterfacesUpDownVisibility();
        }

        private void SetNumberOfInterfacesUpDownVisibility()
        {
            if (nvhBoxConfiguration == null)
                return;

            // The spinner and its label appear only in Multiple mode.
            numericUpDownNumberOfInterfaces.Visible = nvhBoxConfiguration.SensorSetup == SensorSetup.Multiple;
            labelInterfaces.Visible = nvhBoxConfiguration.SensorSetup == SensorSetup.Multiple;
        }
        private int GetCurrentlyConfiguredNumberOfInterfaces()
        {
            // The cast truncates the decimal; if the spinner held a fraction, e.g. 3.7, it is set
            // back to 3 and 3 is returned.
            int value = (int)numericUpDownNumberOfInterfaces.Value;

            if(value != numericUpDownNumberOfInterfaces.Value)
                numericUpDownNumberOfInterfaces.SetValue(value);

            return value;
        }

        private int GetChannelCount()
        {
            SensorSetup? value = GetSensorSetup();
            if (!value.HasValue)
                return 0;

            return GetHardwareChannelsBasedOnSensorSetup(value.Value);
        }

        private int GetHardwareChannelsBasedOnSensorSetup(SensorSetup value)
        {
            // Multiple reads the spinner, which the designer limits to 2 through 45; any setup not
            // listed counts as 1. Example: ThreeAxisPlusSingle gives 4.
            return value switch
            {
                SensorSetup.SingleAxis => 1,
                SensorSetup.ThreeAxis => 3,
                SensorSetup.Multiple => GetCurrentlyConfiguredNumberOfInterfaces(),
                SensorSetup.ThreeAxisPlusSingle => 4,
                SensorSetup.BncPlusTriaxial => 1,
                SensorSetup.BncPlusTriaxialPlusSingle => 2,
                SensorSetup.BncPlusMicrophone => 1,
                SensorSetup.TriaxialPlusBncPlusMicrophone => 2,
                _ => 1,
            };
        }

        private void NvhBoxSensorInputChangedFromSettings(int boxIndex, SensorInput sensorInput)
        {
            // Forwards sensor changes made on the configuration side to the box at that index, so
            // the boxes follow edits made outside this control.
            nvhBoxContainer.NvhBoxConfigurationSensorChanged(boxIndex, sensorInput);
        }

        private void IntelligentProbesConnectionChanged(object? sender, EventArgs e)
        {
            RefreshSensorSetupSelection();

            // Only Multiple mode resizes the configuration to the connected probes.
            if (GetSensorSetup() != SensorSetup.Multiple)
                return;

            UpdateRemovableDeviceCount();
        }

        private void UpdateRemovableDeviceCount()
        {
            var ipcm = GetProbeConnectionManager();

            if (ipcm == null)
                return;

            var probes = ipcm.ConnectedProbesByZeroBasedChannelIndex;

            if (nvhBoxConfiguration == null)
                return;

            // configurationChanged fires only when the configuration reports a change;
            // setupChanged is not raised here.
            if(nvhBoxConfiguration.UpdateNvhBoxConfigurationsToHaveOneItemPerInsertedBncPlusDevice(probes))
            {
                configurationChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void NvhBoxSensorNotesChange(string? notes, int boxIndex)
        {
            if (nvhBoxConfiguration == null) return;

            // Notes and orientation are written straight into the stored sensor without raising
            // any event.
            nvhBoxConfiguration.NvhBoxConfigurations[boxIndex].Sensor.Notes = notes;
        }

        private void NvhBoxSensorOrientationChange(SensorOrientation orientation, int boxIndex)
        {
            if (nvhBoxConfiguration == null) return;

            nvhBoxConfiguration.NvhBoxConfigurations[boxIndex].Sensor.SensorOrientation = orientation;
        }

        private void NvhBoxSensorInputChanged(SensorInput sensorInput, int boxIndex)
        {
            if (nvhBoxConfiguration == null) return;

            // An unchanged sensor is ignored; otherwise a DeepCopy of the input is stored, the box
            // is redrawn from the configuration, and configurationChanged and sensorChanged fire,
            // but not setupChanged.
            if (!nvhBoxConfiguration.NvhBoxConfigurations[boxIndex].Sensor.Equals(sensorInput))
            {
                nvhBoxConfiguration.NvhBoxConfigurations[boxIndex].Sensor = sensorInput.DeepCopy();
                nvhBoxContainer.ApplyConfigurationToBox(nvhBoxConfiguration.NvhBoxConfigurations[boxIndex], boxIndex);
                configurationChanged?.Invoke(this, EventArgs.Empty);
                sensorChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void NvhBoxInterfaceChanged(Interface sensorInterface, int boxIndex)
        {
            if (nvhBoxConfiguration == null) return;

            // Same compare, copy and redraw as for the sensor input, but no event is raised.
            if (!nvhBoxConfiguration.NvhBoxConfigurations[boxIndex].Interface.Equals(sensorInterface))
            {
                nvhBoxConfiguration.NvhBoxConfigurations[boxIndex].Interface = sensorInterface.DeepCopy();
                nvhBoxContainer.ApplyConfigurationToBox(nvhBoxConfiguration.NvhBoxConfigurations[boxIndex], boxIndex);
            }
        }

        private void NvhBoxVoltageRangeChange(IVoltageRange voltageRange, int boxIndex)
        {
            if (nvhBoxConfiguration == null)
                return;

            // The range is stored as given, with no equality check, so both events fire on every
            // report.
            nvhBoxConfiguration.NvhBoxConfigurations[boxIndex].VoltageRange = voltageRange;
            configurationChanged?.Invoke(this, EventArgs.Empty);
            setupChanged?.Invoke(this, EventArgs.Empty);
        }

        private void NvhBoxAxisChanged(Axis axis, bool enabled, int index)
        {
            if (nvhBoxConfiguration == null)
                return;

            // The axis enum value is cast to the position in XyzAxesEnabledStates, and the result
            // of SetItem is assigned back to the property.
            nvhBoxConfiguration.NvhBoxConfigurations[index].Interface.XyzAxesEnabledStates = 
                nvhBoxConfiguration.NvhBoxConfigurations[index].Interface.XyzAxesEnabledStates
                .SetItem((int)axis, enabled);

            configurationChanged?.Invoke(this, EventArgs.Empty);
            setupChanged?.Invoke(this, EventArgs.Empty);
        }

        private void VibrationSettingsConfigurationChanged()
        {
            if (nvhBoxConfiguration != null)
            {
                // The drop-down is synced first; a selection change there runs the mode handler,
                // which writes the same setup back and raises its events.
                SetSensorSetupDropDown(nvhBoxConfiguration.SensorSetup);

                if (nvhBoxConfiguration.SensorSetup == SensorSetup.Multiple)
                {
                    // The spinner is synced to the configuration list count only in Multiple mode.
                    numericUpDownNumberOfInterfaces.SetValue(nvhBoxConfiguration.NvhBoxConfigurations.Count);
                }

                nvhBoxContainer.MakeNvhBoxControlsReflectConfigurations(nvhBoxConfiguration.NvhBoxConfigurations);
                SetNumberOfInterfacesUpDownVisibility();
            }
        }

        private void OnNumberOfInterfacesChange(object? sender, EventArgs e)
        {
            // The tach check runs before the resize, using the new spinner value.
            RequestTachChangeIfRequired();

            if (nvhBoxConfiguration == null)
                return;

            int channelCount = GetCurrentlyConfiguredNumberOfInterfaces();

            // If the configuration reports that it changed the list, the spinner is set to the
            // resulting count; both events fire whether or not anything changed.
            if(nvhBoxConfiguration.UpdateNvhBoxConfigurationsToHaveOneItemPerInterface(channelCount))
            {
                numericUpDownNumberOfInterfaces.SetValue(nvhBoxConfiguration.NvhBoxConfigurations.Count);
            }
            
            configurationChanged?.Invoke(this, EventArgs.Empty);
            setupChanged?.Invoke(this, EventArgs.Empty);
        }
        private void comboBoxMode_UserIndexChangeConfirmation(object? sender, ComboBoxChangedCancelableEventArgs e)
        {
            var resetMode = VibrationAnalyser.WarnUserThatChangingASettingWillClearData();

            var device = VibrationAnalyser.GetInstance();

            // Cancelled when the user declines the data-clearing warning, or when an analyser
            // instance exists but reports no connected device; with no instance only the warning
            // decides.
            e.Cancel = !resetMode || (device != null && !device.DeviceIsConnected);
        }

        private void numericUpDownNumberOfInterfaces_UserValueChangeConfirmation(object? sender, NumericUpDownChangedCancelableEventArgs e)
        {
            var resetMode = VibrationAnalyser.WarnUserThatChangingASettingWillClearData();

            // Only the user's answer to the warning decides here; device connection is not
            // checked.
            e.Cancel = !resetMode;
        }

        private void SetText()
        {
            this.labelInterfaces.Text = Properties.Resources.ChannelSetupControl_NumberOfInterfaces;
            this.labelMode.Text = Properties.Resources.ChannelSetupControl_Mode;
        }

        protected override void Dispose(bool disposing)
        {
            // Only the designer's component container is disposed here; the base class disposes
            // child controls.
            if (disposing)
            {
                if(components != null)
                    components.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
