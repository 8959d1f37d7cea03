using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Velbebex;
using Velbebex.Collections.Generic;
using Velbebex.Common;
using Velbebex.Common.Controls;
using Velbebex.Common.Dal.DeviceProbes;
using Velbebex.Devices;
using Velbebex.Interfaces;
using Velbebex.Interfaces.DalDefinitions.Probes;
using QuavoRix;
using BrivaVik.Signals;
using MelnoZa.Common.Audio;
using Velbebex.Interfaces.Resources;

namespace MelnoZa.Common
{
    // NOTE: NEVER inplement Dispose in this class because the explicitly
    //       inplemented Dispose declared in the inherited UserControl 
    //       would never call this and as a result no member objects would ever
    //       get deleted
    public partial class HellCatPlugIn: UserControl, IHellCatPlugIn
    {
        /// <summary>
        /// Read once per process from the resources, then used as a format string by
        /// GetIntelligentProbeErrorMessage.
        /// </summary>
        private static readonly string IntelligentProbeGenericErrorFormat = (MelnoZa.Common.Properties.Resources.IntelligentProbeGenericError);

        /// <summary>
        /// One static instance is shared by every plugin that does not override FileExportSupport.
        /// Changes made to it through one plugin are seen by all of them.
        /// </summary>
        private static readonly FileExportSupport SfileExportSupport = new FileExportSupport();

        #region Constructor

        /// <summary>
        /// initilises a new plugin
        /// </summary>
        /// <param name="virtualScopeProperty">
        ///     Res from this may be null to indicate a virtual scope is not required.  Only 
        ///     really useful for plugins like the FFT one which might need be statically compiled into the main
        ///     app but which only work in "data from file" mode anyway so why drag a virtual scope around that
        ///     will be unused
        /// </param>
        protected HellCatPlugIn( IHellCatPlugInDescriptor descriptor, Property<IConverter >  virtualScopeProperty )
        {
            // Held readonly for the plugin's lifetime. Descriptor returns it unless a descendant
            // overrides the property.
            this.descriptor = descriptor;
            // May be null when the plugin needs no virtual scope. VirtualScope then reads as null.
            VirtualScopeProperty = virtualScopeProperty;
        }

        #endregion

        #region Implementation

        /// <summary>
        /// raised when a message should be shown by the application e.g. in the status bar
        /// </summary>
        public event EventHandler<MessageEventArgs> Message;

        /// <summary>
        /// provide a wrapper for VirtualScope property so it can be used at design time.  Otherwise VS tries to serialise
        /// the underlying generic Property type as if it was the HellCatPlugIn type - one solution is to set this to null at
        /// design time - but then it won't show in the designer.
        /// </summary>
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public Property<IConverter > VirtualScopeProperty { get; set; }

        /// <summary>
        /// 
        ///     Returns the static plugin descriptor. For details see comments on IHellCatPlugIn interface.
        /// 
        /// </summary>
        public virtual IHellCatPlugInDescriptor Descriptor
        {
            get
            {
                return descriptor;
            }
        }
        private readonly IHellCatPlugInDescriptor descriptor;

        private ToolStripMenuItem menuItem;

        /// <summary>
        /// the menu item that hsould be dispalyed by the application for this plugin
        /// </summary>
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
        public virtual ToolStripMenuItem Menu
        {
            get
            {
                return menuItem;
            }
            protected set
            {
                menuItem = value;
            }
        }

        /// <summary>
        /// any extra menu items used for displaying help links
        /// </summary>
        public virtual ToolStripMenuItem[] HelpItems
        {
            get
            {
                // The default is null, not an empty array, so callers must check for null before
                // enumerating.
                return null;
            }
        }

        /// <summary>
        /// The underlying connected IConverter that this plugin will used to make measurements with.  This userControls
        /// control DeviceProbes if the plugin wants and also the PoD converter that is being used to do main app
        /// scope measurements to do things like calibration
        /// </summary>
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public virtual IConverter VirtualScope
        {
            get
            {
                // A null VirtualScopeProperty reads as no virtual scope. VirtualScopeInUse and
                // NoVirtualScopeInUse rely on this.
                return VirtualScopeProperty?.Value;
            }
            set
            {
                // When both VirtualScopeProperty and value are null, the set does nothing. So
                // DisconnectVirtualScope after RelinquishAccessToMainFormsVirtualScopeProperty
                // leaves everything unchanged.
                if ( VirtualScopeProperty != null || value != null )
                {
                    VirtualScopeProperty.Value = value;
                }
            }
        }

