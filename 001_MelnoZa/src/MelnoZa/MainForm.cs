/*
 * Main window that ties preferences, culture, plug-ins, scope devices and the data file format
 * together at start-up, then lets one active plug-in work against either a connected device or a
 * converter set as a virtual scope. The constructor runs a fixed sequence: culture from
 * preferences, designer controls, libraries and plug-in discovery, device licensing and event
 * subscription, then command-line work such as loading a plug-in or an options file. Saving writes
 * a header, settings and plug-in data onto one BinaryWriter, and appended files follow only when
 * the plug-in reports success. Preferences are shared state, read by the culture, last-directory
 * and stored-value helpers. Drag-enter decides which dropped files the form will accept.
 */
using QuavoRix;
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Saving;
using Velbebex.Devices;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace MelnoZa
{
    public partial class MainForm : Form, IFileSavable
    {
        #region Constants and Statics

        private const string HelpGuideFileName = "PT-012352-DO-7-DO336_GarraRio_4225A_and_4425A_Safety_Guide_(Velbebex)_Online_only.pdf";
        /// <summary>
        /// Both filters use the dialog syntax of a description, a pipe, then the wildcard pattern,
        /// so the open and save dialogs list only files with this one extension.
        /// </summary>
        private const string OpenDataFilter = "Test data (*.pddata)|*.pddata";
        private const string SaveDataFilter = "Test data (*.pddata)|*.pddata";
        private const string FileSettingsKey = "FileSettings";
        private const string FileVersionKey = "FileVersion";

        /// <summary>
        /// These format strings are static, so one parsed copy is shared by every instance of the
        /// form.
        /// </summary>
        private static readonly CompositeFormat ErrorMessageFormat;
        private static readonly CompositeFormat ExportFormat;
        private static readonly CompositeFormat ReadyFormat;
        private static readonly CompositeFormat ErrorFormat;
        private static readonly CompositeFormat DeviceFormat;
        private static readonly CompositeFormat ConnectFormat;
        private static readonly CompositeFormat DisconnectFormat;
        private static readonly CompositeFormat ConversionFormat;

        /// <summary>
        /// Static backing flag for PreventInitialFormActivation, so its value is shared by every
        /// form instance and is read by CreateParams when a window handle is created.
        /// </summary>
        private static bool IsDemoMode;

        #endregion

        #region Fields

        private readonly string ApplicationTitleSuffix;
        private readonly string DialogTitle;
        private readonly string CopyrightText;
        /// <summary>
        /// Declared with new, it hides the inherited CompanyName property, so code inside this
        /// class that names CompanyName reads this localized string.
        /// </summary>
        private new readonly string CompanyName;
        private readonly string ExportDialogTitle;

        /// <summary>
        /// Common preferences for all HellCat applications
        /// </summary>
        private readonly Preferences preferences;

        /// <summary>
        /// Holding one delegate instance means the handler can be removed from an event with the
        /// same object it was added with.
        /// </summary>
        private readonly EventHandler<MessageEventArgs> messageHandler;
        private readonly FormStatePersister plugInHost;
        private readonly string productVersion;
        private readonly string SavedValue;
        private readonly Version DefaultVersion;
        private string vehicleLibraryPath;
        private string TitlePrefix;
        /// <summary>
        /// The single active plug-in; saving throws while it is null, and drag-enter accepts import
        /// files only when it is set.
        /// </summary>
        private IHellCatPlugIn plugIn;
        private string LastLoadedFile;
        private bool LoadCancelled;
        private bool isClosing;
        private Version LoadedVersion;
        /// <summary>
        /// Assigned only when the command line names a file to load, so the conversion check
        /// reports false whenever no file was given.
        /// </summary>
        private CommandLineParser commandLine;
        private IntelligentProbeErrorMessage probeErrorMessage;
        /// <summary>
        /// Backing field of VirtualScope; null means the plug-in works against the device from the
        /// scope device manager instead.
        /// </summary>
        private IConverter converter;
        /// <summary>
        /// Wraps the virtual-scope getter and setter in one object, which GetActiveScopeProperty
        /// hands out.
        /// </summary>
        private readonly Property<IConverter> activeScopeProperty;

        #endregion

        #region Controls and Components

        private IContainer components;
        private OpenFileDialog OpenDialog;
        private SaveFileDialog SaveDialog;
        private StatusStrip StatusBar;
        private ToolStripStatusLabel statusLabel;
        private ToolStripProgressBar progressBar;
        private MenuStrip MainMenu;
        private ToolStripMenuItem FileMenu;
        private ToolStripMenuItem FileNewItem;
        private ToolStripMenuItem FileOpenItem;
        private ToolStripSeparator FileSeparatorOne;
        private ToolStripMenuItem FileSaveItem;
        private ToolStripMenuItem FileSaveAsItem;
        private ToolStripSeparator FileSeparatorTwo;
        private ToolStripMenuItem FileCloseItem;
        private ToolStripMenuItem FileExitItem;
        private ToolStripSeparator FileSeparatorThree;
        private ToolStripMenuItem ViewMenuItem;
        private ToolStripMenuItem ViewZoomItem;
        private ToolStripMenuItem ToolsMenu;
        private ToolStripMenuItem DeviceMenu;
        private ToolStripMenuItem DeviceConnectItem;
        private ToolStripMenuItem DeviceSettingsMenu;
        private ToolStripMenuItem HelpMenu;
        private ToolStripMenuItem HelpAboutItem;
        private ToolStripSeparator HelpSeparator;
        private ToolStripMenuItem ScopeSettingsItem;
        private ToolStripPanel TopToolStripPanel;
        private ToolStripPanel BottomToolStripPanel;
        private ToolStripPanel LeftToolStripPanel;
        private ToolStripPanel RightToolStripPanel;
        private ToolStripContentPanel ContentPanel;
        private TableLayoutPanel LayoutPanel;
        private Panel ScopePanel;
        private ToolStripMenuItem ToolsSubItem;
        private ToolStripStatusLabel TimeLabel;
        private ToolStripStatusLabel VoltageLabel;
        private SaveFileDialog ExportDialog;
        private ToolStripStatusLabel DeviceLabel;
        private ToolStripStatusLabel ConnectionLabel;
        private ToolStripMenuItem HelpSeparatorItem;
        private ToolStripMenuItem HelpUpdateItem;

        #endregion

        #region Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="MainForm"/> class.
        /// </summary>
        /// <param name="commandLineParser">The command line parser.</param>
        public MainForm(CommandLineParser commandLineParser)
        {
            ApplicationTitleSuffix = MelnoZa.Properties.Resources.LocalizedString030();
            DialogTitle = MelnoZa.Properties.Resources.LocalizedString052();
            CopyrightText = MelnoZa.Properties.Resources.LocalizedString061();
            CompanyName = MelnoZa.Properties.Resources.LocalizedString040();
            ExportDialogTitle = MelnoZa.Properties.Resources.LocalizedString033();
            // Version parses a resource string here, so a string that is not a valid version makes
            // the constructor throw.
            DefaultVersion = new Version(StringResources.GetString(37351));
            TitlePrefix = MelnoZa.Properties.Resources.LocalizedString003();
            if (!string.IsNullOrEmpty(commandLineParser.FilenameForLoading))
            {
                commandLine = commandLineParser;
            }

            DiagnosticLog.Initialize();

            // Initialise the stored FileVersion - we need it way back in the constructor when we don't have a file open yet
            LoadedVersion = new Version(DefaultVersion.ToString());
            // Must be assigned before the culture lines below, because LanguagePreference reads
            // from this field and would fail on null.
            preferences = Preferences.Instance;

            // The process-wide defaults cover threads created later; the current UI thread already
            // exists, so its UI culture is set separately.
            CultureInfo.DefaultThreadCurrentCulture = LanguagePreference;
            CultureInfo.DefaultThreadCurrentUICulture = LanguagePreference;

            Thread.CurrentThread.CurrentUICulture = this.LanguagePreference;
            HellCatHelp.Filename = HelpFiles.GetHelpFilePath();

            activeScopeProperty = new Property<IConverter>(GetVirtualScope, SetVirtualScope);

            // Call InitializeComponent
            InitializeComponent();

            // The designer's rows are removed, so the panel starts with no rows and no row styles.
            LayoutPanel.RowCount = 0;
            LayoutPanel.RowStyles.Clear();

            Icon = Velbebex.Common.AppResources.GetIcon(StringResources.GetString(37382));
            plugInHost = new FormStatePersister(this, preferences);

            messageHandler = new EventHandler<MessageEventArgs>(OnMessageReceived);
            LoadVehicleLibrary();

            LoadVinLibrary();
            // Plug-ins are searched for in the executable's directory before the plug-in buttons
            // and menus are built from what was found.
            PlugInLoader.FindPlugIns(Velbebex.Common.Preferences.ApplicationPaths.ExecutableDirectory);

            Velbebex.Common.Tracer.WriteInfo(StringResources.GetString(37456), "", true, false, StringResources.GetString(37255), StringResources.GetString(37261));
            BuildPluginButtons();

            // Common options are loaded before the menu plug-in runs and before the plug-in menu
            // is rebuilt.
            preferences.LoadCommonOptions();
            Velbebex.Common.Tracer.WriteInfo(StringResources.GetString(37296), "", true, false, StringResources.GetString(37255), StringResources.GetString(37261));

            RunMenuPlugIn();
            Velbebex.Common.Tracer.WriteInfo(StringResources.GetString(37359), "", true, false, StringResources.GetString(37255), StringResources.GetString(37261));

            RebuildPluginMenu();
            Velbebex.Common.Tracer.WriteInfo(StringResources.GetString(37495), "", true, false, StringResources.GetString(37255), StringResources.GetString(37261));

            // When a conversion was requested on the command line, licence checks, listening for
            // new devices and device event subscriptions are all skipped.
            if (!IsAtfxConversionRequested())
            {
                bool allowedVelbebex3000;
                bool allowedVelbebex4000;
                bool allowedVelbebex4000A;
                // Licence results are copied onto the static device manager before listening is
                // turned on, so the flags are in place before any newly attached device is
                // reported.
                CheckModuleLicenses(out allowedVelbebex3000, out allowedVelbebex4000, out allowedVelbebex4000A);
                ScopeDeviceManager.AllowGarraRio3000 = allowedVelbebex3000;
                ScopeDeviceManager.AllowGarraRio4000 = allowedVelbebex4000;
                ScopeDeviceManager.AllowGarraRio4000A = allowedVelbebex4000A;
                ScopeDeviceManager.ListenForNewDevices = true;
                SubscribeDeviceEvents();
            }

            // Keeps only the text before the first space: a product version of 2.1.0 beta becomes
            // 2.1.0, and a value without spaces is kept whole.
            productVersion = Application.ProductVersion.Split(' ')[0]; // strip suffix
            SavedValue = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
            // One of two resource strings is chosen by whether the process runs as 64-bit, and it
            // is appended to the version shown in the status label.
            string platform = Environment.Is64BitProcess ? StringResources.GetString(37404) : StringResources.GetString(37397);
            VoltageLabel.Text = MelnoZa.Common.Properties.Resources.SoftwareVersion + productVersion + StringResources.GetString(37415) + platform;

            // Logs the plug-in, file and options-file names taken from the command line, each one
            // placed between two resource strings.
            Velbebex.Common.Tracer.WriteInfo(StringResources.GetString(37586) + commandLineParser.PluginName + StringResources.GetString(37584), "", true, false, StringResources.GetString(37255), StringResources.GetString(37261));
            Velbebex.Common.Tracer.WriteInfo(StringResources.GetString(37417) + commandLineParser.FilenameForLoading + StringResources.GetString(37584), "", true, false, StringResources.GetString(37255), StringResources.GetString(37261));
            Velbebex.Common.Tracer.WriteInfo(StringResources.GetString(37621) + commandLineParser.NotesFile + StringResources.GetString(37584), "", true, false, StringResources.GetString(37255), StringResources.GetString(37261));

            // Background work starts before the optional plug-in or options file named on the
            // command line is loaded.
            StartBackgroundWork(commandLineParser);

            if (string.IsNullOrEmpty(commandLineParser.PluginName) == false)
            {
                LoadPlugIn(commandLineParser.PluginName);
            }

            if (!string.IsNullOrEmpty(commandLineParser.NotesFile))
            {
                LoadOptionsFromFile(commandLineParser.NotesFile);
            }

            // In conversion mode the window is kept hidden, so the run shows no interactive form.
            if (IsAtfxConversionRequested())
            {
                this.KeepHidden();
            }
        }

        /// <summary>
        /// Static, so setting it affects every MainForm; it takes effect only if set before the
        /// handle is created, because CreateParams reads it at that time.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public static bool PreventInitialFormActivation
        {
            get => IsDemoMode;
            set => IsDemoMode = value;
        }

        /// <summary>
        /// Sets the FeedbackText of the component. Used to display
        /// what the component is doing
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string FeedbackText
        {
            // Write-only: assigning it replaces the whole window caption.
            set => Text = value;
        }

        /// <summary>
        /// The getter always returns true, so reading AllowDrop reports that drops are allowed
        /// whatever the designer set.
        /// </summary>
        public override bool AllowDrop => true;

        /// <summary>
        /// Gets or sets the preferred culture for messages.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public CultureInfo LanguagePreference
        {
            get
            {
                var language = preferences.GetValue(StringResources.GetString(39947), (string)null);
                // The stored culture name is used only when it is non-empty and supported; an
                // unset value or an unknown name falls back to the default culture, and each read
                // creates a new CultureInfo.
                if (string.IsNullOrEmpty(language) == false)
                {
                    if (LanguageAndCulture.LanguageSupported(language))
                    {
                        return new CultureInfo(language);
                    }
                }
                return LanguageAndCulture.DefaultCulture;
            }
            set
            {
                // Stores value.Name, so a null value throws; preferences are saved at once on
                // every set.
                preferences.SetValue(StringResources.GetString(39961), value.Name);
                preferences.Save();
            }
        }

        /// <summary>
        /// Gets a value indicating whether [virtual scope in use].
        /// </summary>
        /// <value>
        /// <c>true</c> if [virtual scope in use]; otherwise, <c>false</c>.
        /// </value>
        public bool VirtualScopeInUse => VirtualScope is null == false;

        /// <summary>
        /// Gets a value indicating whether [no virtual scope in use].
        /// </summary>
        /// <value>
        /// <c>true</c> if [no virtual scope in use]; otherwise, <c>false</c>.
        /// </value>
        public bool NoVirtualScopeInUse => VirtualScope is null;

        /// <summary>
        /// Gets or sets the converter used as a virtual scope.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IConverter VirtualScope
        {
            get => converter;

            set
            {
                // Reassigning the current instance returns early; without this check the finally
                // block would dispose the converter that is still in use.
                if (ReferenceEquals(value, converter))
                {
                    return;
                }

                // Holds the replaced converter so the finally block disposes it even if updating
                // the plug-in throws.
                IConverter oldConverter = null;

                try
                {
                    if (converter != null)
                    {
                        oldConverter = converter;
                        converter = null;
                    }

                    converter = value;
                    // Without a plug-in only the field changes; with one, the plug-in's active
                    // scope follows the new value, falling back to the device manager's device
                    // when the virtual scope is cleared, and probe changes are rechecked in both
                    // cases.
                    if (plugIn != null)
                    {
                        if (value == null)
                        {
                            plugIn.ActiveScope = GetActiveDevice();
                            CheckProbeChanges();
                        }
                        else
                        {
                            plugIn.ActiveScope = value;
                            CheckProbeChanges();
                        }
                    }
                }
                finally
                {
                    // The old converter is disposed only after the new one is stored and handed to
                    // the plug-in.
                    oldConverter?.Dispose();
                }
            }
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams baseParams = base.CreateParams;
                // Assignment sets the extended style to the no-activate flag alone, replacing
                // whatever extended style bits the base computed.
                if (PreventInitialFormActivation)
                {
                    baseParams.ExStyle = 0x08000000; // WS_EX_NOACTIVATE
                }

                return baseParams;
            }
        }

        /// <summary>
        /// Static because it only reads the device manager's shared current device; VirtualScope
        /// falls back to it when cleared.
        /// </summary>
        private static IConverter GetActiveDevice()
        {
            return ScopeDeviceManager.Device;
        }

        private Property<IConverter> GetActiveScopeProperty()
        {
            return activeScopeProperty;
        }

        /// <summary>
        /// Returns the most recently used folder, or a default folder under the user's documents.
        /// </summary>
        private string ReadLastDirectory()
        {
            string result = preferences.GetValue(StringResources.GetString(39977));
            // Only an empty string triggers the fallback to a subfolder of the user's documents
            // folder; any other stored value, including a path that no longer exists, is returned
            // as is.
            if (result == string.Empty)
            {
                result = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                                      StringResources.GetString(39994));
            }

            return result;
        }

        /// <summary>
        /// Setter for the most recently used folder
        /// </summary>
        /// <param name="folder">The string that needs to be stored</param>
        private void WriteLastDirectory(string folder)
        {
            // Indexer assignment updates the value in the preferences object only; this method
            // does not call Save.
            preferences[StringResources.GetString(40132)] = folder;
        }

        /// <summary>
        /// Determines whether a data conversion was requested on the command line.
        /// </summary>
        private bool IsAtfxConversionRequested()
        {
            if (commandLine is null == false)
            {
                return commandLine.AtfxConversionRequested;
            }

            return false;
        }

        private string GetStoredValue()
        {
            if (preferences != null)
            {
                string value = preferences.GetValue(StringResources.GetString(40167), (string)null);
                // A stored value that is null, empty or only whitespace falls through to the
                // resource default, as does a null preferences object.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    return value;
                }
            }

            return StringResources.GetString(40472);
        }

        /// <summary>
        /// Determines whether the vehicle identifier was read from the OBD connection.
        /// </summary>
        /// <param name="commonOptions">The common options.</param>
        /// <param name="vehicleId">The using vehicle identifier.</param>
        /// <returns></returns>
        public static bool GetVehicleIdCameFromObd(ICommonOptions commonOptions, string vehicleId)
        {
            // A null identifier is rejected before any option is read, so it never reaches the
            // hash creator.
            if (vehicleId is null)
            {
                // Not safe
                return false;
            }

            // True only when the boolean option is set, the hash option exists, and the stored
            // text equals the identifier's hash; for example a computed hash of -42 must match the
            // stored string -42 exactly.
            bool cameFromOBD = ReadBoolOption(commonOptions, false);
            bool hashFound = TryReadStringOption(commonOptions, out string hashValue);
            cameFromOBD &= hashFound;
            if (cameFromOBD)
            {
                int vehicleHash = VehicleIdHashCreator.CreateHash(vehicleId, true);
                // Invariant formatting keeps the comparison independent of the user's culture,
                // whose negative sign or digits could otherwise differ.
                string vehicleHashString = vehicleHash.ToString(CultureInfo.InvariantCulture);
                cameFromOBD = hashValue == vehicleHashString;
            }

            return cameFromOBD;
        }

        /// <summary>
        /// Returns the full path of directory of which was MRU.
        /// </summary>
        /// <returns></returns>
        public string GetLastDirectory()
        {
            return ReadLastDirectory();
        }

        /// <summary>
        /// Saves the data file to the given path and reports the outcome.
        /// </summary>
        /// <param name="filename">A string containing the filename for the pdDataFile to create.</param>
        public void SavePdDataFile(string filename)
        {
            Velbebex.Common.Tracer.WriteInfo(StringResources.GetString(40795)
                             + filename + StringResources.GetString(40827), "", true, false, StringResources.GetString(39765), StringResources.GetString(34398));

            OnMessageReceived(this, new MessageEventArgs(MelnoZa.Properties.Resources.LocalizedString132()));

            SavePdDataFileResult fileCreationResult;
            // FileMode.Create truncates an existing file, FileShare.None blocks other opens while
            // writing, and the stream is closed before the cancel branch so the file can then be
            // deleted.
            using (var filestream = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.None, 128))
            {
                fileCreationResult = SavePdDataFile(filestream);
            }

            // Only a user cancel removes the partly written file; every other result reaches the
            // final message below.
            if (fileCreationResult == SavePdDataFileResult.UserCancelled)
            {
                DeleteFileQuietly(filename, StringResources.GetString(34348) + filename);
                OnMessageReceived(this, new MessageEventArgs(MelnoZa.Properties.Resources.LocalizedString063()));
                return;
            }

            OnMessageReceived(this, new MessageEventArgs(MelnoZa.Properties.Resources.LocalizedString025()));
        }

        /// <summary>
        /// Writes the whole data file, with its settings and appended files, onto the stream.
        /// </summary>
        /// <param name="stream">An open stream onto which the whole pddata file structure should be recorded.</param>
        /// <returns>A value indicating the result of the operation.</returns>
        public SavePdDataFileResult SavePdDataFile(Stream stream)
        {
            SavePdDataFileResult result;

            // Saving needs a loaded plug-in, because the plug-in writes its own section and
            // decides whether appended files follow.
            if (plugIn == null)
            {
                throw new InvalidOperationException(StringResources.GetString(34650));
            }

            // leaveOpen is true so the caller's stream survives the writer's disposal; the
            // encoding writes no byte-order mark and throws on invalid characters instead of
            // replacing them.
            using (var binaryWriter = new BinaryWriter(stream, new UTF8Encoding(false, true), true))
            {
                // Sections are written in a fixed order that forms the file layout: a
                // length-prefixed header string, a value from IntConstants, the XML payload, the
                // options, the plug-in's data, then any appended files.
                binaryWriter.Write(StringResources.GetString(34583));
                binaryWriter.Write(IntConstants.aif(51));
                WriteXmlPayload(binaryWriter);
                SaveOptions(binaryWriter);

                // The same dictionary goes to the plug-in and then to WriteAppendedFiles, so
                // whatever the plug-in adds is available when the appended files are written.
                var encryptionLookup = new Dictionary<string, byte[]>();
                result = plugIn.SaveToBinaryWriter(binaryWriter, encryptionLookup);

                // Appended files follow only a Success result; on any other result the data ends
                // after the plug-in's section.
                if (result == SavePdDataFileResult.Success)
                {
                    WriteAppendedFiles(binaryWriter, stream, encryptionLookup);
                }
            }

            return result;
        }

        #endregion

        #region Overrides

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Shutdown steps run before the base call, which raises the FormClosed event, so its
            // subscribers see the form after shutdown.
            RunShutdownSteps();
            base.OnFormClosed(e);
        }

        /// <summary>
        /// Accepts a single dropped file when its extension can be opened.
        /// </summary>
        /// <param name="drgevent">The <see cref="System.Windows.Forms.DragEventArgs"/> instance containing the event data.</param>
        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            Velbebex.Common.Tracer.WriteInfo(StringResources.GetString(32800), "", true, false, StringResources.GetString(32830), StringResources.GetString(32970));

            base.OnDragEnter(drgevent);
            // The effect starts as None, so every early return below refuses the drop.
            drgevent.Effect = DragDropEffects.None;
            if (drgevent.Data == null)
            {
                return;
            }

            if (!drgevent.Data.GetDataPresent(DataFormats.FileDrop, false))
            {
                return;
            }

            string[] fileArray = drgevent.Data?.GetData(DataFormats.FileDrop) as string[];
            // Exactly one file is accepted; dropping two files, or a drop with no file list,
            // leaves the effect at None.
            if (fileArray == null || fileArray.Length != 1)
            {
                return;
            }

            FileInfo file = new FileInfo(fileArray[0]);
            string extn = file.Extension;
            // This one extension is accepted even when no plug-in is loaded; any other extension
            // needs a plug-in that supports import or signals and an extension that
            // IsImportExtension accepts.
            if (extn.Equals(StringResources.GetString(33514), StringComparison.OrdinalIgnoreCase))
            {
                drgevent.Effect = DragDropEffects.Move | DragDropEffects.Scroll;
                return;
            }

            if (plugIn == null)
            {
                return;
            }

            if (plugIn.ImportSupported == false && plugIn.SignalSupported == false)
            {
                return;
            }

            if (IsImportExtension(extn))
            {
                drgevent.Effect = DragDropEffects.Move | DragDropEffects.Scroll;
            }
        }

        #endregion
    }
}
