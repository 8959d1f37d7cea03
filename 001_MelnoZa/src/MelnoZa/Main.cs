using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Velbebex;
using Velbebex.Automotive;
using Velbebex.Common;
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Saving;
using MelnoZa.Common.Security;
using Velbebex.Devices;
using HellCat.Properties;
using Velbebex.Windows.Forms;

namespace MelnoZa;

/// <summary> Main form. </summary>
public partial class MainForm
{
		/// <summary> Deletes the given file and logs any failure. </summary>
		/// <param name="fileName">      Name of the file. </param>
		/// <param name="callerFunction"> The caller function. </param>
		private static void DeleteFileQuietly(string fileName, string callerFunction)
		{
			// File.Delete does not throw for a missing file; any other failure is logged and
			// swallowed, so the caller always continues.
			try
			{
				File.Delete(fileName);
			}
			catch (Exception ex)
			{
				Tracer.WriteError(callerFunction, String.Empty, true, Resources.ErrorOccurs, Resources.CantDeleteFile, 292);
				Tracer.WriteException(ex, true);
			}
		}
		/// <summary> Reads a boolean option from '<paramref name="optionsMap"/>'. </summary>
		/// <param name="optionsMap"> The options map. </param>
		/// <param name="defaultValue"> The value returned when the option is missing or not a boolean. </param>
		/// <returns> The option value, or <paramref name="defaultValue"/>. </returns>
		private static bool ReadBoolOption(ICommonOptions optionsMap, bool defaultValue)
		{
			var res = defaultValue;
			// A value that is present but not a bool is treated like a missing option.
			if (optionsMap.Contains(CommonOptions.Female) && optionsMap.Option(CommonOptions.Female).Value is bool valueAsBool)
			{
				res = valueAsBool;
			}
			return res;
		}