        /// <summary>
        /// if true then the plugin can be left running while a different instrement is activcated (i.e. it can 
        /// provide an implementation of the ActiveScope property
        /// </summary>
        public virtual bool ActiveScopePropertySupported
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// 
        ///     Ignored if Plugin is integrated in existing application.
        /// 
        /// 
        ///     If the plugin is configurable then this is the application active 
        ///     IConverter used to supply the UI with configuration information and retrieve
        ///     current configuration settings.
        /// 
        /// </summary>
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
        public virtual IConverter ActiveScope
        {
            set
            {
            }
        }

        /// <summary>
        /// true if this plugin has data and can provide it via the signal property
        /// </summary>
        public virtual bool SignalSupported
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// 
        ///     Property used to access the raw scope Signal captured by the PlugIn.
        /// 
        /// 
        ///     Set will update the GUI to reflect the status of the scope Signal.
        /// 
        /// </summary>
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
        public virtual Signal Signal
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        /// <summary>
        /// tru eif generic import Signals" menu item should be enabled
        /// </summary>
        public virtual bool ImportSupported
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// tru eif generic export Signal to atfx code should be activated
        /// </summary>
        public virtual bool SignalExportSupported
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// 
        ///     Indicates whether the PlugIn supports the LoadFromBinaryReader() and 
        ///     SaveToBinaryWriter() methods.
        /// 
        /// 
        ///     If true, then the main app can safely use these two methods.  Also, when true,
        ///     the Open() and Save() methods should be overridden to provide this functionality.
        /// 
        /// </summary>
        public virtual bool LoadAndSaveSupported
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// is printing supported
        /// </summary>
        public virtual bool PrintingSupported
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// has this plugin got data to print
        /// </summary>
        public virtual bool HasCapturedData
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// 
        ///     Indicates whether the plugin supports ATFX conversion.
        /// 
        /// 
        ///     If this property returns true then an ATFX converter MUST be supplied.
        /// 
        /// 
        ///     This property is used by the main app to determine weather or not
        ///     the ATFX...Properties button should be enabled.
        /// 
        /// </summary>
        public virtual bool AtfxConversionSupported
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// 
        ///     A printable description of the data in the control.
        /// 
        /// </summary>
        public virtual HellCatPrintDocument PrintDocument
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Supports Edit menu Copy item
        /// </summary>
        public virtual bool CopyToClipboardSupported
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Indicates which file exports we know how to do
        /// </summary>
        public virtual FileExportSupport FileExportSupport => SfileExportSupport;

        /// <summary>
        /// Has additional date to copy
        /// </summary>
        public virtual bool HasCopyData
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Eight slots, all null at first. Passing this array unchanged to
        /// GetIntelligentProbeErrorMessage returns the empty string.
        /// </summary>
        private IDeviceProbeStatus[ ] channelProbeStatuses = new IDeviceProbeStatus[ 8 ];

        /// <summary>
        /// these are the cached details of the smart probes connected to the plugin's converter.
        /// </summary>
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public virtual IDeviceProbeStatus[ ] ChannelProbeStatuses
        {
            get { return channelProbeStatuses; }
            set { channelProbeStatuses = value; }
        }

        /// <summary>
        /// this carries information about the PlugIn's capabilities regarding probes being changed while 
        /// collecting/processing data
        /// </summary>
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public ProbeChangeDuringCaptureHandling ProbeChangeDuringCaptureHandling => probeChangeDuringCaptureHandling;

        private readonly ProbeChangeDuringCaptureHandling probeChangeDuringCaptureHandling = new ProbeChangeDuringCaptureHandling();

        /// <summary>
        /// is all data that can be displayed or exported source from a loaded data file or has the plugin been running on a converter?
        /// </summary>
        public virtual bool IsDataFromFile => false;

