/*
 * Publishes the analyser plug-in's events and the properties the host and the rest of the class
 * read. Each of the four events keeps its handlers in a backing delegate field and changes that
 * field with a compare-exchange retry loop, so handlers added or removed at the same time on
 * different threads are not lost. Several properties return fixed capability flags. Others read
 * state held by the partial class (interfaceManager, captureController, analyserDisplay,
 * exportSupport). PrintDocument builds a new document from the display's printables each time it
 * is read.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using MelnoZa.Common;
using MelnoZa.Common.Security;
using NoiseVibrationHarshness.History;
using NoiseVibrationHarshness.Properties;
using Velbebex.Common;
using BrivaVik;
namespace NoiseVibrationHarshness
{
    public partial class VibrationAnalyser : MelnoZa.Common.HellCatPlugIn, IVibrationAnalyserPlugin
    {
        #region Events
        public event PrintPreviewDataEvent OnPrintPreviewData
        {
            // Takes a snapshot of the handler list and builds a new combined list from it.
            // CompareExchange stores the new list only if the field still holds that snapshot, and
            // it always returns the value it found. If another thread changed the field in
            // between, for example from A to A+B, the returned A+B differs from the snapshot A.
            // The loop then combines onto A+B and tries again, so that thread's handler is kept.
            add
            {
                PrintPreviewDataEvent i;
                PrintPreviewDataEvent c = printPreviewDataEvent;
                do
                {
                    i = c;
                    PrintPreviewDataEvent d = (PrintPreviewDataEvent)Delegate.Combine(i, value);
                    c = Interlocked.CompareExchange(ref printPreviewDataEvent, d, i);
                } while (c != i);
            }
            // Uses the same retry loop. Delegate.Remove returns the list unchanged when the
            // handler is not in it, and returns null when the last handler is removed, so the
            // field can go back to null.
            remove
            {
                PrintPreviewDataEvent i;
                PrintPreviewDataEvent c = printPreviewDataEvent;
                do
                {
                    i = c;
                    PrintPreviewDataEvent d = (PrintPreviewDataEvent)Delegate.Remove(i, value);
                    c = Interlocked.CompareExchange(ref printPreviewDataEvent, d, i);
                } while (c != i);
            }
        }
        /// <summary>
        /// Uses the same lock-free add and remove pattern as the print-preview event, here on the
        /// showDetailsEvent field.
        /// </summary>
        public event ShowDetailsEvent OnShowDetails
        {
            add
            {
                ShowDetailsEvent i;
                ShowDetailsEvent c = showDetailsEvent;
                do
                {
                    i = c;
                    ShowDetailsEvent d = (ShowDetailsEvent)Delegate.Combine(i, value);
                    c = Interlocked.CompareExchange(ref showDetailsEvent, d, i);
                } while (c != i);
            }
            remove
            {
                ShowDetailsEvent i;
                ShowDetailsEvent c = showDetailsEvent;
                do
                {
                    i = c;
                    ShowDetailsEvent d = (ShowDetailsEvent)Delegate.Remove(i, value);
                    c = Interlocked.CompareExchange(ref showDetailsEvent, d, i);
                } while (c != i);
            }
        }
        /// <summary>
        /// Uses the same pattern on statusChangedHandlers. Callers subscribe with the standard
        /// EventHandler signature.
        /// </summary>
        public event EventHandler<VehicleCommunicationInterfaceStatusEventArgs> VehicleCommunicationInterfaceStatusChanged
        {
            add
            {
                EventHandler<VehicleCommunicationInterfaceStatusEventArgs> i;
                EventHandler<VehicleCommunicationInterfaceStatusEventArgs> c = statusChangedHandlers;
                do
                {
                    i = c;
                    EventHandler<VehicleCommunicationInterfaceStatusEventArgs> d = (EventHandler<VehicleCommunicationInterfaceStatusEventArgs>)Delegate.Combine(i, value);
                    c = Interlocked.CompareExchange(ref statusChangedHandlers, d, i);
                } while (c != i);
            }
            remove
            {
                EventHandler<VehicleCommunicationInterfaceStatusEventArgs> i;
                EventHandler<VehicleCommunicationInterfaceStatusEventArgs> c = statusChangedHandlers;
                do
                {
                    i = c;
                    EventHandler<VehicleCommunicationInterfaceStatusEventArgs> d =
                        (EventHandler<VehicleCommunicationInterfaceStatusEventArgs>)Delegate.Remove(i, value);
                    c = Interlocked.CompareExchange(ref statusChangedHandlers, d, i);
                } while (c != i);
            }
        }
        /// <summary>
        /// Uses the same pattern on printDataEvent.
        /// </summary>
        public event PrintDataEvent OnPrintData
        {
            add
            {
                PrintDataEvent i;
                PrintDataEvent c = printDataEvent;
                do
                {
                    i = c;
                    PrintDataEvent d = (PrintDataEvent)Delegate.Combine(i, value);
                    c = Interlocked.CompareExchange(ref printDataEvent, d, i);
                } while (c != i);
            }
            remove
            {
                PrintDataEvent i;
                PrintDataEvent c = printDataEvent;
                do
                {
                    i = c;
                    PrintDataEvent d = (PrintDataEvent)Delegate.Remove(i, value);
                    c = Interlocked.CompareExchange(ref printDataEvent, d, i);
                } while (c != i);
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Static and backed by a static field, so every instance sees the same array. The private
        /// setter lets only this class replace it.
        /// </summary>
        public static Velbebex.Interfaces.DalDefinitions.VelbebexConnectProbe?[] BncPlusProbesSupportedForStrobeRpmDetection
        {
            get { return bncPlusProbes; }
            private set { bncPlusProbes = value; }
        }
        /// <summary>
        /// Static like the probe list. It returns whatever maximumGears currently holds.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public static int MaximumNumberOfGearsSupported
        {
            get { return maximumGears; }
            private set { maximumGears = value; }
        }
        [Obsolete("Use IOemFeatures.UseAdvancedPowertrainEditor from the service provider.")]
        public static bool UseAdvancedPowertrainEditor
        {
            get
            {
                // Runs the feature lookup on every read, so a change to the feature takes effect
                // on the next access without anything being cached here.
                bool val = FeaturesLookup.GetInstance().GetFeature<bool>(
                    @"HellCat.Common.Security.Features.UseAdvancedPowertrainEditor", false
                );

                return (val == false);
            }
        }
        /// <summary>
        /// The plug-in is itself the control the host shows, so this returns the instance.
        /// </summary>
        public override Control Control
        {
            get { return this; }
        }
        /// <summary>
        /// Together with the next three overrides and AtfxConversionSupported, this tells the host
        /// which operations the plug-in offers; each returns a constant true.
        /// </summary>
        public override bool ActiveScopePropertySupported
        {
            get { return true; }
        }
        public override bool LoadAndSaveSupported
        {
            get { return true; }
        }
        public override bool PrintingSupported
        {
            get { return true; }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool RecordedDataOriginatedWithAFileLoadOperation
        {
            // Reads and writes the isRunning field, so setting this property changes isRunning for
            // every other member of the class that reads it.
            get { return isRunning; }
            set { isRunning = value; }
        }
        public override bool HasCapturedData
        {
            // Returns true exactly when FirstSparseValueOrDefault over the recorded signals finds
            // a non-null value.
            get { return (interfaceManager.SignalHistory.Signals.FirstSparseValueOrDefault() == null) == false; }
        }
        public SignalHistory SignalHistory
        {
            // The null-conditional returns null, rather than throwing, when interfaceManager has
            // not been set.
            get { return interfaceManager?.SignalHistory; }
        }
        public override ToolStripMenuItem[] HelpItems
        {
            get
            {
                // A new one-item array and menu item are created on every read. Clicking the item
                // calls OnHelpClick.
                ToolStripMenuItem[] items =
                [
                    new ToolStripMenuItem(
                        Resources.Options_Menu_Show_Help,
                        null,
                        OnHelpClick
                    )
                    {
                        ShortcutKeyDisplayString = @"F1" // Not an actual shortcut...just help the user.
                    }
                ];
                return items;
            }
        }
        public bool DeviceIsConnected
        {
            get
            {
                // Returns false when no scope device is attached, instead of dereferencing null.
                return
                    (captureController.ScopeDevice != null)
                        ? captureController.ScopeDevice.IsConnected
                        : false;
            }
        }
        public override FileExportSupport FileExportSupport
        {
            get { return exportSupport; }
        }

        /// <summary>
        /// Gets the device name of the tach controller.
        /// </summary>
        public string TachControllerName
        {
            // Calls GetTachController on every read and returns that controller's DeviceName.
            get { return GetTachController().DeviceName; }
        }
        public override bool AtfxConversionSupported
        {
            get { return true; }
        }
        public override HellCatPrintDocument PrintDocument
        {
            get
            {
                // Builds a fresh document on every read. The report, the channel info and the
                // presenter are added in that order, and any that are null are skipped, so the
                // document can end up with no printables.
                VibrationPrintDocument document = new VibrationPrintDocument();

                IPrintable printable = analyserDisplay.GetPrintableReport();
                if (printable != null)
                {
                    document.AddPrintable(printable);
                }

                printable = analyserDisplay.GetChannelInfoPrintable();
                if (printable != null)
                {
                    document.AddPrintable(printable);
                }

                // The presenter is added as an IPrintable, so its type must convert to IPrintable
                // for this assignment to compile.
                printable = (analyserDisplay.GetPresenter() == null ? null : analyserDisplay.GetPresenter());
                if (printable != null)
                {
                    document.AddPrintable(printable);
                }

                return document;
            }
        }
        #endregion
    }
}
