using System.Collections.Generic;

/// <summary>
/// The host's numeric constants, by id: <c>aif</c> gives ints, <c>aih</c> floats.
/// </summary>
internal static class IntConstants
{
	private static readonly Dictionary<int, int> ints = new()
	{
		[3] = 3,                  // margin of the probe message
		[6] = 4,                  // FormStartPosition.CenterParent
		[12] = 225,               // close button of the about box: red, green, blue
		[13] = 225,
		[14] = 225,
		[15] = 240,               // about box background: red, green, blue
		[16] = 240,
		[17] = 240,
		[18] = 80,                // height of the probe message panel
		[26] = 40,                // room beside the probe message
		[27] = 480,               // probe message dialog: width, height
		[28] = 160,
		[29] = 120,               // top of its button row
		[30] = 474,               // width of its panels
		[31] = 34,
		[32] = 396,               // its cancel button: left, width, height
		[33] = 75,
		[34] = 28,
		[35] = 3,                 // its message label: left, width, height
		[36] = 400,
		[37] = 60,
		[38] = 64,                // its icon panel and icon
		[39] = 48,
		[40] = 320,               // narrowest probe message dialog
		[51] = 2,                 // .pddata format marker written after the header: a version XML follows (1 = older files: major, minor)
		[214] = 0x2C9E6A5B,       // VIN hash salt: typed in by hand
		[215] = 0x71D3B48F,       // VIN hash salt: read from the vehicle
	};

	private static readonly Dictionary<int, float> floats = new()
	{
		[1] = 34f,                // probe message: button row height
		[2] = 33.33f,             // its three button columns, percent
		[3] = 34f,
		[4] = 9.75f,              // its font size
		[5] = 50f,                // its icon rows, percent
		[6] = 96f,                // dots per inch it was laid out at
	};

	public static int aif(int id) => ints[id];

	public static float aih(int id) => floats[id];
}

