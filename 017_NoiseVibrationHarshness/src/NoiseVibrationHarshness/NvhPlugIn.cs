/*
 * Loads and saves the analyser's section of a PD file, starts and stops capture, tears the plug-in
 * down on abort, and relays UI requests and vehicle-communication changes to the rest of the
 * analyser. Loading reads a version string and a major/minor format number, rejects formats newer
 * than the signal history writer's, then hands major 3 to a binary section reader and majors 2 and
 * 4 to an XML section reader. Saving serialises settings to XML, stops capture and runs the signal
 * history save as a long-running operation with user feedback. Capture starts only when a
 * connected scope grants at least one licence permission, and Abort runs its teardown at most once
 * after a full pass.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.License;
using MelnoZa.Common.Loading;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.History;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.Views.PowertrainEditor;
using Velbebex;
using Velbebex.Automotive.OBD;
using Velbebex.Common;
using Resources = NoiseVibrationHarshness.Properties.Resources;

namespace NoiseVibrationHarshness
{
	public partial class VibrationAnalyser : HellCatPlugIn, IVibrationAnalyserPlugin
	{
		#region Methods for Reading and Writing the File Type

		// Provide a BinaryReader to read the analyzer specific data.
		public void LoadFromBinaryReaderRespondingToInFileVersionNumbers(
			BinaryReader binaryReader,
			Version fileVersion,
			AppendedFileDataReader appendedFileDataReader)
		{
			// The reads must follow the written order: a string, then two Int32 values for major
			// and minor; the string is only traced.
			string versionValue = binaryReader.ReadString();

			int pdOrNvhFileVersionMajor = binaryReader.ReadInt32();
			int pdOrNvhFileVersionMinor = binaryReader.ReadInt32();

			Tracer.WriteInfo(
				$"NVH data version: {versionValue}, file version major: {pdOrNvhFileVersionMajor}, minor: {pdOrNvhFileVersionMinor}");

			NvhFileVersion nvhFileVersion =
				vibrationSettings.CreateNvhFileVersion(fileVersion);

			// Version compares major then minor, so a file at 4.1 against a writer format of 4.0
			// throws here before any section is read.
			if (new Version(pdOrNvhFileVersionMajor, pdOrNvhFileVersionMinor) > SignalHistoryWriter.GetFormatVersion())
				throw new FileLoadException(
					string.Format(CultureInfo.CurrentCulture, VersionNotSupportedFormat, pdOrNvhFileVersionMajor,
						pdOrNvhFileVersionMinor) +
					" The PD file was saved by a newer version of NVH" + " plug-in. " +
					Resources.VibrationAnalyzer_PleaseUpgradeToLatestAltaVannostics);

			// Majors 2 and 4 share the XML reader, major 3 uses the binary reader, and any other
			// major that is not newer than the writer's format reaches the exception below.
			if (pdOrNvhFileVersionMajor == 3)
			{
				ReadFileSection(
					binaryReader,
					pdOrNvhFileVersionMinor,
					nvhFileVersion,
					appendedFileDataReader);
			}
			else if (pdOrNvhFileVersionMajor == 2 || pdOrNvhFileVersionMajor == 4)
			{
				ReadXmlSection(
					binaryReader,
					pdOrNvhFileVersionMinor,
					nvhFileVersion,
					appendedFileDataReader);
			}
			else
			{
				throw new FileVersionNotSupportedException();
			}
		}

		// Overriding SaveToBinaryWriter() of HellCat.Common.HellCatPlugIn
		// Provide a BinaryWriter, for writing analyzer specific data.
		public override SavePdDataFileResult SaveToBinaryWriter(BinaryWriter binaryWriter,
			Dictionary<string, byte[]> filesToEmbed)
		{
			byte[] xmlUtf8;
			SaveContext saveContext = new SaveContext();
			saveContext.writer = binaryWriter;
			saveContext.Analyser = this;
			saveContext.AttachedFiles = filesToEmbed;

			xmlUtf8 = SaveToXmlBytes();
			// The XML bytes are decoded back to a UTF-8 string and carried in the context's Title
			// for the save routine.
			saveContext.Title = Encoding.UTF8.GetString(xmlUtf8);
			saveContext.Powertrain = _powertrain;
			saveContext.CylinderCount = CurrentGear;

			// Capture is stopped first so the refresh timer and interface manager are halted
			// before SaveSignalHistory runs.
			Stop();
			string operationMessage = AppResources.GetString(nameof(Resources.VibrationAnalyzer_SavingNvhData));
			Control longRunningOperationOwner = this;

			LongRunningOperationResult longRunningOperationResult = new LongRunningOperationWithFeedbackToUser(ParentForm,
				operationMessage,
				saveContext.SaveSignalHistory,
				longRunningOperationOwner).Start();
			// A failure is traced and rethrown to the caller, while a user cancel is not an error
			// and maps to UserCanceled.
			if (longRunningOperationResult.ExceptionOccurred)
			{
				Tracer.WriteException(longRunningOperationResult.Exception!);
				throw longRunningOperationResult.Exception!;
			}

			if (!longRunningOperationResult.UserCancelled) Tracer.WriteInfo("Finished");

			return longRunningOperationResult.UserCancelled
				? SavePdDataFileResult.UserCanceled
				: SavePdDataFileResult.Success;

		}

		#endregion

		#region Prepare, Start, Stop capturing and Abort

		// On this function, stop plug-in activity
		public void Stop(bool snapSelectedRegion = false)
		{
			Tracer.WriteInfo("Entering Stop");
			
			// Re-enables the powertrain editor that StartCapture disables while capturing.
			IPowertrainEditor? activeWizard = GetPowertrainEditor();
			if (activeWizard is not null) activeWizard.Enabled = true;
			
			if (snapSelectedRegion) analyserDisplay.GetPresenter().SetSnapToSelectedRegion(true);

			interfaceManager?.Stop(snapSelectedRegion);
			
			refreshTimer?.Stop();
			// With no scope the state stays zero, and the start page is still updated with it.
			LicenseState licenseState = 0;

			if (captureController.ScopeDevice != null)
			{
				licenseState =
					Licensing.GetLicenseStateWithoutPromptForKey(captureController.ScopeDevice,
						LicensePlugInNames.Nvh, featuresLookup);
			}

			HandleStartPageUpdate(licenseState);
		}

		// On this function, start initialization of the plug-in.
		public void StartCapture()
		{
			Tracer.WriteInfo("Entering StartCapture");
			DisconnectVirtualScope();

			string message = $"AdvancedOptions.CalculateRoadSpeed: {advancedOptions.CalculateRoadSpeed}";
			Tracer.WriteInfo(message);

			// Calibration values taken from a loaded file are cleared so they do not apply to live
			// capture.
			vibrationSettings.NvhHardwareConfiguration.ClearFileCalibrationValues();
			LicenseState licenseState = default;

			if (captureController.ScopeDevice is not null)
			{
				licenseState = Licensing.GetLicenseStateWithoutPromptForKey(captureController.ScopeDevice,
					LicensePlugInNames.Nvh, featuresLookup);
			}

			// A connected scope without any licence permission falls through both branches, so
			// nothing starts and no message is shown.
			if (captureController.ScopeDevice is not null && captureController.ScopeDevice.IsConnected &&
				licenseState.HasAnyPermission())
			{
				analyserDisplay.GetPresenter().SetSnapToSelectedRegion(false);

				refreshTimer.Start();
				// Both the interface manager and the capture controller are stopped before
				// restarting, so calling this while capture runs restarts it.
				interfaceManager.Stop(false);
				captureController.Stop();
				// When the flag is set, old data is cleared before new capture begins; the flag
				// and isGraphRangeReset are cleared again once capture is started.
				if (isCaptureStarted) ClearingDataRequired(this, EventArgs.Empty);

				if (isGraphRangeReset) vibrationSettings.ResetHorizontalGraphRange();
				GetPowertrainEditor().Enabled = false;

				interfaceManager.Start();
				captureController.Start();
				ShowBufferingIndicator();
				HandleStartPageUpdate(licenseState);
				isCaptureStarted = false;
				isGraphRangeReset = false;
				return;
			}

			// Only a missing or disconnected scope is reported to the user.
			if (captureController.ScopeDevice is null || !captureController.ScopeDevice.IsConnected)
			{
				MessageBox.Show(Resources.Message_Device_Not_Connected,
					Resources.Message_Connect_Device_Error, MessageBoxButtons.OK);
			}
		}

		public override void PostSetUpFinalize() => ShowSetupDialog();

		// Overriding Abort() of HellCat.Common.HellCatPlugIn
		// Abort if the data capturing is stopped.
		public override void Abort()
		{
			// Ensure that Abort() is only run one time
			if (isAborted)
			{
				return;
			}

			// Teardown order: stop capture, save settings, detach handlers, then dispose the
			// objects that raised those events.
			Stop();
			SaveCustomSettings(new AdvancedOptionsDefaultsApplier(oemFeatures, advancedOptions));
			DisconnectVirtualScope();
			ActiveScope = null;
			SimpleIoC.Current.Resolve<ICommonOptions>().Option(StringLookup.GetString(31260))!.Changed -=
				OnCommonOptionChanged;
			vciHandler?.VehicleIdentificationNumberChanged -=
				OnVehicleIdentificationNumberChanged;
			SetWizardForm(null);

			vibrationSettings.RemoveConfigurationListener(UpdateFromConfiguration);
			advancedOptions.SettingChanged -= OnAdvancedOptionChanged;
			advancedOptions.SettingChanged -= OnSettingChanged;
			interfaceManager.SignalHistorysSelectedTimeOrDurationChanged -= OnSignalRangeChanged;
			channelOptions.ClearingDataRequired -= ClearingDataRequired;
			captureController.TriaxialOverRangeStateUpdated -= OnOverRangeStatesUpdated;
			captureController.Dispose();
			analyserDisplay.DetachTach();
			GetTachController().VciCommunicationHandlerChanged -= OnVciCommunicationHandlerChanged;
			GetPowertrainCollection()?.UpdateDatabase();
			analysisEngine.Dispose();
			interfaceManager.Dispose();
			GetTachController().Dispose();
			DisposeGenerator();
			GetHost()?.StopAsync();
			// The flag is set last, so if an earlier step throws, a later Abort call repeats the
			// teardown.
			isAborted = true;
		}
		
		
		#endregion

		#region Support Functions

		/// <summary>
		/// Reached from StartCapture and from channelOptions.ClearingDataRequired; it resets
		/// capture and the RPM range, then clears and redraws the display.
		/// </summary>
		public void ClearingDataRequired(object sender, EventArgs e)
		{
			Tracer.WriteInfo("Entering ClearingDataRequired");
			ResetCapture();
			GetVibrationController().RpmRangeReset();
			analyserDisplay.ClearAll();
			Refresh();
		}

		public void InvokeLoadFile() => loadFileHandlers?.Invoke();

		public void InvokePrintPreviewData() => printPreviewDataEvent?.Invoke();

		public void InvokeShowDetails() => showDetailsEvent?.Invoke();

		public void InvokeSelectedRegionSaveFile(
			Func<System.Threading.CancellationToken, ISignalHistorySavable> getSelectedRegionSignalHistoryFunction)
		{
			// The factory stays stored until SaveCompleted sets it back to null, so the save
			// handler can fetch the selected region's history.
			savableHistoryFactory = getSelectedRegionSignalHistoryFunction;
			saveFileRequested?.Invoke(false);
		}

		public void SaveCompleted() => savableHistoryFactory = null;

		/// <summary>
		/// Gets the last directory where data file was saved either through capture save or region save.
		/// </summary>
		/// <returns>The last directory where a data file was saved, or String.Empty if nothing has been saved yet.</returns>
		public string GetLastDirectory() => GetLastDirectoryCallback?.Invoke() ?? string.Empty;

		public void OnVehicleIdentificationNumberChanged(object? sender, EventArgs e)
		{
			// Senders of any other type are ignored, and a null VIN is stored as an empty string.
			if (sender is VciCommunicationHandler vciCommHandler)
			{
				Vin = vciCommHandler.VehicleIdentificationNumber ?? string.Empty;
			}
		}

		public void OnVciCommunicationHandlerChanged(object? sender, EventArgs e)
		{
			// Handlers on the previous VCI handler are removed before it is replaced, so its
			// events no longer reach this plug-in; a null new handler leaves nothing subscribed.
			if (sender is ITachController tach)
			{
				// Unsubscribe fromm the previous handler
				if (vciHandler is not null)
				{
					vciHandler.VciStateMachineStateChanged -=
						RefreshVciDiagnostics;
					vciHandler.VehicleIdentificationNumberChanged -=
						OnVehicleIdentificationNumberChanged;
				}

				vciHandler = tach.VciCommunicationHandler;
				GetWizardForm()?.SetVciHandler(vciHandler);

				if (vciHandler != null)
				{
					vciHandler.VciStateMachineStateChanged +=
						RefreshVciDiagnostics;
					vciHandler.VehicleIdentificationNumberChanged +=
						OnVehicleIdentificationNumberChanged;

					if (captureController != null)
					{
						if (captureController.ScopeDevice != null)
						{
							// Tells the new handler a scope connection is open when a scope device
							// already exists.
							vciHandler.UpdateScopeConnectionOpen(true);
						}
					}

					// With the wizard enabled and a wizard that does not use vehicle
					// communication, the handler is left without being marked wizard-complete.
					if (advancedOptions.EnableNvhWizard &&
						GetWizardForm() != null && !GetWizardForm().GetUsesVehicleCommunication())
					{
						return;
					}

					vciHandler.SetWizardComplete(true);
				}
			}
		}

		public bool UseAcquiredVin(string enteredVin)
		{
			// The dialog is shown modally with the entered VIN and the acquired one, and the
			// user's choice is read back after it closes.
			VehicleDetailsOptionsForm optionsForm = new(enteredVin, Vin);
			optionsForm.ShowDialog(this);
			return optionsForm.UseAcquiredVin;
		}

		#endregion
	}
}