		/// <summary>
		/// Reads a string option from the options map.
		/// </summary>
		/// <param name="optionsMap"> The options map. </param>
		/// <param name="vehicleId"> The option value. </param>
		/// <returns> true if a string value was found, false if not. </returns>
		private static bool TryReadStringOption(ICommonOptions optionsMap, out string vehicleId)
		{
            if (optionsMap.Contains(CommonOptions.ShowCommandsText))
            {
                // A value that is present but not a string gives null and false; a missing option
                // gives an empty string and false.
                vehicleId = optionsMap.Option(CommonOptions.ShowCommandsText).Value as string;
                return vehicleId != null;
            }
			vehicleId = string.Empty;
			return false;
		}
		/// <summary>
		/// Clears the flag when the stored value does not match the hash of the vehicle ID.
		/// </summary>
		/// <param name="optionsMap"> The options map. </param>
		/// <param name="vehicleId"> Identifier for the vehicle. </param>
		/// <param name="defaultValue"> The flag to check. </param>
		private static void ComputeVehicleIdHash(ICommonOptions optionsMap, string vehicleId, ref bool defaultValue)
		{
			if (TryReadStringOption(optionsMap, out string storedValue))
			{
				// The flag is itself an input to the hash, so a stored hash made with the other
				// flag value fails to match.
				var valueAsHashCode = VehicleIdHashCreator.CreateHash(vehicleId, defaultValue);
				var valueAsString = valueAsHashCode.ToString(CultureInfo.InvariantCulture);
				// Both sides are invariant-culture strings, matching how SaveDetailsToOptions
				// writes the hash, so the comparison does not depend on the user's locale.
				if (storedValue != valueAsString)
				{
					// This method can only clear the flag, never set it: a missing, non-string or
					// mismatched stored value all end with false.
					defaultValue = false;
				}
			}
			else
			{
				defaultValue = false;
			}
		}
		private static void SaveDetailsToOptions(ICommonOptions optionsMap, DetailsForm detailsForm)
		{
			// Each option is written only if the map already has it; absent options are skipped
			// and never created.
			if (optionsMap.Contains(CommonOptions.VehicleMake))
				optionsMap.Option(CommonOptions.VehicleMake).Value = detailsForm.VehicleMake;

			if (optionsMap.Contains(CommonOptions.VehicleModel))
				optionsMap.Option(CommonOptions.VehicleModel).Value = detailsForm.VehicleModel;

			if (optionsMap.Contains(CommonOptions.VehicleYear))
				optionsMap.Option(CommonOptions.VehicleYear).Value = detailsForm.VehicleYear;

			if (optionsMap.Contains(CommonOptions.VehicleId))
				optionsMap.Option(CommonOptions.VehicleId).Value = detailsForm.VehicleId;

			if (optionsMap.Contains(CommonOptions.VehicleIdCameFromObd))
				optionsMap.Option(CommonOptions.VehicleIdCameFromObd).Value = detailsForm.VehicleIdCameFromObd;

			if (optionsMap.Contains(CommonOptions.ShowCommandsText))
			{
				// The hash is rebuilt from the same vehicle ID and OBD flag that were just saved,
				// so that ComputeVehicleIdHash later accepts them.
				var newHashClio = VehicleIdHashCreator.CreateHash(detailsForm.VehicleId, detailsForm.VehicleIdCameFromObd);
				optionsMap.Option(CommonOptions.ShowCommandsText).Value = newHashClio.ToString(CultureInfo.InvariantCulture);
			}

			if (optionsMap.Contains(CommonOptions.Notes))
				optionsMap.Option(CommonOptions.Notes).Value = detailsForm.Notes;
		}
		/// <summary> Query if '<paramref name="fileName"/>' is an import extension. </summary>
		/// <param name="fileName"> Filename of the file. </param>
		/// <returns> true if import extension, false if not. </returns>
		private static bool IsImportExtension(string fileName)
		{
			foreach (var ext in Constants.ImportExtensions)
			{
				// The whole argument must equal an entry, ignoring case, so a name that includes
				// anything beyond the extension does not match.
				if (fileName.Equals(ext, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}

			return false;
		}
		/// <summary>
		/// Determines whether the specified device is supported.
		/// </summary>
		/// <param name="converter"> The device. </param>
		/// <returns> <c>true</c> if the specified device is supported; otherwise, <c>false</c>. </returns>
		private static bool IsSupportedDevice(IConverter converter)
		{
			Tracer.WriteInfo(
				"Identifying if the OBD interface is supported.",
				string.Empty, true, false,
				"MainForm", "IsInterfaceSupported",
				280);

			VelbebexDeviceInformation converterInfo = converter.Information;
			var productType = converterInfo.ProductType;

			// A device that reports no product type is never supported.
			if (productType == null)
			{
				return false;
			}

			var isKnownProduct = false;

			// Only 6- and 8-character product types are told apart by their second character;
			// reading index 1 is in range for both lengths, and any other length is checked
			// against the list in ScopeProductTypes.
			switch (productType.Length)
			{
				case 6:
				{
					switch (productType[1])
					{
						case WelleAndDienerConstants.SmFirstCharConst:
							if ((productType == Resources.SM_Wifi) ||
							    (productType == Resources.SM_Bluetooth) ||
							    (productType == Resources.SM_Usb))
							{
								isKnownProduct = true;
							}
							break;
						case WelleAndDienerConstants.GtcFirstCharConst:
							if ((productType == Resources.GTC_Wifi) ||
							    (productType == Resources.GTC_Bluetooth) ||
							    (productType == Resources.GTC_Usb))
							{
								isKnownProduct = true;
							}
							break;
						case WelleAndDienerConstants.XsmFirstCharConst:
							if (productType == Resources.XSM_Usb)
							{
								isKnownProduct = true;
							}
							break;
						case WelleAndDienerConstants.CfFirstCharConst:
							if (productType == Resources.CF_Wifi)
							{
								isKnownProduct = true;
							}

							break;
					}
					break;
				}
				case 8:
				{
					switch (productType[1])
					{
						case WelleAndDienerConstants.SmFirstCharConst:
							if ((productType == Resources.SMTP_Wifi) ||
							    (productType == Resources.SMTP_Bluetooth))
							{
								isKnownProduct = true;
							}
							break;
						case WelleAndDienerConstants.GtcFirstCharConst:
							if ((productType == Resources.GTM_Wifi) ||
							    (productType == Resources.GTM_Bluetooth))
							{
								isKnownProduct = true;
							}
							break;
						case WelleAndDienerConstants.XsmFirstCharConst:
							if (productType == Resources.XSMTP_Usb)
							{
								isKnownProduct = true;
							}
							break;
					}
					break;
				}
				default:
					isKnownProduct = SplitAndFilterTokens(Resources.ScopeProductTypes).Contains(productType);
					break;
			}

			if (!isKnownProduct)
			{
				return false;
			}

			// The three parts are joined as strings, so a null feature adds nothing. The result
			// differs from WhiteLabelProductCapability only when the app resource or the feature
			// adds text.
			var whiteLabel = AppResources.GetString("WhiteLabelProductCapability", true, false)
			                 + Resources.WhiteLabelProductCapability
			                 + FeaturesLookup.GetInstance()?.GetFeature(WelleAndDienerConstants.PermissionIdWhiteLabelInterfaceOverride);

			// When a white-label list is present, only devices whose serial number is in that list
			// are supported, and the override permission below is never checked.
			if (!string.IsNullOrEmpty(whiteLabel) && !whiteLabel.Equals(Resources.WhiteLabelProductCapability))
			{
				Tracer.WriteInfo(
					$"||||| HellCat: Validating white label device with serial number = '{whiteLabel}'.||||| ",
					string.Empty, true, false,
					"MainForm", "IsInterfaceSupported",
					281);

				var whiteLabelItems = SplitAndFilterTokens(whiteLabel);
				// The serial number is normalised in the same way here and in the override check,
				// so both lists are compared against the same form.
				var serialNumber = converter.Information.FullModelNumber.Replace(WelleAndDienerConstants.WdDigit, string.Empty)
					.Replace(WelleAndDienerConstants.GtcIndex, "0101")
					.Replace(WelleAndDienerConstants.GtcIndex, "0101");

				return whiteLabelItems.Any(item => serialNumber.Equals(item));
			}

			var overrideInterfacePermission = FeaturesLookup.GetInstance()?.GetFeature(WelleAndDienerConstants.PermissionIdInterfaceOverride);

			// The override list excludes devices: a matching serial number makes an otherwise
			// known product unsupported.
			if (!string.IsNullOrEmpty(overrideInterfacePermission))
			{
				var serialNumber =
					converter.Information.FullModelNumber.Replace(WelleAndDienerConstants.WdDigit, string.Empty)
						.Replace(WelleAndDienerConstants.GtcIndex, "0101")
						.Replace(WelleAndDienerConstants.GtcIndex, "0101");

				if (SplitAndFilterTokens(overrideInterfacePermission).Any(item => serialNumber.Equals(item)))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Fills the document values.
		/// </summary>
		/// <param name="printDoc"> The print document. </param>
		private void FillPrintDocument(HellCatPrintDocument printDoc)
		{
			var conf = Velbebex.SimpleIoC.Current.Resolve<ICommonOptions>();
			// The user may fix the details first, but the document is filled whatever the answer.
			if (conf.Valid == false)
			{
				if (MessageBox.Show(Resources.LocalizedString112(),
						Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) ==
				    DialogResult.Yes)
				{
					OnVehicleDetailsClick(this, EventArgs.Empty);
				}
			}

			printDoc.Company = preferences.GetValue(Constants.KeyPreferencesUserCompany);
			printDoc.CompanyAddress = preferences.GetValue(Constants.KeyPreferencesUserAddress);
			printDoc.CompanyTelephone = preferences.GetValue(Constants.KeyPreferencesUserTelephone);
			printDoc.CompanyLogotype = preferences.GetValue(Constants.KeyPreferencesUserLogoType);

			// A model, which carries its make, is preferred; the make alone is used only when no
			// model is set.
			var model = conf.Option(CommonOptions.VehicleModel).Value as VehicleLibrary.Model;
			if (model != null)
			{
				printDoc.VehicleModel = model.Make.Name + " " + model.Name;
			}
			else if (conf.Option(CommonOptions.VehicleMake).Value is VehicleLibrary.Make make)
			{
				printDoc.VehicleModel = make.Name;
			}
			// Null option values become empty strings so the printed fields are never null.
			printDoc.VehicleYear = conf.Option(CommonOptions.VehicleYear).Value?.ToString() ?? string.Empty;
			printDoc.VehicleId = conf.Option(CommonOptions.VehicleId).Value?.ToString() ?? string.Empty;
			printDoc.VehicleIdCameFromObd = GetVehicleIdCameFromObd(conf, printDoc.VehicleId);
			printDoc.TestNotes = conf.Option(CommonOptions.Notes).Value as string ?? string.Empty;
		}
		/// <summary>
		/// Creates and activates the menu plug-in.
		/// </summary>
		private void RunMenuPlugIn()
		{
			var descriptor = new MenuPlugInDescriptor();
			var plugIn = descriptor.CreatePlugIn(GetActiveScopeProperty());
			ActivatePlugIn(plugIn);
		}
		/// <summary>
		/// Creates the plug-in buttons.
		/// </summary>
		private void BuildPluginButtons()
		{
			if (PlugInLoader.PluginDescriptors.Length == 0)
			{
				Tracer.WriteError("No plugins found.", string.Empty, true,
					"MainForm", "CreatePlugInMenuItems", 298);
				return;
			}
			Tracer.WriteInfo($"Found {PlugInLoader.PluginDescriptors.Length} plug-in(s): ", string.Empty, true, false,
				"MainForm", "CreatePlugInMenuItems", 299);
			LayoutPanel.SetRowSpan(ScopePanel, PlugInLoader.PluginDescriptors.Length);
			for (int i = 0; i < PlugInLoader.PluginDescriptors.Length; i++)
			{
				var button = new Button
				{
					Margin = new Padding(8),
					Tag = PlugInLoader.PluginDescriptors[i].Name,
					Text = PlugInLoader.PluginDescriptors[i].Title
				};
				button.Click += OnTagItemClick;
				button.Dock = DockStyle.Fill;
				LayoutPanel.Controls.Add(button, 0, i);
				LayoutPanel.RowCount++;
				// This is integer division: with 4 plug-ins each row gets 6 percent, and with 3 it
				// gets 8.
				LayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 25 / PlugInLoader.PluginDescriptors.Length));
			}
		}
		/// <summary>
		/// Load Data from Local Data
		/// </summary>
		private void LoadVehicleLibrary()
		{
			vehicleLibraryPath = Path.Combine(Velbebex.Common.Preferences.ApplicationPaths.LocalUserData, Constants.KeyVehicleLibraryFilename);
			if (File.Exists(vehicleLibraryPath))
			{
				try
				{
					VehicleLibrary.Load(vehicleLibraryPath, true);
				}
				catch (Exception ex)
				{
					Tracer.WriteExceptionAsWarning(ex, true);

					try
					{
						// An unreadable library file is deleted so the next start does not fail on
						// it again. If the delete also fails, it is only logged and startup goes
						// on.
						File.Delete(vehicleLibraryPath);
					}
					catch (Exception exDelete)
					{
						Tracer.WriteWarning("Failed to delete corrupted vehicle library file.", string.Empty, true, false,
							"MainForm", "LoadVehicleLibrary", 303);
						Tracer.WriteExceptionAsWarning(exDelete, true);
					}
				}
			}
		}
		/// <summary>
		/// Starts the background work requested on the command line.
		/// </summary>
		private void StartBackgroundWork(CommandLineParser commandLineParser)
		{
			if (commandLineParser.ThrowThreadException)
			{
				// The tasks are not awaited; their exceptions are left to surface through the
				// process's unhandled-exception handling.
				_ = Task.Factory.StartNew(ThrowAfterDelay, TaskCreationOptions.DenyChildAttach);
			}

			if (commandLineParser.ThrowUiException)
			{
				_ = Task.Factory.StartNew(InvokeDelayedRefresh, TaskCreationOptions.DenyChildAttach);
			}
		}
		/// <summary>
		/// Handles the open request.
		/// </summary>
		/// <param name="sender">       Source of the event. </param>
		/// <param name="e">Event information. </param>
		private void HandleOpenRequested(object sender, EventArgs e)
		{
			this.ExecuteOnUiThread(UpdateProgress);
		}
		/// <summary>
		/// Handles the save request.
		/// </summary>
		/// <param name="sender">       Source of the event. </param>
		/// <param name="e">Event information. </param>
		private void HandleSaveRequested(object sender, EventArgs e)
		{
			this.ExecuteOnUiThread(ShowDeviceInfo);
		}
		/// <summary>
		/// Handles the export request.
		/// </summary>
		/// <param name="sender">       Source of the event. </param>
		/// <param name="e">Event information. </param>
		private void HandleExportRequested(object sender, EventArgs e)
		{
			this.ExecuteOnUiThread(RefreshDeviceState);
		}

        /// <summary>
        /// Processes the command line.
        /// </summary>
        private void ProcessCommandLine()
        {
            if (commandLine != null)
            {
                var parser = commandLine;
                // The field is cleared before loading, so a later call does not load the same
                // command line a second time.
                commandLine = null;
                LoadFileFromCommandLine(parser);
            }
        }

		/// <summary> Rebuilds the plug-in menu items. </summary>
		private void RebuildPluginMenu()
		{
			DeviceSettingsMenu.Visible = true;
			// The menu is cleared before it is refilled, so calling this again does not add
			// duplicate items.
			DeviceSettingsMenu.DropDownItems.Clear();
			IHellCatPlugInDescriptor[] plugInDescriptorArray = PlugInLoader.PluginDescriptors;
			for (int plugInDescriptorIndex = 0; plugInDescriptorIndex < plugInDescriptorArray.Length; ++plugInDescriptorIndex)
			{
				var currentPlugInDescriptor = plugInDescriptorArray[plugInDescriptorIndex];
				var toolStripMenuItem = new ToolStripMenuItem(currentPlugInDescriptor.Title, null, OnTagItemClick)
				{
					Tag = currentPlugInDescriptor.Name
				};
				DeviceSettingsMenu.DropDownItems.Add(toolStripMenuItem);
			}
		}
}