/// <summary>
/// The host's names, keys and message strings, by id.
/// </summary>
internal static class StringResources
{
	private static readonly Dictionary<int, string> strings = new()
	{
		// drag and drop
		[32800] = "A file is dragged onto the main window.",
		[32830] = "OnDragEnter",
		[32970] = "MainForm.cs",
		[33514] = ".pddata",
		// select signal dialog
		[33522] = "MelnoZa48.ico",
		[33688] = "Signal 2",
		[33706] = "btnCancel",
		[33721] = "btnOK",
		[35901] = "Signal 3",
		[35904] = "Signal 1",
		[35922] = "tlpMain",
		[35959] = "tlpSigAll",
		[35979] = "sigRiseCh2",
		[35986] = "sigRiseCh1",
		[35997] = "sigAll",
		[36047] = "lblTitle",
		[36058] = "Choose the signal to use:",
		[36067] = "Signal 4",
		[36085] = "sigAll2",
		[36092] = "SelectSignal",
		// preferences
		[34120] = "Temperature unit: ",
		[34143] = "Pressure unit: ",
		[34161] = "Road speed unit: ",
		[39947] = "SelectedLanguage",         // language preference: read ...
		[39961] = "SelectedLanguage",         // ... and written under the same key
		[40077] = "False",                    // verbose logging off by default
		[40170] = "MelnoZa48.ico",
		// saving
		[34348] = "Save cancelled - ",
		[34398] = "MainForm.cs",
		[34583] = "HellCatFile",              // header written at the start of a .pddata file ...
		[34650] = "No test is active: there is nothing to save.",
		[39765] = "SavePdDataFile",
		[39977] = "LastDirectory",            // most recently used folder: read ...
		[39994] = "HellCat",
		[40132] = "LastDirectory",            // ... and written under the same key
		[40167] = "StoredValue",
		[40472] = "1.0.0.0",
		[40795] = "Saving the data file '",
		[40827] = "'.",
		// about box
		[37122] = "copyToClipboard_PictureBox",
		[37141] = "onlineHelp_LinkLabel",
		[37156] = "$this",
		[37188] = "copyToClipboard_TableLayoutPanel",
		[37222] = "diagnosticInformation_TextBox",
		[37243] = "close_Button",
		[37332] = "AboutForm",
		[38487] = " - ",
		[38650] = ":",
		[38726] = " ",
		[38769] = "",
		// probe message
		[36898] = "iconPictureBox.Image",
		[36963] = "IntelligentProbeErrorMessage",
		[37021] = "buttonTableLayoutPanel",
		[37059] = "iconPictureBox",
		[37097] = "Microsoft Sans Serif",
		[37162] = "Cancel",
		[37171] = "iconTableLayoutPanel",
		[38692] = "messageTableLayoutPanel",
		[38827] = "",
		[38856] = "mainTableLayoutPanel",
		[38899] = "errorMessageLabel",
		// start
		[37255] = "MainForm",
		[37261] = "MainForm.cs",
		[37296] = "Common options loaded.",
		[37351] = "1.0.0.0",                  // version of files without a version block
		[37359] = "Start screen shown.",
		[37382] = "MelnoZa48.ico",
		[37397] = "32-bit",
		[37404] = "64-bit",
		[37415] = " ",
		[37417] = "Command line file: '",
		[37456] = "Plug-in buttons built.",
		[37495] = "Plug-in menu built.",
		[37542] = "btnOk",
		[37584] = "'",
		[37586] = "Command line plug-in: '",
		[37621] = "Command line notes: '",
		[37777] = "MenuPlugInBackground",
		[37798] = "MenuPlugInBackgroundColour",
		[37861] = "Test exception thrown on a worker thread (/ti).",
		[37883] = "Test exception thrown on the user interface thread (/t).",
		[38377] = "MelnoZa48.ico",
		[39975] = "_",
		[40062] = "MenuPlugIn",
		// opening, exporting
		[43034] = "Loading the data file ",
		[43106] = ".pddata",
		[43114] = " [",
		[43119] = "]",
		[43121] = "FileSettings",             // version block: written ...
		[43132] = "FileVersion",
		[43149] = "FileVersion",
		[43161] = "The file version could not be read.",
		[43234] = "HellCatFile",
		[43242] = "HellCatFile",              // ... the header checked on load equals the one written
		[43254] = "File version",
		[43258] = ".",
		[43260] = " - ",
		[43262] = "FileSettings",             // ... and read under the same names
		[43398] = "No test is active: there are no signals to export.",
		[43417] = "yyyy-MM-dd HH-mm-ss",
		[43422] = " ",
		[43424] = "Signal file (*.sig)|*.sig|Comma separated values (*.csv)|*.csv",
		[43453] = "sig",
		[43476] = " - ",
		[43532] = "A test entry written to the log from the File menu.",
		[43586] = "sig",
		[43594] = "Signal file (*.sig)|*.sig|Comma separated values (*.csv)|*.csv",
		[43624] = "sig",
		[43632] = "sig",
		[43643] = " - ",
		[43728] = "MainForm.cs",
		[43990] = MelnoZa.Common.Options.OptionConstants.MetaData.CarMake,   // vehicle details: the common options' keys
		[44005] = MelnoZa.Common.Options.OptionConstants.MetaData.CarModel,
		[44019] = MelnoZa.Common.Options.OptionConstants.MetaData.VTR,
		[44030] = MelnoZa.Common.Options.OptionConstants.MetaData.VTJ,
		[44832] = "Test data (*.pddata)|*.pddata",
		[44862] = "No test is active: a file cannot be opened.",
		[44903] = "Showing the open dialog.",
		[44968] = "Loading the file ",
		[45012] = " - ",
		[45014] = "No test is active: there is nothing to import into.",
		[45033] = "Importing the raw file '",
		[45046] = "'.",
		// main form
		[53251] = "FileSeparatorThree",
		[53272] = "FileSeparatorOne",
		[53298] = "FileSaveItem",
		[53316] = "FileSeparatorTwo",
		[53342] = "FileCloseItem",
		[53356] = "FileExitItem",
		[53379] = "Supported device: ",
		[53438] = "RefreshDeviceState",
		[53443] = "DeviceSettingsMenu",
		[53455] = "BottomToolStripPanel",
		[53473] = "LeftToolStripPanel",
		[53493] = "...",
		[53506] = " ",
		[53508] = "Device ",
		[53516] = " connected.",
		[53539] = "Unsupported device: ",
		[53588] = "MainForm.cs",
		[53627] = ".",
		[53726] = "not found",
		[54785] = "ConnectionLabel",
		[54796] = "DeviceLabel",
		[54810] = "statusLabel",
		[54820] = "StatusBar",
		[54832] = "ViewMenuItem",
		[54920] = "HelpUpdateItem",
		[54952] = "ScopeSettingsItem",
		[54966] = "progressBar",
		[54980] = "ViewZoomItem",
		[54995] = "RightToolStripPanel",
		[55012] = "ContentPanel",
		[55027] = "HelpSeparator",
		[55041] = "DeviceConnectItem",
		[55057] = "$this",
		[55063] = "MainMenu",
		[55073] = "FileMenu",
		[55080] = "ToolsMenu",
		[55091] = "ToolsSubItem",
		[55102] = "LayoutPanel",
		[55106] = "TimeLabel",
		[55121] = "VoltageLabel",
		[55139] = "TopToolStripPanel",
		[55158] = "DeviceMenu",
		[55177] = "HelpAboutItem",
		[55192] = "HelpSeparatorItem",
		[55223] = "FileSaveAsItem",
		[55248] = "ScopePanel",
		[55261] = "FileNewItem",
		[55272] = "FileOpenItem",
		[55287] = "MainForm",
		[55294] = "HelpMenu",
	};

	public static string GetString(int id) => strings[id];
}
