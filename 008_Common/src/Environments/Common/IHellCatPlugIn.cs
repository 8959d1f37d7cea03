using System;
using System.Windows.Forms;
using Velbebex.Devices;
using BrivaVik.Signals;
using Velbebex.Common.Dal.DeviceProbes;
using QuavoRix;

namespace MelnoZa.Common
{
   /// <summary>
   /// The HellCat operating environment Plug in methods, properties and events
   /// </summary>
   public interface IHellCatPlugIn : IDisposable
   {
      /// <summary>
      /// Called when a message has arrived
      /// </summary>
      event EventHandler<MessageEventArgs> Message;

      /// <summary>
      /// The descriptor of the plug-in is responsible for certain operations on the plug-in before
      /// the plug-in itself starts its setup
      /// </summary>
      IHellCatPlugInDescriptor Descriptor { get; }

      /// <summary>
      /// The UI control for the plug-in
      /// </summary>
      Control Control { get; }

      /// <summary>
      /// The menu
      /// </summary>
      ToolStripMenuItem Menu { get; }

      /// <summary>
      /// The help menu items to be appended to the standard ones.
      /// </summary>
      ToolStripMenuItem[] HelpItems { get; }

      /// <summary>
      /// Called to tell the plugin to abort after a unsuccessfull check
      /// </summary>
      void Abort();

      /// <summary>
      /// Is the architecture within the plug-in ready to support the active scope as a property setting?
      /// </summary>
      bool ActiveScopePropertySupported { get; }

      /// <summary>
      /// Called when a physical scope has got connected or disconnected physically
      /// </summary>
      void PhysicallyAttachedScopesProbesChanged();

      /// <summary>
      /// To be used to do a reset when the physical scope has changed
      /// </summary>
      void NewPhysicalScopeConnected();

      /// <summary>
      /// Called to optionally resume collecting after the probes have been reconnected in their original configuration.
      /// </summary>
      void OptionallyResumeCollectingAfterProbesReconnectedInOriginalConfiguration();

      /// <summary>
      /// Describes how the tool reacts if a probe change occurs during capturing.
      /// </summary>
      ProbeChangeDuringCaptureHandling ProbeChangeDuringCaptureHandling { get; }

      /// <summary>
      /// The Active Scope to use.
      /// </summary>
      IConverter ActiveScope { set; }

      /// <summary>
      /// The property to use for the virtual scope; this way it can be shared
      /// between the modules if and when required.
      /// </summary>
      Property<IConverter> VirtualScopeProperty { get; set; }

      /// <summary>
      /// The virtual scope converter
      /// </summary>
      IConverter VirtualScope { get; }

      /// <summary>
      /// Is <c>Signal</c> supported?
      /// </summary>
      bool SignalSupported { get; }

      /// <summary>
      /// The signal to use.
      /// </summary>
      Signal Signal { get; set; }

      /// <summary>
      /// Is load and save supported?
      /// </summary>
      bool LoadAndSaveSupported { get; }

      /// <summary>
      /// Is import supported?
      /// </summary>
      bool ImportSupported { get; }

      /// <summary>
      /// To import signals.
      /// </summary>
      void Import(Signal[] l);

      /// <summary>
      /// To import other format files.
      /// </summary>
      /// <param name="filename">The name of the file to import.</param>
      RawFileSupport ImportRawFileData(string filename);

      /// <summary>
      /// Called if the probes have changed during capture.
      /// </summary>
      void StopCollectingAsConnectedProbesHaveChanged();

      /// <summary>
      /// Is signal export supported?
      /// </summary>
      bool SignalExportSupported { get; }

      /// <summary>
      /// To export a signal
      /// </summary>
      Signal[] ExportSignal();

      /// <summary>
      /// Is printing supported?
      /// </summary>
      bool PrintingSupported { get; }

      /// <summary>
      /// Has this plug-in got captured data?
      /// </summary>
      bool HasCapturedData { get; }

      /// <summary>
      /// Is Atfx conversion supported?
      /// </summary>
      bool AtfxConversionSupported { get; }

      /// <summary>
      /// The print document if supported.
      /// </summary>
      HellCatPrintDocument PrintDocument { get; }

      /// <summary>
      /// Loads the object.
      /// </summary>
      void LoadFromBinaryReader(System.IO.BinaryReader binaryReader, Version fileVersion,
         AppendedFileDataReader appendedFileDataReader, string filename, LoadingProgressWindowsRequirements loadingProgressWindowsRequirements);

      /// <summary>
      /// To be called when there have been a successful load, in the main form's load handling, as it affects the probe status.
      /// </summary>
      /// <param name="appendedFileDataReader">The reader for any data appended within PdD-files</param>
      void LoadingComplete(CommandLineParser commandLineParser, AppendedFileDataReader appendedFileDataReader);

      /// <summary>
      /// Saves the object to a BinaryWriter
      /// </summary>
      /// <param name="binaryWriter">Tje BinaryWriter to save the object to</param>
      /// <param name="filesToEmbed">Dictionary with file sin the file system to embed - filename as key and data as byte array as value</param>
      SavePdDataFileResult SaveToBinaryWriter(System.IO.BinaryWriter binaryWriter, System.Collections.Generic.Dictionary<string, Byte[]> filesToEmbed);

      /// <summary>
      /// Is Copy to clip board supported?
      /// </summary>
      bool CopyToClipboardSupported { get; }

      /// <summary>
      /// Has there been captured data on which otherwise only FileExportSupport is supported to export now to the clipboard?
      /// </summary>
      bool HasCopyData { get; }

      /// <summary>
      /// Copies the data to the clipboard.
      /// </summary>
      void CopyToClipboard();

      /// <summary>
      /// How are the supported file export operations such as un-triggered recording start,
      /// interleaved automated file saving and export etc. to be executed?
      /// </summary>
      FileExportSupport FileExportSupport { get; }

      /// <summary>
      /// To do the final parts of setup, for parts requiring graphs etc. that are often not available during the setup.
      /// </summary>
      void PostSetUpFinalize();

      /// <summary>
      /// To handle a key press; if handled, return true, if not return false.
      /// </summary>
      /// <param name="e">The key event argument information.</param>
      /// <returns>true if the key event were handled; false otherwise.</returns>
      bool HandleKeyUp(KeyEventArgs e);

      /// <summary>
      /// Called with new preferences have been selected in the Preferences dialog.
      /// </summary>
      void NewPreferencesAppliedByPreferencesForm();

      /// <summary>
      /// To get the device status with regards to (the probe types it supports) from the HellCat path.
      /// </summary>
      IDeviceProbeStatus[] ChannelProbeStatuses { get; set; }

      /// <summary>
      /// Used to create an "intelligent" error message if the connected probe has wrong characteristics.
      /// </summary>
      /// <param name="channelProbeStatuses">The current probe status of the time base</param>
      /// <returns>The intelligent error message to show, or null if undue to the channel statuses no old error message can be generated.</returns>
      string GetIntelligentProbeErrorMessage(IDeviceProbeStatus[] channelProbeStatuses, string descriptorTitle, IConverter converter);

      /// <summary>
      /// Disengages the use of the virtual scope property subscribers.
      /// This is usually done on the main form during the setup in the subscriber such that other subscribers can take over the property.
      /// </summary>
      void RelinquishAccessToMainFormsVirtualScopeProperty();
   }
}
