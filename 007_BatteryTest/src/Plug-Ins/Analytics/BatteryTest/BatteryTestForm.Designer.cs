using System.Windows.Forms;
using BrivaVik.Controls;

namespace BatteryTest;

public sealed partial class BatteryTestForm
{
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        var resources = new System.ComponentModel.ComponentResourceManager(typeof(BatteryTestForm));
        var grid1 = new BrivaVik.Controls.Grid();
        var rangeD1 = new BrivaVik.Ranges.RangeD();
        tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
        _controlLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
        _optionsTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
        _startStopButton = new System.Windows.Forms.Button();
        _resendButton = new System.Windows.Forms.Button();
        _ambientTemperatureNumeric = new AffixNumericUpDown();
        _batteryTempLabel = new System.Windows.Forms.Label();
        _batteryChemComboBox = new System.Windows.Forms.ComboBox();
        _captureArgBindingSource = new System.Windows.Forms.BindingSource(components);
        _systemVoltageLabel = new System.Windows.Forms.Label();
        _systemVoltageComboBox = new System.Windows.Forms.ComboBox();
        _systemParamsLabel = new System.Windows.Forms.Label();
        _cankingRatingLabel = new System.Windows.Forms.Label();
        _cankingRatingNumeric = new System.Windows.Forms.NumericUpDown();
        _cankingRatingUnit = new System.Windows.Forms.Label();
        _ratingUnitComboBox = new System.Windows.Forms.ComboBox();
        _currentLabel = new System.Windows.Forms.Label();
        _voltageLabel = new System.Windows.Forms.Label();
        tableSplitContainer = new System.Windows.Forms.SplitContainer();
        _signalView = new BrivaVik.Controls.SignalView();
        clearMarkersButtonItem = new System.Windows.Forms.ContextMenuStrip(components);
        _clearMarkersButtonText = new System.Windows.Forms.ToolStripMenuItem();
        _textView = new System.Windows.Forms.ListView();
        _columnComment = new System.Windows.Forms.ColumnHeader();
        _colParameter = new System.Windows.Forms.ColumnHeader();
        _columnValue = new System.Windows.Forms.ColumnHeader();
        _textViewContextMenu = new System.Windows.Forms.ContextMenuStrip(components);
        _showOptionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        _checkImageList = new System.Windows.Forms.ImageList(components);
        tableLayoutPanel.SuspendLayout();
        _controlLayoutPanel.SuspendLayout();
        _optionsTableLayoutPanel.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)_ambientTemperatureNumeric).BeginInit();
        ((System.ComponentModel.ISupportInitialize)_captureArgBindingSource).BeginInit();
        ((System.ComponentModel.ISupportInitialize)_cankingRatingNumeric).BeginInit();
        ((System.ComponentModel.ISupportInitialize)tableSplitContainer).BeginInit();
        tableSplitContainer.Panel1.SuspendLayout();
        tableSplitContainer.Panel2.SuspendLayout();
        tableSplitContainer.SuspendLayout();
        clearMarkersButtonItem.SuspendLayout();
        _textViewContextMenu.SuspendLayout();
        SuspendLayout();
        // 
        // tableLayoutPanel
        // 
        resources.ApplyResources(tableLayoutPanel, "tableLayoutPanel");
        tableLayoutPanel.Controls.Add(_controlLayoutPanel, 0, 3);
        tableLayoutPanel.Controls.Add(_currentLabel, 1, 0);
        tableLayoutPanel.Controls.Add(_voltageLabel, 0, 0);
        tableLayoutPanel.Controls.Add(tableSplitContainer, 0, 1);
        tableLayoutPanel.Name = "tableLayoutPanel";
        tableLayoutPanel.TabStop = true;
        // 
        // controlLayoutPanel
        // 
        resources.ApplyResources(_controlLayoutPanel, "_controlLayoutPanel");
        tableLayoutPanel.SetColumnSpan(_controlLayoutPanel, 2);
        _controlLayoutPanel.Controls.Add(_optionsTableLayoutPanel);
        _controlLayoutPanel.Name = "_controlLayoutPanel";
        // 
        // optionsTableLayoutPanel
        // 
        resources.ApplyResources(_optionsTableLayoutPanel, "_optionsTableLayoutPanel");
        _optionsTableLayoutPanel.Controls.Add(_startStopButton, 0, 0);
        _optionsTableLayoutPanel.Controls.Add(_resendButton, 1, 0);
        _optionsTableLayoutPanel.Controls.Add(_ambientTemperatureNumeric, 4, 1);
        _optionsTableLayoutPanel.Controls.Add(_batteryTempLabel, 3, 0);
        _optionsTableLayoutPanel.Controls.Add(_batteryChemComboBox, 3, 1);
        _optionsTableLayoutPanel.Controls.Add(_systemVoltageLabel, 2, 0);
        _optionsTableLayoutPanel.Controls.Add(_systemVoltageComboBox, 2, 1);
        _optionsTableLayoutPanel.Controls.Add(_systemParamsLabel, 4, 0);
        _optionsTableLayoutPanel.Controls.Add(_cankingRatingLabel, ConstantData.GetInt(11), 0);
        _optionsTableLayoutPanel.Controls.Add(_cankingRatingNumeric, ConstantData.GetInt(11), 1);
        _optionsTableLayoutPanel.Controls.Add(_cankingRatingUnit, ConstantData.GetInt(16), 0);
        _optionsTableLayoutPanel.Controls.Add(_ratingUnitComboBox, ConstantData.GetInt(16), 1);
        _optionsTableLayoutPanel.Name = "_optionsTableLayoutPanel";
        // 
        // startStopButton
        // 
        resources.ApplyResources(_startStopButton, EmbeddedStrings.GetString(8001));
        _startStopButton.Name = EmbeddedStrings.GetString(8001);
        _optionsTableLayoutPanel.SetRowSpan(_startStopButton, 2);
        _startStopButton.Text = Properties.Resources.ResourceText053();
        _startStopButton.UseVisualStyleBackColor = true;
        _startStopButton.Click += OnClickCaptureStart;
        // 
        // resendButton
        // 
        resources.ApplyResources(_resendButton, "_resendButton");
        _resendButton.Name = "_resendButton";
        _optionsTableLayoutPanel.SetRowSpan(_resendButton, 2);
        _resendButton.Text = Properties.Resources.ResourceText021();
        _resendButton.UseVisualStyleBackColor = true;
        _resendButton.Click += OnResendButtonClick;
        // 
        // _ambientTemperatureNumeric
        // 
        resources.ApplyResources(_ambientTemperatureNumeric, "_ambientTemperatureNumeric");
        _ambientTemperatureNumeric.Minimum = new decimal(new int[] { ConstantData.GetInt(31), 0, 0, ConstantData.GetInt(32) });
        _ambientTemperatureNumeric.Name = "_ambientTemperatureNumeric";
        _ambientTemperatureNumeric.SetSuffix(EmbeddedStrings.GetString(6365));
        _ambientTemperatureNumeric.SetPrefix(null);
        _ambientTemperatureNumeric.Value = new decimal(new int[] { ConstantData.GetInt(31), 0, 0, 0 });
        _ambientTemperatureNumeric.ValueChanged += OnBatteryTempChanged;
        // 
        // batteryTempLabel
        // 
        resources.ApplyResources(_batteryTempLabel, "_batteryTempLabel");
        _batteryTempLabel.Name = "_batteryTempLabel";
        // 
        // batteryChemComboBox
        // 
        _batteryChemComboBox.DataBindings.Add(new System.Windows.Forms.Binding("SelectedItem", _captureArgBindingSource, "BatteryType", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
        _batteryChemComboBox.FormattingEnabled = true;
        resources.ApplyResources(_batteryChemComboBox, "_batteryChemComboBox");
        _batteryChemComboBox.Name = "_batteryChemComboBox";
        // 
        // captureArgBindingSource
        // 
        _captureArgBindingSource.DataSource = typeof(Analyser.BatteryTestArgs);
        // 
        // systemVoltageLabel
        // 
        resources.ApplyResources(_systemVoltageLabel, "_systemVoltageLabel");
        _systemVoltageLabel.Name = "_systemVoltageLabel";
        // 
        // systemVoltageComboBox
        // 
        _systemVoltageComboBox.DataBindings.Add(new System.Windows.Forms.Binding("SelectedItem", _captureArgBindingSource, "BatterySystemVoltage", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
        _systemVoltageComboBox.DataBindings.Add(new System.Windows.Forms.Binding(EmbeddedStrings.GetString(7126), _captureArgBindingSource, "BatterySystemVoltage", true));
        _systemVoltageComboBox.FormattingEnabled = true;
        resources.ApplyResources(_systemVoltageComboBox, "_systemVoltageComboBox");
        _systemVoltageComboBox.Name = "_systemVoltageComboBox";
        // 
        // systemParamsLabel
        // 
        resources.ApplyResources(_systemParamsLabel, "_systemParamsLabel");
        _systemParamsLabel.Name = "_systemParamsLabel";
        // 
        // cankingRatingLabel
        // 
        resources.ApplyResources(_cankingRatingLabel, "_cankingRatingLabel");
        _cankingRatingLabel.Name = "_cankingRatingLabel";
        // 
        // cankingRatingNumeric
        // 
        resources.ApplyResources(_cankingRatingNumeric, "_cankingRatingNumeric");
        _cankingRatingNumeric.DataBindings.Add(new System.Windows.Forms.Binding("Value", _captureArgBindingSource, "ReferenceCCA", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
        _cankingRatingNumeric.Increment = new decimal(new int[] { ConstantData.GetInt(20), 0, 0, 0 });
        _cankingRatingNumeric.Maximum = new decimal(new int[] { ConstantData.GetInt(33), 0, 0, 0 });
        _cankingRatingNumeric.Minimum = new decimal(new int[] { ConstantData.GetInt(9), 0, 0, 0 });
        _cankingRatingNumeric.Name = "_cankingRatingNumeric";
        _cankingRatingNumeric.Value = new decimal(new int[] { ConstantData.GetInt(27), 0, 0, 0 });
        // 
        // _cankingRatingUnit
        // 
        resources.ApplyResources(_cankingRatingUnit, "_cankingRatingUnit");
        _cankingRatingUnit.Name = "_cankingRatingUnit";
        // 
        // ratingUnitComboBox
        // 
        _ratingUnitComboBox.DataBindings.Add(new System.Windows.Forms.Binding("SelectedItem", _captureArgBindingSource, EmbeddedStrings.GetString(6403), true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
        _ratingUnitComboBox.FormattingEnabled = true;
        resources.ApplyResources(_ratingUnitComboBox, EmbeddedStrings.GetString(8171));
        _ratingUnitComboBox.Name = EmbeddedStrings.GetString(8171);
        // 
        // currentLabel
        // 
        resources.ApplyResources(_currentLabel, "_currentLabel");
        _currentLabel.Name = "_currentLabel";
        // 
        // voltageLabel
        // 
        resources.ApplyResources(_voltageLabel, "_voltageLabel");
        _voltageLabel.Name = "_voltageLabel";
        // 
        // tableSplitContainer
        // 
        tableLayoutPanel.SetColumnSpan(tableSplitContainer, 2);
        resources.ApplyResources(tableSplitContainer, "tableSplitContainer");
        tableSplitContainer.Name = "tableSplitContainer";
        // 
        // tableSplitContainer.Panel1
        // 
        tableSplitContainer.Panel1.Controls.Add(_signalView);
        // 
        // tableSplitContainer.Panel2
        // 
        tableSplitContainer.Panel2.Controls.Add(_textView);
        tableLayoutPanel.SetRowSpan(tableSplitContainer, 2);
        // 
        // signalView
        // 
        _signalView.AutoScale = false;
        _signalView.AutoScaleX = false;
        _signalView.AutoScaleY = false;
        _signalView.BackColor = System.Drawing.SystemColors.Window;
        _signalView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        _signalView.ChannelBackColor = System.Drawing.Color.White;
        _signalView.ChannelCount = 1;
        _signalView.ChannelLayout = BrivaVik.Controls.ChannelLayouts.Overlapped;
        _signalView.ContextMenuStrip = clearMarkersButtonItem;
        resources.ApplyResources(_signalView, "_signalView");
        // 
        // grid1
        // 
        grid1.Color = System.Drawing.Color.LightGray;
        grid1.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
        grid1.Visible = true;
        _signalView.Grid = grid1;
        _signalView.GridVisible = true;
        _signalView.MasterYAxis = 0;
        _signalView.MouseDownPos = new System.Drawing.Point(0, 0);
        _signalView.MouseInteractable = true;
        _signalView.MouseMode = BrivaVik.Controls.MouseModes.None;
        _signalView.MouseUpPos = new System.Drawing.Point(0, 0);
        _signalView.MouseZooming = System.Windows.Forms.ScrollBars.None;
        _signalView.Name = "_signalView";
        // 
        // rangeD1
        // 
        rangeD1.High = ConstantData.GetDouble(14);
        rangeD1.Length = ConstantData.GetDouble(14);
        rangeD1.Low = ConstantData.GetDouble(8);
        _signalView.RangeX = rangeD1;
        _signalView.ShowXAxis = true;
        _signalView.ShowYAxis = false;
        _signalView.Signal = null;
        _signalView.XAxisColor = System.Drawing.SystemColors.ControlText;
        _signalView.XRangeOffset = ConstantData.GetDouble(8);
        _signalView.MouseZoomed += OnMouseZoomedChanged;
        // 
        // clearMarkersButtonItem
        // 
        clearMarkersButtonItem.ImageScalingSize = new System.Drawing.Size(ConstantData.GetInt(34), ConstantData.GetInt(34));
        clearMarkersButtonItem.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { _clearMarkersButtonText });
        clearMarkersButtonItem.Name = "_clearMarkersButtonItem";
        resources.ApplyResources(clearMarkersButtonItem, "_clearMarkersButtonItem");
        // 
        // clearMarkersMenuItem
        // 
        _clearMarkersButtonText.Name = "_clearMarkersButtonText";
        resources.ApplyResources(_clearMarkersButtonText, "_clearMarkersButtonText");
        _clearMarkersButtonText.Text = Properties.Resources.ResourceText064();
        _clearMarkersButtonText.Click += OnClearMarkersClick;
        // 
        // textView
        // 
        _textView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        _textView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { _columnComment, _colParameter, _columnValue });
        _textView.ContextMenuStrip = _textViewContextMenu;
        resources.ApplyResources(_textView, "_textView");
        _textView.FullRowSelect = true;
        _textView.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
            (System.Windows.Forms.ListViewGroup)resources.GetObject(EmbeddedStrings.GetString(5530)),
            (System.Windows.Forms.ListViewGroup)resources.GetObject(EmbeddedStrings.GetString(5555)),
            (System.Windows.Forms.ListViewGroup)resources.GetObject(EmbeddedStrings.GetString(5473)),
            (System.Windows.Forms.ListViewGroup)resources.GetObject(EmbeddedStrings.GetString(5393)) });
        _textView.HideSelection = false;
        _textView.MultiSelect = false;
        _textView.Name = "_textView";
        _textView.SmallImageList = _checkImageList;
        _textView.UseCompatibleStateImageBehavior = false;
        _textView.View = System.Windows.Forms.View.Details;
        _textView.Resize += OnTextViewResize;
        // 
        // columnComment
        // 
        _columnComment.Text = Properties.Resources.ResourceText048();
        resources.ApplyResources(_columnComment, "columnComment");
        // 
        // colParameter
        // 
        _colParameter.Text = Properties.Resources.ResourceText061();
        resources.ApplyResources(_colParameter, "_colParameter");
        // 
        // columnValue
        // 
        _columnValue.Text = Properties.Resources.ResourceText036();
        resources.ApplyResources(_columnValue, "_columnValue");
        // 
        // textViewContextMenu
        // 
        _textViewContextMenu.ImageScalingSize = new System.Drawing.Size(ConstantData.GetInt(34), ConstantData.GetInt(34));
        _textViewContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { _showOptionsToolStripMenuItem });
        _textViewContextMenu.Name = "_textViewContextMenu";
        resources.ApplyResources(_textViewContextMenu, "_textViewContextMenu");
        // 
        // _showOptionsToolStripMenuItem
        // 
        _showOptionsToolStripMenuItem.Name = "_showOptionsToolStripMenuItem";
        resources.ApplyResources(_showOptionsToolStripMenuItem, "_showOptionsToolStripMenuItem");
        _showOptionsToolStripMenuItem.Text = Properties.Resources.ResourceText015();
        _showOptionsToolStripMenuItem.Click += OnClickCopyToClipboard;
        // 
        // la2dCheckMarck4
        // 
        _checkImageList.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("la2dCheckMarck4.ImageStream");
        _checkImageList.TransparentColor = System.Drawing.Color.Magenta;
        _checkImageList.Images.SetKeyName(0, "Pass_icon.jpg");
        _checkImageList.Images.SetKeyName(1, "WARN.jpg");
        _checkImageList.Images.SetKeyName(2, "Information.jpg");
        _checkImageList.Images.SetKeyName(3, "Fail_Icon.jpg");
        // 
        // BatteryTestForm
        // 
        Controls.Add(tableLayoutPanel);
        Name = "BatteryTestForm";
        resources.ApplyResources(this, "$this");
        tableLayoutPanel.ResumeLayout(false);
        tableLayoutPanel.PerformLayout();
        _controlLayoutPanel.ResumeLayout(false);
        _controlLayoutPanel.PerformLayout();
        _optionsTableLayoutPanel.ResumeLayout(false);
        _optionsTableLayoutPanel.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)_ambientTemperatureNumeric).EndInit();
        ((System.ComponentModel.ISupportInitialize)_captureArgBindingSource).EndInit();
        ((System.ComponentModel.ISupportInitialize)_cankingRatingNumeric).EndInit();
        tableSplitContainer.Panel1.ResumeLayout(false);
        tableSplitContainer.Panel2.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)tableSplitContainer).EndInit();
        tableSplitContainer.ResumeLayout(false);
        clearMarkersButtonItem.ResumeLayout(false);
        _textViewContextMenu.ResumeLayout(false);
        ResumeLayout(false);
    }

    private System.ComponentModel.IContainer components;

    private TableLayoutPanel tableLayoutPanel;
    private FlowLayoutPanel _controlLayoutPanel;
    private TableLayoutPanel _optionsTableLayoutPanel;
    private Label _batteryTempLabel;
    private Label _systemVoltageLabel;
    private Label _systemParamsLabel;
    private ComboBox _systemVoltageComboBox;
    private ComboBox _batteryChemComboBox;
    private ComboBox _ratingUnitComboBox;
    private Label _voltageLabel;
    private Label _currentLabel;
    private SplitContainer tableSplitContainer;
    private Label _cankingRatingLabel;
    private NumericUpDown _cankingRatingNumeric;
    private Label _cankingRatingUnit;
    private BindingSource _captureArgBindingSource;
    private AffixNumericUpDown _ambientTemperatureNumeric;

    private ContextMenuStrip _textViewContextMenu;
    private ToolStripMenuItem _showOptionsToolStripMenuItem;
    private ContextMenuStrip clearMarkersButtonItem;
    private ToolStripMenuItem _clearMarkersButtonText;
    private Button _startStopButton;
    private Button _resendButton;
    private ListView _textView;
    private ColumnHeader _columnComment;
    private ColumnHeader _colParameter;
    private ColumnHeader _columnValue;
    private ImageList _checkImageList;
    private SignalView _signalView;
}
