/*
 * Handles the main window's menu commands and its shutdown sequence. RunShutdownSteps first
 * detaches this form's handlers from ScopeDeviceManager events. It then runs five steps in a fixed
 * order: save the vehicle library, save preferences, abort the loaded plug-in, close the scope
 * device and save the diagnostic log. It logs each step's outcome, so one failure does not stop
 * the rest. Menu handlers show help, the about box and documentation locations, and copy through
 * the plug-in field, showing a message when a file is missing or copying is unsupported.
 * ApplyVehicleIdOptions fills a DetailsForm's vehicle ID fields from stored options and the
 * plug-in's recorded VIN.
 */
#region Using Directives

using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Velbebex.Common;
using QuavoRix;
using MelnoZa.Common;
using MelnoZa.Common.Saving;
using MelnoZa.Common.Interfaces;
using HellCat.Properties;

#endregion
namespace MelnoZa
{
   public partial class MainForm : Form, IFileSavable
   {
      #region Event Handler

      #region File Menu Event Handlers

      private void OnVehicleDetailsClick(object sender, EventArgs e)
      {
         EditVehicleDetails();
      }

      private void OnHelpClick(object sender, EventArgs e)
      {
         HellCatHelp.ShowHelp(HelpNavigator.TableOfContents);
      }

      private void OnAboutClick(object sender, EventArgs e)
      {
         // The dialog is disposed in the finally block, so it is released even if ShowDialog
         // throws.
         var m = new AboutForm(GetActiveDevice(), VirtualScope) ;
         try
         {
            m.ShowDialog(this);
         }
         finally
         {
            m?.Dispose();
         }
      }

      #endregion

      #region Save Event Handler Methods

      private void SaveVehicleLibrary()
      {
         Tracer.WriteInfo("Saving vehicles", "", true, false);
         VehicleLibrary.Save(vehicleLibraryPath);
      }


      private void SavePreferences()
      {
         Tracer.WriteInfo("Saving application preferences", "", true, false);
         preferences.Save();
      }

      private void AbortPlugIn()
      {
         // With no plug-in loaded this step returns at once, and the shutdown loop still logs it
         // as successful.
         if (plugIn == null)
         {
            return;
         }

         Tracer.WriteInfo("Saving current main workspace", "", true, false);
         // The plug-in is aborted first, and only then gives up its access to this form's
         // VirtualScope property.
         plugIn.Abort();
         plugIn.RelinquishAccessToMainFormsVirtualScopeProperty();
      }

      private void CloseScopeDevice()
      {
         Tracer.WriteInfo("Closing scope device.", "", true, false);
         ScopeDeviceManager.CloseDevice();
      }

      #endregion

      private void RunShutdownSteps()
      {
         // Detaching first means events the device manager raises while the steps below run are
         // not delivered to this form.
         UnsubscribeDeviceEvents();

         // The array order is the execution order; the scope device is closed only after the
         // plug-in has been aborted.
         Action[] actions = {
            SaveVehicleLibrary,
            SavePreferences,
            AbortPlugIn,
            CloseScopeDevice,
            ShowDeviceSetup,
         };

         for (var i = 0; i < actions.Length; i++)
         {
            var action = actions[i];
            // Each action has its own try block, so if SavePreferences throws, its method name and
            // exception are logged and AbortPlugIn still runs.
            try
            {
               action();

               Tracer.WriteInfo("Action was successful.", "", true, false);
            }
            catch (Exception ex)
            {
               Tracer.WriteInfo("The action named '" + action.Method.Name + "' was not successful.", "", true, false);
               Tracer.WriteException(ex, true);
            }
         }
      }

      private void UnsubscribeDeviceEvents()
      {

         ScopeDeviceManager.ProgressChanged -= HandleOpenRequested;
         ScopeDeviceManager.EnumerationComplete -= HandleExportRequested;
         ScopeDeviceManager.DeviceChanged -= HandleSaveRequested;
         ScopeDeviceManager.StateRunning -= ClearStatusText;
         ScopeDeviceManager.IntelligentProbeStateChanged -= OnIntelligentProbeStateChanged;
      }

      private void ShowDeviceSetup()
      {
         // Saves the diagnostic log; it is the last of the shutdown steps.
         DiagnosticLog.Save();
      }

      private void OnCopyClick(object sender, EventArgs e)
      {
         try
         {
            // Reading the field once makes the null check and the copy call use the same
            // reference.
            var currentPlugIn = plugIn;
            if (currentPlugIn == null)
            {
               return;
            }

            currentPlugIn.CopyToClipboard();
         }
         catch (System.NotSupportedException )
         {
            // Clipboard copy can be refused by the plug-in with NotSupportedException, which is
            // reported here rather than propagated.
            MessageBox.Show(Resources.LocalizedString111(),
                           Application.ProductName + " - " + ApplicationTitleSuffix, MessageBoxButtons.OK,
                           MessageBoxIcon.Exclamation);
         }
      }