        /// <summary>
        /// true if this plugin has a virtual scope
        /// </summary>
        public bool VirtualScopeInUse => VirtualScope != null;

        /// <summary>
        /// true if this plugin has no virtual scope
        /// </summary>
        public bool NoVirtualScopeInUse => VirtualScope == null;

        /// <summary>
        /// This describes which of the available intelligent probes may be used on each channel where it could 
        /// make sense to impose this
        /// </summary>
        protected AllowedIntelligentProbes AllowedIntelligentProbes { get; set; }

        /// <summary>
        ///     Initialises the plugin with the intental that it should be 
        ///     integrated into the existing main app
        /// </summary>
        public virtual bool InitMethod()
        {
            return true;
        }

        /// <summary>
        /// called if a long running operation needs to be abort unconditonally i.e. app exiting, 
        /// post collection task running forever etc
        /// </summary>
        public virtual void Abort()
        {
        }

        /// <summary>
        /// descendents can override this to support import of Signals from atfx, csv etc into the collection/display
        /// </summary>
        /// <param name="l"></param>
        public virtual void Import( Signal[ ] l )
        {
            // The default throws. Callers are expected to check ImportSupported, which is false
            // here, before calling.
            throw new NotSupportedException();
        }

        /// <summary>
        /// give descendents the opportunity to load data
        /// </summary>
        public virtual RawFileSupport ImportRawFileData( string filename )
        {
            return RawFileSupport.NotSupported;
        }

        /// <summary>
        /// descendents can override this to support export of Signals to atfx, csv etc into the collection/display
        /// </summary>
        public virtual Signal[ ] ExportSignal()
        {
            // The default throws. SignalExportSupported is false here, so descendants overriding
            // one should override both.
            throw new NotSupportedException();
        }

        /// <summary>
        /// the control the app shows for this plugin
        /// </summary>
        public virtual Control Control => this;

        /// <summary>
        /// called by the app once a file has been loaded and the plugin has its data
        /// </summary>
        public virtual void LoadingComplete( CommandLineParser commandLineParser , AppendedFileDataReader appendedFileDataReader )
        {
        }

        /// <summary>
        /// called bye the app to load settngs whicha are dependent on the running app
        /// </summary>
        public virtual void LoadFromBinaryReader(
            BinaryReader binaryReader ,
            Version fileVersion ,
            AppendedFileDataReader appendedFileDataReader ,
            string filename ,
            LoadingProgressWindowsRequirements loadingProgressWindowsRequirements
            )
        {
            // The default throws, matching LoadAndSaveSupported returning false. A descendant that
            // enables loading must override this.
            throw new NotSupportedException();
        }

        /// <summary>
        /// called by app to allow settings saving to a pd file
        /// </summary>
        public virtual SavePdDataFileResult SaveToBinaryWriter(
            BinaryWriter binaryWriter ,
            Dictionary<string , byte []> filesToEmbed
            )
        {
            // The default throws, matching LoadAndSaveSupported returning false. A descendant that
            // enables saving must override this.
            throw new NotSupportedException();
        }

        /// <summary>
        /// external request to copy stuff e.g. image to clipboard
        /// </summary>
        public virtual void CopyToClipboard()
        {
            // The default throws, matching CopyToClipboardSupported returning false.
            throw new NotSupportedException();
        }

        /// <summary>
        /// called when probes have been connected or disconnected from the scope while the
        /// application was not looking.
        /// </summary>
        public virtual void PhysicallyAttachedScopesProbesChanged()
        {
        }

        /// <summary>
        /// called after SetUp has been called by the parent app.  The plugin should prepare for data collection 
        /// (but urgent) - and not any intensive stuff that wouldbe better occuring in the background
        /// </summary>
        public virtual void PostSetUpFinalize()
        {
            // The base method only writes this trace entry. An override that does not call
            // base.PostSetUpFinalize() drops it.
            Tracer.WriteInfo( "" , "" , true , false , "Project" , "disabled" , 0 );
        }

