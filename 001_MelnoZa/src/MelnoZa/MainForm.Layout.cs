/*
 * Builds the main window: a status strip with labels and a progress bar, a menu strip whose items
 * are wired to this class's handlers, and a table layout holding the scope panel. The static
 * constructor parses the localized format strings once. UpdateProgress and ShowDeviceInfo share
 * the status label and progress bar: the first shows the bar and sets its value, and the second
 * logs the device and hides the bar.
 */
using Velbebex.Collections;
using Velbebex.WebServices;
using MelnoZa.Common.Saving;
using Velbebex.Common;
using Velbebex.Devices;
using Velbebex.ErrorReporting;
using Velbebex.Performance;
using HellCat.Properties;
using System.ComponentModel;
using System.Reactive;
using System.Text;
using MelnoZa.Common;

namespace MelnoZa;

public partial class MainForm : Form, IFileSavable
{
	/// <summary>
	/// Layout is suspended on the status strip, menu, table and form before they are configured,
	/// and resumed at the end, so the layout is worked out once.
	/// </summary>
	private void InitializeComponent()
	{
		ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
		OpenDialog = new OpenFileDialog();
		SaveDialog = new SaveFileDialog();
		TopToolStripPanel = new ToolStripPanel();
		BottomToolStripPanel = new ToolStripPanel();
		LeftToolStripPanel = new ToolStripPanel();
		RightToolStripPanel = new ToolStripPanel();
		ContentPanel = new ToolStripContentPanel();
		StatusBar = new StatusStrip();
		statusLabel = new ToolStripStatusLabel();
		DeviceLabel = new ToolStripStatusLabel();
		ConnectionLabel = new ToolStripStatusLabel();
		progressBar = new ToolStripProgressBar();
		TimeLabel = new ToolStripStatusLabel();
		VoltageLabel = new ToolStripStatusLabel();
		MainMenu = new MenuStrip();
		FileMenu = new ToolStripMenuItem();
		FileNewItem = new ToolStripMenuItem();
		FileOpenItem = new ToolStripMenuItem();
		FileSeparatorOne = new ToolStripSeparator();
		FileSaveItem = new ToolStripMenuItem();
		FileSaveAsItem = new ToolStripMenuItem();
		FileSeparatorTwo = new ToolStripSeparator();
		FileCloseItem = new ToolStripMenuItem();
		FileExitItem = new ToolStripMenuItem();
		FileSeparatorThree = new ToolStripSeparator();
		ViewMenuItem = new ToolStripMenuItem();
		ViewZoomItem = new ToolStripMenuItem();
		ToolsMenu = new ToolStripMenuItem();
		ToolsSubItem = new ToolStripMenuItem();
		DeviceMenu = new ToolStripMenuItem();
		DeviceConnectItem = new ToolStripMenuItem();
		DeviceSettingsMenu = new ToolStripMenuItem();
		HelpMenu = new ToolStripMenuItem();
		HelpAboutItem = new ToolStripMenuItem();
		HelpSeparatorItem = new ToolStripMenuItem();
		HelpSeparator = new ToolStripSeparator();
		HelpUpdateItem = new ToolStripMenuItem();
		ScopeSettingsItem = new ToolStripMenuItem();
		LayoutPanel = new TableLayoutPanel();
		ScopePanel = new Panel();
		ExportDialog = new SaveFileDialog();
		StatusBar.SuspendLayout();
		MainMenu.SuspendLayout();
		LayoutPanel.SuspendLayout();
		SuspendLayout();
		// 
		// TopToolStripPanel
		// 
		resources.ApplyResources(TopToolStripPanel, StringResources.GetString(55139));
		TopToolStripPanel.Name = StringResources.GetString(55139);
		TopToolStripPanel.Orientation = Orientation.Horizontal;
		TopToolStripPanel.RowMargin = new Padding(3, 0, 0, 0);
		// 
		// BottomToolStripPanel
		// 
		resources.ApplyResources(BottomToolStripPanel, StringResources.GetString(53455));
		BottomToolStripPanel.Name = StringResources.GetString(53455);
		BottomToolStripPanel.Orientation = Orientation.Horizontal;
		BottomToolStripPanel.RowMargin = new Padding(3, 0, 0, 0);
		// 
		// LeftToolStripPanel
		// 
		resources.ApplyResources(LeftToolStripPanel, StringResources.GetString(53473));
		LeftToolStripPanel.Name = StringResources.GetString(53473);
		LeftToolStripPanel.Orientation = Orientation.Horizontal;
		LeftToolStripPanel.RowMargin = new Padding(3, 0, 0, 0);
		// 
		// RightToolStripPanel
		// 
		resources.ApplyResources(RightToolStripPanel, StringResources.GetString(54995));
		RightToolStripPanel.Name = StringResources.GetString(54995);
		RightToolStripPanel.Orientation = Orientation.Horizontal;
		RightToolStripPanel.RowMargin = new Padding(3, 0, 0, 0);
		// 
		// ContentPanel
		// 
		resources.ApplyResources(ContentPanel, StringResources.GetString(55012));
		// 
		// StatusBar
		// 
		StatusBar.BackColor = SystemColors.Control;
		StatusBar.ImageScalingSize = new Size(32, 32);
		StatusBar.Items.AddRange(new ToolStripItem[] {
			statusLabel,
			DeviceLabel,
			ConnectionLabel,
			progressBar,
			TimeLabel,
			VoltageLabel});
		resources.ApplyResources(StatusBar, StringResources.GetString(54820));
		StatusBar.Name = StringResources.GetString(54820);
		// 
		// statusLabel
		// 
		statusLabel.Name = StringResources.GetString(54810);
		resources.ApplyResources(statusLabel, StringResources.GetString(54810));
		// 
		// DeviceLabel
		// 
		DeviceLabel.Name = StringResources.GetString(54796);
		resources.ApplyResources(DeviceLabel, StringResources.GetString(54796));
		// 
		// ConnectionLabel
		// 
		ConnectionLabel.Name = StringResources.GetString(54785);
		resources.ApplyResources(ConnectionLabel, StringResources.GetString(54785));
		// 
		// progressBar
		// 
		progressBar.Name = StringResources.GetString(54966);
		resources.ApplyResources(progressBar, StringResources.GetString(54966));
		// 
		// TimeLabel
		// 
		TimeLabel.Name = StringResources.GetString(55106);
		resources.ApplyResources(TimeLabel, StringResources.GetString(55106));
		TimeLabel.Spring = true;
		// 
		// VoltageLabel
		// 
		VoltageLabel.Name = StringResources.GetString(55121);
		resources.ApplyResources(VoltageLabel, StringResources.GetString(55121));
		// 
		// MainMenu
		// 
		MainMenu.ImageScalingSize = new Size(32, 32);
		MainMenu.Items.AddRange(new ToolStripItem[] {
			FileMenu,
			ToolsMenu,
			DeviceMenu,
			DeviceSettingsMenu,
			HelpMenu});
		resources.ApplyResources(MainMenu, StringResources.GetString(55063));
		MainMenu.Name = StringResources.GetString(55063);
		// 
		// FileMenu
		// 
		FileMenu.DropDownItems.AddRange(new ToolStripItem[] {
			FileNewItem,
			FileOpenItem,
			FileSeparatorOne,
			FileSaveItem,
			FileSaveAsItem,
			FileSeparatorTwo,
			FileCloseItem,
			FileExitItem,
			FileSeparatorThree,
			ViewMenuItem,
			ViewZoomItem});
		FileMenu.Name = StringResources.GetString(55073);
		resources.ApplyResources(FileMenu, StringResources.GetString(55073));
		FileMenu.Text = MelnoZa.Properties.Resources.LocalizedString036();
		FileMenu.DropDownClosed += OnIdleProcessEvents;
		FileMenu.DropDownOpening += OnFileMenuOpening;
		// 
		// FileNewItem
		// 
		FileNewItem.Name = StringResources.GetString(55261);
		resources.ApplyResources(FileNewItem, StringResources.GetString(55261));
		FileNewItem.Text = MelnoZa.Properties.Resources.LocalizedString044();
		FileNewItem.Click += OnOpenMenuItemClick;
		// 
		// FileOpenItem
		// 
		FileOpenItem.Name = StringResources.GetString(55272);
		resources.ApplyResources(FileOpenItem, StringResources.GetString(55272));
		FileOpenItem.Text = MelnoZa.Properties.Resources.LocalizedString062();
		FileOpenItem.Click += SaveDataClick;
		// 
		// FileSeparatorOne
		// 
		FileSeparatorOne.Name = StringResources.GetString(53272);
		resources.ApplyResources(FileSeparatorOne, StringResources.GetString(53272));
		// 
		// FileSaveItem
		// 
		FileSaveItem.Name = StringResources.GetString(53298);
		resources.ApplyResources(FileSaveItem, StringResources.GetString(53298));
		FileSaveItem.Text = MelnoZa.Properties.Resources.LocalizedString039();
		FileSaveItem.Click += LogErrorClick;
		// 
		// FileSaveAsItem
		// 
		FileSaveAsItem.Name = StringResources.GetString(55223);
		resources.ApplyResources(FileSaveAsItem, StringResources.GetString(55223));
		FileSaveAsItem.Text = MelnoZa.Properties.Resources.LocalizedString032();
		FileSaveAsItem.Click += ExportFileMenuClick;
		// 
		// FileSeparatorTwo
		// 
		FileSeparatorTwo.Name = StringResources.GetString(53316);
		resources.ApplyResources(FileSeparatorTwo, StringResources.GetString(53316));
		// 
		// FileCloseItem
		// 
		FileCloseItem.Name = StringResources.GetString(53342);
		resources.ApplyResources(FileCloseItem, StringResources.GetString(53342));
		FileCloseItem.Text = MelnoZa.Properties.Resources.LocalizedString056();
		FileCloseItem.Click += OnPrintClick;
		// 
		// FileExitItem
		// 
		FileExitItem.Name = StringResources.GetString(53356);
		resources.ApplyResources(FileExitItem, StringResources.GetString(53356));
		FileExitItem.Text = MelnoZa.Properties.Resources.LocalizedString058();
		FileExitItem.Click += OnPrintPreviewClick;
		// 
		// FileSeparatorThree
		// 
		FileSeparatorThree.Name = StringResources.GetString(53251);
		resources.ApplyResources(FileSeparatorThree, StringResources.GetString(53251));
		// 
		// ViewMenuItem
		// 
		ViewMenuItem.Name = StringResources.GetString(54832);
		resources.ApplyResources(ViewMenuItem, StringResources.GetString(54832));
		ViewMenuItem.Text = MelnoZa.Properties.Resources.LocalizedString054();
		ViewMenuItem.Click += OpenPreferences;
		// 
		// ViewZoomItem
		// 
		ViewZoomItem.Name = StringResources.GetString(54980);
		resources.ApplyResources(ViewZoomItem, StringResources.GetString(54980));
		ViewZoomItem.Text = MelnoZa.Properties.Resources.LocalizedString031();
		ViewZoomItem.Click += OnExitClicked;
		// 
		// ToolsMenu
		// 
		ToolsMenu.DropDownItems.AddRange(new ToolStripItem[] {
			ToolsSubItem});
		ToolsMenu.Name = StringResources.GetString(55080);
		resources.ApplyResources(ToolsMenu, StringResources.GetString(55080));
		ToolsMenu.Text = MelnoZa.Properties.Resources.LocalizedString027();
		ToolsMenu.DropDownOpening += OnToolsMenuOpening;
		// 
		// ToolsSubItem
		// 
		resources.ApplyResources(ToolsSubItem, StringResources.GetString(55091));
		ToolsSubItem.Name = StringResources.GetString(55091);
		ToolsSubItem.Text = MelnoZa.Properties.Resources.LocalizedString018();
		ToolsSubItem.Click += OnCopyClick;
		// 
		// DeviceMenu
		// 
		DeviceMenu.DropDownItems.AddRange(new ToolStripItem[] {
			DeviceConnectItem});
		DeviceMenu.Name = StringResources.GetString(55158);
		resources.ApplyResources(DeviceMenu, StringResources.GetString(55158));
		DeviceMenu.Text = MelnoZa.Properties.Resources.LocalizedString072();
		// 
		// DeviceConnectItem
		// 
		DeviceConnectItem.Name = StringResources.GetString(55041);
		resources.ApplyResources(DeviceConnectItem, StringResources.GetString(55041));
		DeviceConnectItem.Text = MelnoZa.Properties.Resources.LocalizedString024();
		DeviceConnectItem.Click += OnVehicleDetailsClick;
		// 
		// DeviceSettingsMenu
		// 
		DeviceSettingsMenu.Name = StringResources.GetString(53443);
		resources.ApplyResources(DeviceSettingsMenu, StringResources.GetString(53443));
		DeviceSettingsMenu.Text = MelnoZa.Properties.Resources.LocalizedString067();
		DeviceSettingsMenu.DropDownClosed += ProcessPendingEvents;
		DeviceSettingsMenu.DropDownOpening += UpdatePluginMenuChecks;
		// 
		// HelpMenu
		// 
		HelpMenu.DropDownItems.AddRange(new ToolStripItem[] {
			HelpAboutItem,
			HelpSeparatorItem,
			HelpSeparator,
			HelpUpdateItem,
			ScopeSettingsItem});
		HelpMenu.Name = StringResources.GetString(55294);
		resources.ApplyResources(HelpMenu, StringResources.GetString(55294));
		HelpMenu.Text = MelnoZa.Properties.Resources.LocalizedString037();
		// 
		// HelpAboutItem
		// 
		HelpAboutItem.Name = StringResources.GetString(55177);
		resources.ApplyResources(HelpAboutItem, StringResources.GetString(55177));
		HelpAboutItem.Text = MelnoZa.Properties.Resources.LocalizedString017();
		HelpAboutItem.Click += OnHelpClick;
		// 
		// HelpSeparatorItem
		// 
		HelpSeparatorItem.Name = StringResources.GetString(55192);
		resources.ApplyResources(HelpSeparatorItem, StringResources.GetString(55192));
		HelpSeparatorItem.Click += OnOpenAppFolderClick;
		// 
		// HelpSeparator
		// 
		HelpSeparator.Name = StringResources.GetString(55027);
		resources.ApplyResources(HelpSeparator, StringResources.GetString(55027));
		// 
		// HelpUpdateItem
		// 
		HelpUpdateItem.Name = StringResources.GetString(54920);
		resources.ApplyResources(HelpUpdateItem, StringResources.GetString(54920));
		HelpUpdateItem.Click += OnOpenOemFolderClick;
		// 
		// ScopeSettingsItem
		// 
		ScopeSettingsItem.Name = StringResources.GetString(54952);
		resources.ApplyResources(ScopeSettingsItem, StringResources.GetString(54952));
		ScopeSettingsItem.Text = MelnoZa.Properties.Resources.LocalizedString007();
		ScopeSettingsItem.Click += OnAboutClick;
		// 
		// LayoutPanel
		// 
		resources.ApplyResources(LayoutPanel, StringResources.GetString(55102));
		LayoutPanel.Controls.Add(ScopePanel, 1, 0);
		LayoutPanel.Name = StringResources.GetString(55102);
		resources.ApplyResources(ScopePanel, StringResources.GetString(55248));
		ScopePanel.Name = StringResources.GetString(55248);
		LayoutPanel.SetRowSpan(ScopePanel, 5);
		// 
		// MainForm
		// 
		resources.ApplyResources(this, StringResources.GetString(55057));
		AutoScaleMode = AutoScaleMode.Font;
		BackColor = SystemColors.Control;
		Controls.Add(LayoutPanel);
		Controls.Add(MainMenu);
		Controls.Add(StatusBar);
		KeyPreview = true;
		MainMenuStrip = MainMenu;
		Name = StringResources.GetString(55287);
		WindowState = FormWindowState.Maximized;
		Shown += OnPluginsLoaded;
		StatusBar.ResumeLayout(false);
		StatusBar.PerformLayout();
		MainMenu.ResumeLayout(false);
		MainMenu.PerformLayout();
		LayoutPanel.ResumeLayout(false);
		ResumeLayout(false);
		PerformLayout();
	}