      private void OnPluginsLoaded(object sender, EventArgs e)
      {
         // A plug-in is loaded automatically only when exactly one descriptor exists; with none or
         // several, nothing is loaded here.
         if (PlugInLoader.PluginDescriptors.Length == 1)
         {
            LoadPlugIn(PlugInLoader.PluginDescriptors[0].Name);
         }

         // The command line is processed after the plug-in step above, and only when an ATFX
         // conversion is requested.
         if (IsAtfxConversionRequested())
         {
            ProcessCommandLine();
         }

      }

      private void OnOpenOemFolderClick(object sender, EventArgs e)
      {
         var oemGuid = Velbebex.Common.Preferences.ApplicationPaths.OemGuid;

         // The path is a PDF under a folder named by the OEM GUID beneath the 32-bit Program Files
         // folder.
         var oemAccessDocumenationFile = 
            new FileInfo(
               Environment.GetFolderPath(
                  Environment.SpecialFolder.ProgramFilesX86) + 
                  "\\ECF\\"                    +
                  oemGuid                      + 
                  "\\Doc\\Ecf Extension SDK.pdf");
         try
         {
            FileTools.OpenFileWithDefaultApplication(oemAccessDocumenationFile);
         }
         catch (FileNotFoundException)
         {
            MessageBox.Show(this, Resources.LocalizedString085(),
               Resources.LocalizedString081(), 
               MessageBoxButtons.OK, MessageBoxIcon.Information);
         }
      }

      private void OnOpenAppFolderClick(object sender, EventArgs e)
      {
         var executingAssemblyDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

         // This targets the Help directory beside the executing assembly rather than a file.
         var executingAssemblyDirectoryInfo = new FileInfo(executingAssemblyDirectory + "\\Help");
         try
         {
            FileTools.OpenFileWithDefaultApplication(executingAssemblyDirectoryInfo);
         }
         catch (FileNotFoundException)
         {
            MessageBox.Show(this, Resources.LocalizedString164(),
               Resources.LocalizedString081(), 
               MessageBoxButtons.OK, MessageBoxIcon.Information);
         }
      }

      #region Utilities

      /// <summary>
      /// previousVinSelectedForReplay becomes true only when the stored VIN matches the plug-in's
      /// recorded VIN, ignoring case, and UseAcquiredVin accepts it; the method then returns
      /// without touching the form.
      /// </summary>
      private void ApplyVehicleIdOptions(ICommonOptions commonOptions, out bool previousVinSelectedForReplay, DetailsForm form)
      {
         var vinTakenFromTraceFile = false;
         previousVinSelectedForReplay = false;


         string stackedCaptureFileRecordedVin = null;

         // The flag starts from the option read with default false and may be changed by
         // ComputeVehicleIdHash through ref.
         bool stackedFileLoadingUserForcedToVehicleSelectionFromPreviouslyAttachedVehicleSelection = ReadBoolOption(commonOptions, false);

         string value = string.Empty;

         if (commonOptions.Contains(Interfaces.HellCatOptions.StackedFileVin))
         {
            value = commonOptions.Option(Interfaces.HellCatOptions.StackedFileVin).Value as string;
            ComputeVehicleIdHash(commonOptions, value,
                                 ref stackedFileLoadingUserForcedToVehicleSelectionFromPreviouslyAttachedVehicleSelection);

            if (stackedFileLoadingUserForcedToVehicleSelectionFromPreviouslyAttachedVehicleSelection)
            {
               // The stored VIN is offered as the previously attached value only when the flag is
               // still true.
               stackedCaptureFileRecordedVin = value;
            }
         }

         string vehicleIdFromTraceFile = string.Empty;
         var ui = plugIn as IVibrationAnalyserPlugin;
         if (ui != null && ui.RecordedDataOriginatedWithAFileLoadOperation)
         {
            if (ui.HasVin)
            {
               if (!string.IsNullOrEmpty(value))
               {
                  if (value.Equals(ui.Vin, StringComparison.OrdinalIgnoreCase))
                  {
                     previousVinSelectedForReplay = ui.UseAcquiredVin(value);
                     if (previousVinSelectedForReplay)
                     {
                        return;
                     }
                  }

               }

               // A recorded VIN that was not accepted for replay takes precedence over the stored
               // one for VehicleId.
               vehicleIdFromTraceFile = ui.Vin;
               vinTakenFromTraceFile = true;
            }
         }

         if (string.IsNullOrEmpty(vehicleIdFromTraceFile))
         {
            // Without a recorded VIN, the stored VIN is used, or an empty string if none was read.
            vehicleIdFromTraceFile = value ?? string.Empty;
         }

         // Example: recorded "ABC", stored "XYZ", flag true gives VehicleId "ABC", currently
         // attached "ABC" and previously attached "XYZ"; with no plug-in, VehicleId is "XYZ" and
         // currently attached is null.
         form.VehicleId                    = vehicleIdFromTraceFile;
         form.VehicleIdFromCurrentlyAttachedObd  = vinTakenFromTraceFile ? vehicleIdFromTraceFile : null;
         form.VehicleIdFromPreviouslyAttachedObd = previousVinSelectedForReplay ? null : stackedCaptureFileRecordedVin;
      }

      #endregion

      #endregion
   }
}