        /// <summary>
        /// optionsally return any message that may be needed for the user when there are 
        /// issues with the smart probes being attempted to be used
        /// </summary>
        /// <param name="channelProbeStatuses">the probe statuses</param>
        /// <param name="descriptorTitle">name of this app</param>
        /// <param name="converter">converter being used if we need to calibrate etc</param>
        /// <returns></returns>
        public virtual string GetIntelligentProbeErrorMessage(
            IDeviceProbeStatus[] channelProbeStatuses , 
            string descriptorTitle,
            IConverter converter
            )
        {
            // the default return value is nothing meaning all is well.
            string message = string.Empty;

            // A null array, or one holding only null entries, means no probe information is
            // available. The result is the empty string, and no allowed-probe check or calibration
            // is done.
            if (
                channelProbeStatuses == null || channelProbeStatuses.All( d => d == null )
            )
            {
                return message;
            }

            // With no allowed-probe rules, any connected probe yields the generic error plus the
            // disconnect hint. If every non-null probe is disconnected this branch is skipped, and
            // the method returns the empty string.
            if (
                AllowedIntelligentProbes == null && 
                channelProbeStatuses.Any( d => d != null && d.IsConnected )
            )
            {
                // The resource format string is filled with descriptorTitle as its only argument,
                // using the current culture.
                string error = string.Format(
                    CultureInfo.CurrentCulture, 
                    IntelligentProbeGenericErrorFormat,
                    descriptorTitle
                    );

                string hint = MelnoZa.Common.Properties.Resources.PleaseDisconnectAllSmartProbes;

                return error + Environment.NewLine + hint;
            }

            // check the cached probes against those allowed on each channel: allowed probes are
            // calibrated, the others are reported in the returned message
            IAppResourceProvider resourceProvider = SimpleIoC.Current.Resolve< IAppResourceProvider >();

            // Reset before the per-probe checks. From here on message only grows by the separator
            // and the unsupported-probe lines.
            message = string.Empty;

            // Past the check above, a null AllowedIntelligentProbes means no probe is connected,
            // so skipping the loop still returns the empty string.
            if ( AllowedIntelligentProbes != null )
            {
                // Only non-null, connected entries are checked. Disconnected probes are neither
                // calibrated nor reported.
                foreach ( IDeviceProbeStatus d in channelProbeStatuses
                    .WhereNotNull()
                    .Where( p => p.IsConnected )
                    )
                {
                    // Permission is decided per channel from the probe's name. Allowed probes are
                    // calibrated, and the rest are added to the message.
                    bool allowed = AllowedIntelligentProbes.ProbeAllowedForChannel( d.Channel , d.ProbeName );

                    // The channel name is used both in the calibration warning and in the
                    // unsupported-probe line.
                    string channelName = ChannelIndexesNamesAndNumbers.GetChannelName(new ScopeChannelIndex(d.Channel));
                    
                    if ( allowed )
                    {
                        // Calibration is retried until it no longer fails. Each failure shows a
                        // modal warning and then calibrates the same channel again. A result
                        // counts as a failure only when it lies strictly between
                        // CalibrationCompleted and CalibrationProcessResultCount.
                        // CalibrationCompleted itself, anything below it, and anything at or above
                        // the count all end the loop.
                        while ( true )
                        {
                            // With a null converter the result is null, so calibrationFailed is
                            // false and the loop breaks at once. No calibration is attempted and
                            // no warning is shown.
                            CalibrationProcessResult? calibration = converter?.CalibrateChannel ( d.Channel );

                            bool calibrationFailed =
                                calibration.HasValue && 
                                calibration > CalibrationProcessResult.CalibrationCompleted && 
                                calibration < CalibrationProcessResult.CalibrationProcessResultCount;

                            if ( !calibrationFailed )
                            {
                                break;
                            }

                            // The box is owned by this control and blocks until the user presses
                            // OK. The next pass of the while loop then repeats the calibration.
                            MessageBox.Show (
                                this ,
                                string.Format(
                                    CultureInfo.CurrentCulture ,
                                    resourceProvider.GetStringWithDefault (
                                        ResourceBundles.Application ,
                                        "UnsupportedSmartProbeNotCalibratedMessage" ,
                                        "The use of ’{0}’ with ’{1}’ is not supported in this application.  The tool has been disabled.  Please restart the application after disconnecting the probe" 
                                        ) ,
                                    channelName ,
                                    resourceProvider.GetString (
                                        ResourceBundles.Application ,
                                        "ApplicationTitle" ,
                                        true 
                                        )
                                    ) 
                                , Application.ProductName , MessageBoxButtons.OK ,
                                MessageBoxIcon.Warning
                                ) ;
                        }
                    }
                    else
                    {
                        // The separator is added only while message is still blank. It therefore
                        // comes once, before the first unsupported-probe line, and never between
                        // lines.
                        if ( String.IsNullOrWhiteSpace( message ) )
                        {
                            message += AppResources.GetString("IntelligentProbeErrorSeparator" , true , false);
                        }

                        string allowedProbes = AllowedIntelligentProbes.GetAllowedProbeListAsDisplayString( 
                            new ScopeChannelIndex( d.Channel ) ,
                            resourceProvider
                            );
                        
                        // Each unsupported probe adds one line: the label, the channel name, then
                        // the probes allowed on that channel, ending with a newline. Two bad
                        // channels give two lines after the single separator.
                        message = message + 
                                    $"{AppResources.GetString("UnsupportedSmartProbe" , true , false)} {channelName}: {allowedProbes}" + 
                                    Environment.NewLine;
                    }
                }
            }

            return message;
        }

