using HellCat.Properties;

namespace MelnoZa;

partial class PreferencesForm {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(
        bool disposing) {
        if(disposing && ( components != null )) {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    private void InitializeComponent() {
        System.ComponentModel.ComponentResourceManager resources =
            new System.ComponentModel.ComponentResourceManager(typeof(PreferencesForm));

        _tabControlConfiguration = new TabControl();
        _connectionsTabPage = new TabPage();
        _connectionsTableLayoutPanel = new TableLayoutPanel();
        _networkInterfaceTextBox = new TextBox();
        _aboutGroupBox = new GroupBox();
        _aboutLabel = new Label();
        _diagLogFilePatternTextBox = new TextBox();
        _diagLogDirectoryCombobox = new ComboBox();
        _intervalRxsRecLabel = new Label();
        _traxClientIpAddressTextBox = new TextBox();
        _traxClientIpAddressLabel = new Label();
        _networkInterfaceLabel = new Label();
        _diagLogFilePatternLabel = new Label();
        _intervalRxsRecTextbox = new TextBox();
        _diagLogDirectoryLabel = new Label();
        _displayTabPage = new TabPage();
        _displayTableLayoutPanel = new TableLayoutPanel();
        _languageGroupBox = new GroupBox();
        _languageTableLayoutPanel = new TableLayoutPanel();
        _languageCombobox = new ComboBox();
        _languageLabel = new Label();
        _unitsGroupBox = new GroupBox();
        _unitsTableLayoutPanel = new TableLayoutPanel();
        _measurementSystemLabel = new Label();
        _measurementSystemCombobox = new ComboBox();
        _temperatureTypeLabel = new Label();
        _pressureTypeLabel = new Label();
        _temperatureTypeCombobox = new ComboBox();
        _pressureTypeCombobox = new ComboBox();
        _speedTypeCombobox = new ComboBox();
        _speedTypeLabel = new Label();
        _advancedTabPage = new TabPage();
        _verboseLoggingCheckBox = new CheckBox();
        _resetDialogsLabel = new Label();
        _resetDialogsButton = new Button();
        _okButton = new Button();
        _cancelButton = new Button();
        _applyButton = new Button();
        _mainTableLayoutPanel = new TableLayoutPanel();
        _buttonsFlowLayoutPanel = new FlowLayoutPanel();
        _tabControlConfiguration.SuspendLayout();
        _connectionsTabPage.SuspendLayout();
        _connectionsTableLayoutPanel.SuspendLayout();
        _aboutGroupBox.SuspendLayout();
        _displayTabPage.SuspendLayout();
        _displayTableLayoutPanel.SuspendLayout();
        _languageGroupBox.SuspendLayout();
        _languageTableLayoutPanel.SuspendLayout();
        _unitsGroupBox.SuspendLayout();
        _unitsTableLayoutPanel.SuspendLayout();
        _advancedTabPage.SuspendLayout();
        _mainTableLayoutPanel.SuspendLayout();
        _buttonsFlowLayoutPanel.SuspendLayout();
        SuspendLayout();
        //
        // _tabControlConfiguration
        //
        _tabControlConfiguration.Controls.Add(_connectionsTabPage);
        _tabControlConfiguration.Controls.Add(_displayTabPage);
        _tabControlConfiguration.Controls.Add(_advancedTabPage);
        resources.ApplyResources(_tabControlConfiguration, "_tabControlConfiguration");
        _tabControlConfiguration.Name = "_tabControlConfiguration";
        _tabControlConfiguration.SelectedIndex = 0;
        //
        // _connectionsTabPage
        //
        _connectionsTabPage.Controls.Add(_connectionsTableLayoutPanel);
        resources.ApplyResources(_connectionsTabPage, "_connectionsTabPage");
        _connectionsTabPage.Name = "_connectionsTabPage";
        _connectionsTabPage.Text = Resources.LocalizedString068();
        _connectionsTabPage.UseVisualStyleBackColor = true;
        //
        // _connectionsTableLayoutPanel
        //
        resources.ApplyResources(_connectionsTableLayoutPanel, "_connectionsTableLayoutPanel");
        _connectionsTableLayoutPanel.Controls.Add(_networkInterfaceTextBox, 2, 2);
        _connectionsTableLayoutPanel.Controls.Add(_aboutGroupBox, 0, 0);
        _connectionsTableLayoutPanel.Controls.Add(_traxClientIpAddressLabel, 1, 0);
        _connectionsTableLayoutPanel.Controls.Add(_traxClientIpAddressTextBox, 2, 0);
        _connectionsTableLayoutPanel.Controls.Add(_diagLogFilePatternLabel, 1, 1);
        _connectionsTableLayoutPanel.Controls.Add(_diagLogFilePatternTextBox, 2, 1);
        _connectionsTableLayoutPanel.Controls.Add(_networkInterfaceLabel, 1, 2);
        _connectionsTableLayoutPanel.Controls.Add(_intervalRxsRecLabel, 1, 3);
        _connectionsTableLayoutPanel.Controls.Add(_intervalRxsRecTextbox, 2, 3);
        _connectionsTableLayoutPanel.Controls.Add(_diagLogDirectoryLabel, 1, 4);
        _connectionsTableLayoutPanel.Controls.Add(_diagLogDirectoryCombobox, 2, 4);
        _connectionsTableLayoutPanel.Name = "_connectionsTableLayoutPanel";
        //
        // _networkInterfaceTextBox
        //
        resources.ApplyResources(_networkInterfaceTextBox, "_networkInterfaceTextBox");
        _networkInterfaceTextBox.Name = "_networkInterfaceTextBox";
        //
        // _aboutGroupBox
        //
        _aboutGroupBox.Controls.Add(_aboutLabel);
        resources.ApplyResources(_aboutGroupBox, "_aboutGroupBox");
        _aboutGroupBox.Name = "_aboutGroupBox";
        _connectionsTableLayoutPanel.SetRowSpan(_aboutGroupBox, 6);
        _aboutGroupBox.TabStop = false;
        //
        // _aboutLabel
        //
        _aboutLabel.BackColor = Color.Transparent;
        resources.ApplyResources(_aboutLabel, "_aboutLabel");
        _aboutLabel.ForeColor = SystemColors.WindowText;
        _aboutLabel.Name = "_aboutLabel";
        //
        // _diagLogFilePatternTextBox
        //
        resources.ApplyResources(_diagLogFilePatternTextBox, "_diagLogFilePatternTextBox");
        _diagLogFilePatternTextBox.Name = "_diagLogFilePatternTextBox";
        //
        // _diagLogDirectoryCombobox
        //
        _diagLogDirectoryCombobox.FormattingEnabled = true;
        _diagLogDirectoryCombobox.Items.AddRange(new Object[] {
            Resources.LocalizedString012()});
        resources.ApplyResources(_diagLogDirectoryCombobox, "_diagLogDirectoryCombobox");
        _diagLogDirectoryCombobox.Name = "_diagLogDirectoryCombobox";
        _diagLogDirectoryCombobox.SelectedIndexChanged += _diagLogDirectoryCombobox_SelectedIndexChanged;
        _diagLogDirectoryCombobox.TextUpdate += _diagLogDirectoryCombobox_TextUpdate;
        //
        // _intervalRxsRecLabel
        //
        resources.ApplyResources(_intervalRxsRecLabel, "_intervalRxsRecLabel");
        _intervalRxsRecLabel.Name = "_intervalRxsRecLabel";
        //
        // _traxClientIpAddressTextBox
        //
        resources.ApplyResources(_traxClientIpAddressTextBox, "_traxClientIpAddressTextBox");
        _traxClientIpAddressTextBox.Name = "_traxClientIpAddressTextBox";
        //
        // _traxClientIpAddressLabel
        //
        resources.ApplyResources(_traxClientIpAddressLabel, "_traxClientIpAddressLabel");
        _traxClientIpAddressLabel.Name = "_traxClientIpAddressLabel";
        //
        // _networkInterfaceLabel
        //
        resources.ApplyResources(_networkInterfaceLabel, "_networkInterfaceLabel");
        _networkInterfaceLabel.Name = "_networkInterfaceLabel";
        //
        // _diagLogFilePatternLabel
        //
        resources.ApplyResources(_diagLogFilePatternLabel, "_diagLogFilePatternLabel");
        _diagLogFilePatternLabel.Name = "_diagLogFilePatternLabel";
        //
        // _intervalRxsRecTextbox
        //
        _intervalRxsRecTextbox.AcceptsReturn = true;
        resources.ApplyResources(_intervalRxsRecTextbox, "_intervalRxsRecTextbox");
        _intervalRxsRecTextbox.Name = "_intervalRxsRecTextbox";
        //
        // _diagLogDirectoryLabel
        //
        resources.ApplyResources(_diagLogDirectoryLabel, "_diagLogDirectoryLabel");
        _diagLogDirectoryLabel.Name = "_diagLogDirectoryLabel";
        //
        // _displayTabPage
        //
        _displayTabPage.Controls.Add(_displayTableLayoutPanel);
        resources.ApplyResources(_displayTabPage, "_displayTabPage");
        _displayTabPage.Name = "_displayTabPage";
        _displayTabPage.UseVisualStyleBackColor = true;
        //
        // _displayTableLayoutPanel
        //
        resources.ApplyResources(_displayTableLayoutPanel, "_displayTableLayoutPanel");
        _displayTableLayoutPanel.Controls.Add(_languageGroupBox, 0, 1);
        _displayTableLayoutPanel.Controls.Add(_unitsGroupBox, 0, 0);
        _displayTableLayoutPanel.Name = "_displayTableLayoutPanel";
        //
        // _languageGroupBox
        //
        resources.ApplyResources(_languageGroupBox, "_languageGroupBox");
        _languageGroupBox.Controls.Add(_languageTableLayoutPanel);
        _languageGroupBox.Name = "_languageGroupBox";
        _languageGroupBox.TabStop = false;
        //
        // _languageTableLayoutPanel
        //
        resources.ApplyResources(_languageTableLayoutPanel, "_languageTableLayoutPanel");
        _languageTableLayoutPanel.Controls.Add(_languageCombobox, 1, 0);
        _languageTableLayoutPanel.Controls.Add(_languageLabel, 0, 0);
        _languageTableLayoutPanel.Name = "_languageTableLayoutPanel";
        //
        // _languageCombobox
        //
        _languageCombobox.DropDownStyle = ComboBoxStyle.DropDownList;
        _languageCombobox.FormattingEnabled = true;
        resources.ApplyResources(_languageCombobox, "_languageCombobox");
        _languageCombobox.Name = "_languageCombobox";
        //
        // _languageLabel
        //
        resources.ApplyResources(_languageLabel, "_languageLabel");
        _languageLabel.Name = "_languageLabel";
        //
        // _unitsGroupBox
        //
        _unitsGroupBox.Controls.Add(_unitsTableLayoutPanel);
        resources.ApplyResources(_unitsGroupBox, "_unitsGroupBox");
        _unitsGroupBox.Name = "_unitsGroupBox";
        _unitsGroupBox.TabStop = false;
        //
        // _unitsTableLayoutPanel
        //
        resources.ApplyResources(_unitsTableLayoutPanel, "_unitsTableLayoutPanel");
        _unitsTableLayoutPanel.Controls.Add(_measurementSystemLabel, 0, 0);
        _unitsTableLayoutPanel.Controls.Add(_measurementSystemCombobox, 2, 0);
        _unitsTableLayoutPanel.Controls.Add(_temperatureTypeLabel, 1, 1);
        _unitsTableLayoutPanel.Controls.Add(_pressureTypeLabel, 1, 2);
        _unitsTableLayoutPanel.Controls.Add(_temperatureTypeCombobox, 2, 1);
        _unitsTableLayoutPanel.Controls.Add(_pressureTypeCombobox, 2, 2);
        _unitsTableLayoutPanel.Controls.Add(_speedTypeCombobox, 2, 3);
        _unitsTableLayoutPanel.Controls.Add(_speedTypeLabel, 1, 3);
        _unitsTableLayoutPanel.Name = "_unitsTableLayoutPanel";
        //
        // _measurementSystemLabel
        //
        resources.ApplyResources(_measurementSystemLabel, "_measurementSystemLabel");
        _unitsTableLayoutPanel.SetColumnSpan(_measurementSystemLabel, 2);
        _measurementSystemLabel.Name = "_measurementSystemLabel";
        //
        // _measurementSystemCombobox
        //
        _measurementSystemCombobox.DropDownStyle = ComboBoxStyle.DropDownList;
        _measurementSystemCombobox.FormattingEnabled = true;
        resources.ApplyResources(_measurementSystemCombobox, "_measurementSystemCombobox");
        _measurementSystemCombobox.Name = "_measurementSystemCombobox";
        _measurementSystemCombobox.SelectedIndexChanged += _measurementSystemCombobox_SelectedIndexChanged;
        //
        // _temperatureTypeLabel
        //
        resources.ApplyResources(_temperatureTypeLabel, "_temperatureTypeLabel");
        _temperatureTypeLabel.Name = "_temperatureTypeLabel";
        //
        // _pressureTypeLabel
        //
        resources.ApplyResources(_pressureTypeLabel, "_pressureTypeLabel");
        _pressureTypeLabel.Name = "_pressureTypeLabel";
        //
        // _temperatureTypeCombobox
        //
        _temperatureTypeCombobox.DropDownStyle = ComboBoxStyle.DropDownList;
        _temperatureTypeCombobox.FormattingEnabled = true;
        resources.ApplyResources(_temperatureTypeCombobox, "_temperatureTypeCombobox");
        _temperatureTypeCombobox.Name = "_temperatureTypeCombobox";
        //
        // _pressureTypeCombobox
        //
        _pressureTypeCombobox.DropDownStyle = ComboBoxStyle.DropDownList;
        _pressureTypeCombobox.FormattingEnabled = true;
        resources.ApplyResources(_pressureTypeCombobox, "_pressureTypeCombobox");
        _pressureTypeCombobox.Name = "_pressureTypeCombobox";
        //
        // _speedTypeCombobox
        //
        _speedTypeCombobox.DropDownStyle = ComboBoxStyle.DropDownList;
        _speedTypeCombobox.FormattingEnabled = true;
        resources.ApplyResources(_speedTypeCombobox, "_speedTypeCombobox");
        _speedTypeCombobox.Name = "_speedTypeCombobox";
        //
        // _speedTypeLabel
        //
        resources.ApplyResources(_speedTypeLabel, "_speedTypeLabel");
        _speedTypeLabel.Name = "_speedTypeLabel";
        //
        // _advancedTabPage
        //
        _advancedTabPage.Controls.Add(_verboseLoggingCheckBox);
        _advancedTabPage.Controls.Add(_resetDialogsLabel);
        _advancedTabPage.Controls.Add(_resetDialogsButton);
        resources.ApplyResources(_advancedTabPage, "_advancedTabPage");
        _advancedTabPage.Name = "_advancedTabPage";
        _advancedTabPage.UseVisualStyleBackColor = true;
        //
        // _verboseLoggingCheckBox
        //
        resources.ApplyResources(_verboseLoggingCheckBox, "_verboseLoggingCheckBox");
        _verboseLoggingCheckBox.Name = "_verboseLoggingCheckBox";
        _verboseLoggingCheckBox.UseVisualStyleBackColor = true;
        //
        // _resetDialogsLabel
        //
        _resetDialogsLabel.BackColor = Color.White;
        resources.ApplyResources(_resetDialogsLabel, "_resetDialogsLabel");
        _resetDialogsLabel.Name = "_resetDialogsLabel";
        //
        // _resetDialogsButton
        //
        resources.ApplyResources(_resetDialogsButton, "_resetDialogsButton");
        _resetDialogsButton.Name = "_resetDialogsButton";
        _resetDialogsButton.UseVisualStyleBackColor = true;
        _resetDialogsButton.Click += _resetDialogsButton_Click;
        //
        // _okButton
        //
        _okButton.DialogResult = DialogResult.OK;
        resources.ApplyResources(_okButton, "_okButton");
        _okButton.Name = "_okButton";
        _okButton.Text = Resources.LocalizedString051();
        _okButton.UseVisualStyleBackColor = true;
        _okButton.Click += _okButton_Click;
        //
        // _cancelButton
        //
        _cancelButton.DialogResult = DialogResult.Cancel;
        resources.ApplyResources(_cancelButton, "_cancelButton");
        _cancelButton.Name = "_cancelButton";
        _cancelButton.Text = Resources.LocalizedString014();
        _cancelButton.UseVisualStyleBackColor = true;
        //
        // _applyButton
        //
        resources.ApplyResources(_applyButton, "_applyButton");
        _applyButton.Name = "_applyButton";
        _applyButton.Text = Resources.LocalizedString010();
        _applyButton.UseVisualStyleBackColor = true;
        _applyButton.Click += _applyButton_Click;
        //
        // _mainTableLayoutPanel
        //
        resources.ApplyResources(_mainTableLayoutPanel, "_mainTableLayoutPanel");
        _mainTableLayoutPanel.Controls.Add(_buttonsFlowLayoutPanel, 0, 1);
        _mainTableLayoutPanel.Controls.Add(_tabControlConfiguration, 0, 0);
        _mainTableLayoutPanel.Name = "_mainTableLayoutPanel";
        //
        // _buttonsFlowLayoutPanel
        //
        resources.ApplyResources(_buttonsFlowLayoutPanel, "_buttonsFlowLayoutPanel");
        _buttonsFlowLayoutPanel.Controls.Add(_cancelButton);
        _buttonsFlowLayoutPanel.Controls.Add(_applyButton);
        _buttonsFlowLayoutPanel.Controls.Add(_okButton);
        _buttonsFlowLayoutPanel.Name = "_buttonsFlowLayoutPanel";
        //
        // PreferencesForm
        //
        AcceptButton = _okButton;
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = _cancelButton;
        Controls.Add(_mainTableLayoutPanel);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        KeyPreview = true;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "PreferencesForm";
        ShowInTaskbar = false;
        SizeGripStyle = SizeGripStyle.Hide;
        Load += PreferencesForm_Load;
        _tabControlConfiguration.ResumeLayout(false);
        _connectionsTabPage.ResumeLayout(false);
        _connectionsTabPage.PerformLayout();
        _connectionsTableLayoutPanel.ResumeLayout(false);
        _connectionsTableLayoutPanel.PerformLayout();
        _aboutGroupBox.ResumeLayout(false);
        _displayTabPage.ResumeLayout(false);
        _displayTableLayoutPanel.ResumeLayout(false);
        _displayTableLayoutPanel.PerformLayout();
        _languageGroupBox.ResumeLayout(false);
        _languageGroupBox.PerformLayout();
        _languageTableLayoutPanel.ResumeLayout(false);
        _languageTableLayoutPanel.PerformLayout();
        _unitsGroupBox.ResumeLayout(false);
        _unitsTableLayoutPanel.ResumeLayout(false);
        _unitsTableLayoutPanel.PerformLayout();
        _advancedTabPage.ResumeLayout(false);
        _advancedTabPage.PerformLayout();
        _mainTableLayoutPanel.ResumeLayout(false);
        _mainTableLayoutPanel.PerformLayout();
        _buttonsFlowLayoutPanel.ResumeLayout(false);
        ResumeLayout(false);
    }

    private TabControl _tabControlConfiguration;
    private TabPage _connectionsTabPage;
    private TabPage _displayTabPage;
    private Button _okButton;
    private Button _cancelButton;
    private Button _applyButton;
    private GroupBox _languageGroupBox;
    private ComboBox _languageCombobox;
    private Label _languageLabel;
    private TableLayoutPanel _mainTableLayoutPanel;
    private FlowLayoutPanel _buttonsFlowLayoutPanel;
    private TableLayoutPanel _connectionsTableLayoutPanel;
    private TextBox _networkInterfaceTextBox;
    private GroupBox _aboutGroupBox;
    private Label _aboutLabel;
    private TextBox _diagLogFilePatternTextBox;
    private ComboBox _diagLogDirectoryCombobox;
    private Label _intervalRxsRecLabel;
    private TextBox _traxClientIpAddressTextBox;
    private Label _traxClientIpAddressLabel;
    private Label _networkInterfaceLabel;
    private Label _diagLogFilePatternLabel;
    private TextBox _intervalRxsRecTextbox;
    private Label _diagLogDirectoryLabel;
    private TableLayoutPanel _displayTableLayoutPanel;
    private TableLayoutPanel _languageTableLayoutPanel;
    private GroupBox _unitsGroupBox;
    private ComboBox _measurementSystemCombobox;
    private Label _measurementSystemLabel;
    private TableLayoutPanel _unitsTableLayoutPanel;
    private Label _temperatureTypeLabel;
    private Label _pressureTypeLabel;
    private Label _speedTypeLabel;
    private ComboBox _temperatureTypeCombobox;
    private ComboBox _pressureTypeCombobox;
    private ComboBox _speedTypeCombobox;
    private TabPage _advancedTabPage;
    private Button _resetDialogsButton;
    private Label _resetDialogsLabel;
    private CheckBox _verboseLoggingCheckBox;
}