	static MainForm()
	{
		// A malformed resource string makes Parse throw here, so the failure appears as a type
		// initialization error for the whole form.
		ErrorMessageFormat = CompositeFormat.Parse(MelnoZa.Properties.Resources.LocalizedString101());
		ExportFormat = CompositeFormat.Parse(MelnoZa.Properties.Resources.LocalizedString141());
		ReadyFormat = CompositeFormat.Parse(MelnoZa.Properties.Resources.LocalizedString146());
		ErrorFormat = CompositeFormat.Parse(MelnoZa.Properties.Resources.LocalizedString103());
		DeviceFormat = CompositeFormat.Parse(MelnoZa.Common.Properties.Resources.SavedWith);
		ConnectFormat = CompositeFormat.Parse(MelnoZa.Properties.Resources.LocalizedString096());
		DisconnectFormat = CompositeFormat.Parse(MelnoZa.Properties.Resources.LocalizedString097());
		ConversionFormat = CompositeFormat.Parse(MelnoZa.Properties.Resources.LocalizedString102());
		IsDemoMode = false;
	}

	#region Methods

	private IConverter GetVirtualScope()
	{
		return VirtualScope;
	}

	private void SetVirtualScope(IConverter scope)
	{
		VirtualScope = scope;
	}

	// Updates the status bar text and the progress bar with the device's current progress.
	private void UpdateProgress()
	{
		this.statusLabel.Text = string.Concat(MelnoZa.Properties.Resources.LocalizedString147(), StringResources.GetString(53493));
		this.progressBar.Visible = true;
		var Value = ScopeDeviceManager.Progress;
		// The bar's Value throws when assigned outside Minimum..Maximum. So with a maximum of 100,
		// a progress of 150 leaves the previous value in place.
		if (Value >= this.progressBar.Minimum)
		{
			if (this.progressBar.Maximum >= Value)
			{
				this.progressBar.Value = Value;
			}
		}
	}

	// Logs the connected device's information and hides the progress bar.
	private void ShowDeviceInfo()
	{
		IConverter? Device = ScopeDeviceManager.Device;
		if (Device is not null)
		{
			var Information = Device.Information;
			var ModelName = Information.FullModelNumber;
			var SerialNumber = Information.Serial;
			var DriverVersion = Device.DriverVersion.ToString();
			DiagnosticLog.AddEntry(new ActivityLogEntry(ModelName, SerialNumber, DriverVersion));
		}
		else
		{
			this.statusLabel.Text = MelnoZa.Properties.Resources.LocalizedString110();
			DiagnosticLog.AddEntry(new PlainLogEntry());
		}
		// The bar is hidden in both branches.
		this.progressBar.Visible = false;
	}

	#endregion
}