        /// <summary>
        /// called by main app to check that the key messages for ths userc ontrol should be suppressed by the main app.  For
        /// example to allow it to get passed to an edit control in a plugins datagrid
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public virtual bool HandleKeyUp( KeyEventArgs e )
        {
            // By default the flag already set on the event args is returned, so this plugin adds
            // no suppression of its own.
            return e.Handled;
        }

        /// <summary>
        ///    Called after this class is fully connected to a physical scope.
        /// </summary>
        public virtual void NewPhysicalScopeConnected()
        {
        }

        /// <summary>
        ///    Called after new preferences have been applied by the preferences form.
        /// </summary>
        public virtual void NewPreferencesAppliedByPreferencesForm()
        {
        }

        /// <summary>
        /// we are using an interface so lets make a Helper DisconnectVirtualScope method so there are not casts all over the show 
        /// </summary>
        public void DisconnectVirtualScope()
        {
            // This goes through the VirtualScope setter, so it only clears the value held in
            // VirtualScopeProperty. The property object itself stays attached.
            VirtualScope = null;
        }

        /// <summary>
        /// sets the VirtualScopeProperty to null to show the plugin no longer uses its parent's virtual scope
        /// </summary>
        public virtual void RelinquishAccessToMainFormsVirtualScopeProperty()
        {
            // After this the VirtualScope getter returns null and VirtualScopeInUse is false.
            // Setting VirtualScope to null is then a no-op.
            VirtualScopeProperty = null;
        }

        /// <summary>
        /// suspends the current PlugIns operations
        /// </summary>
        public virtual void StopCollectingAsConnectedProbesHaveChanged()
        {
        }

        /// <summary>
        /// restart this plugin if it was collecting data as it was suspended by the app when probes changed
        /// </summary>
        public virtual void OptionallyResumeCollectingAfterProbesReconnectedInOriginalConfiguration()
        {
        }

        /// <summary>
        /// options have changed - descendents can override this to update things as appropriate
        /// </summary>
        /// <param name="args"></param>
        protected virtual void OnOptionsChange( EventArgs args )
        {
        }

        /// <summary>
        /// displays an small amount of text in the status bar
        /// </summary>
        /// <param name="message"></param>
        protected void ShowMessageOnApplicationsStatusBar( string message )
        {
            OnMessage( this , new MessageEventArgs( message ) );
        }

        /// <summary>
        /// call this method when a message should be sent - e.g. display something in the status bar
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        protected virtual void OnMessage( object sender , MessageEventArgs args )
        {
            // Exceptions from subscribers are swallowed so that raising a status message never
            // propagates into the plugin. Handlers after the one that threw are not invoked,
            // because a multicast delegate stops at the first exception.
            try
            {
                // With no subscribers the message is dropped without any error.
                if ( Message == null )
                {
                    return;
                }

                Message( sender , args );
            }
            catch ( Exception )
            {
            }
        }
        #endregion
    }
}
