using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace NoiseVibrationHarshness.Gui.ChannelSetup;

public partial class NVHBox
{
    private IContainer components;
    private TableLayoutPanel axesTableLayoutPanel;
    private Label yAxisLabel;
    private Velbebex.Windows.Forms.CancelableCheckBox xAxisCheckBox;
    private Velbebex.Windows.Forms.CancelableCheckBox yAxisCheckBox;
    private Velbebex.Windows.Forms.CancelableCheckBox zAxisCheckBox;
    private Label xAxisLabel;
    private Label zAxisLabel;
    private ComboBox interfaceComboBox;
    private Label boxLabel;
    private MelnoZa.Common.Controls.EqualiserControl signalQualityIndicator;
    private GroupBox axesGroupBox;
    private TableLayoutPanel axesAndConnectionTableLayoutPanel;
    private FlowLayoutPanel orientationFlowLayoutPanel;
    private TableLayoutPanel connectionTableLayoutPanel;
    private Label interfaceConnectionLabel;
    private LinkLabel editOrientationLinkLabel;
    private Label orientationLabel;
    private Label notesTitleLabel;
    private TableLayoutPanel notesTableLayoutPanel;
    private Label notesLabel;
    private TableLayoutPanel selectionTableLayoutPanel;
    private Velbebex.Windows.Forms.CancelableComboBox voltageRangeComboBox;
    private Label locationLabel;
    private TableLayoutPanel mainTableLayoutPanel;
    private Label sensorLabel;
    private Velbebex.Windows.Forms.CancelableComboBox sensorComboBox;
    private Label sensorNotAvailableLabel;

    private void InitializeComponent()
    {
        axesTableLayoutPanel = new TableLayoutPanel();
        yAxisLabel = new Label();
        xAxisCheckBox = new Velbebex.Windows.Forms.CancelableCheckBox();
        yAxisCheckBox = new Velbebex.Windows.Forms.CancelableCheckBox();
        zAxisCheckBox = new Velbebex.Windows.Forms.CancelableCheckBox();
        xAxisLabel = new Label();
        zAxisLabel = new Label();
        sensorNotAvailableLabel = new Label();
        interfaceComboBox = new ComboBox();
        boxLabel = new Label();
        axesGroupBox = new GroupBox();
        mainTableLayoutPanel = new TableLayoutPanel();
        axesAndConnectionTableLayoutPanel = new TableLayoutPanel();
        connectionTableLayoutPanel = new TableLayoutPanel();
        interfaceConnectionLabel = new Label();
        orientationFlowLayoutPanel = new FlowLayoutPanel();
        orientationLabel = new Label();
        editOrientationLinkLabel = new LinkLabel();
        selectionTableLayoutPanel = new TableLayoutPanel();
        sensorLabel = new Label();
        sensorComboBox = new Velbebex.Windows.Forms.CancelableComboBox();
        signalQualityIndicator = new MelnoZa.Common.Controls.EqualiserControl();
        notesTableLayoutPanel = new TableLayoutPanel();
        notesTitleLabel = new Label();
        notesLabel = new Label();
        locationLabel = new Label();
        voltageRangeComboBox = new Velbebex.Windows.Forms.CancelableComboBox();
        axesTableLayoutPanel.SuspendLayout();
        axesGroupBox.SuspendLayout();
        mainTableLayoutPanel.SuspendLayout();
        axesAndConnectionTableLayoutPanel.SuspendLayout();
        connectionTableLayoutPanel.SuspendLayout();
        orientationFlowLayoutPanel.SuspendLayout();
        selectionTableLayoutPanel.SuspendLayout();
        notesTableLayoutPanel.SuspendLayout();
        SuspendLayout();
        //
        // axesTableLayoutPanel
        //
        axesTableLayoutPanel.AutoSize = true;
        axesTableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        axesTableLayoutPanel.ColumnCount = 3;
        axesTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
        axesTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
        axesTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
        axesTableLayoutPanel.Controls.Add(yAxisLabel, 0, 1);
        axesTableLayoutPanel.Controls.Add(xAxisCheckBox, 1, 0);
        axesTableLayoutPanel.Controls.Add(yAxisCheckBox, 1, 1);
        axesTableLayoutPanel.Controls.Add(zAxisCheckBox, 1, 2);
        axesTableLayoutPanel.Controls.Add(xAxisLabel, 0, 0);
        axesTableLayoutPanel.Controls.Add(zAxisLabel, 0, 2);
        axesTableLayoutPanel.Controls.Add(sensorNotAvailableLabel, 2, 2);
        axesTableLayoutPanel.Location = new Point(0, 0);
        axesTableLayoutPanel.Margin = new Padding(0);
        axesTableLayoutPanel.Name = nameof(axesTableLayoutPanel);
        axesTableLayoutPanel.Padding = new Padding(4);
        axesTableLayoutPanel.RowCount = 3;
        axesTableLayoutPanel.RowStyles.Add(new RowStyle());
        axesTableLayoutPanel.RowStyles.Add(new RowStyle());
        axesTableLayoutPanel.RowStyles.Add(new RowStyle());
        axesTableLayoutPanel.Size = new Size(230, 71);
        axesTableLayoutPanel.TabIndex = 10;
        //
        // yAxisLabel
        //
        yAxisLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        yAxisLabel.AutoSize = true;
        yAxisLabel.ImageAlign = ContentAlignment.MiddleLeft;
        yAxisLabel.ImeMode = ImeMode.NoControl;
        yAxisLabel.Location = new Point(8, 25);
        yAxisLabel.Margin = new Padding(4, 0, 4, 0);
        yAxisLabel.Name = nameof(yAxisLabel);
        yAxisLabel.Size = new Size(1, 21);
        yAxisLabel.TabIndex = 4;
        yAxisLabel.TextAlign = ContentAlignment.MiddleLeft;
        //
        // xAxisCheckBox
        //
        xAxisCheckBox.AutoSize = true;
        xAxisCheckBox.ImeMode = ImeMode.NoControl;
        xAxisCheckBox.Location = new Point(16, 11);
        xAxisCheckBox.Margin = new Padding(4, 7, 0, 0);
        xAxisCheckBox.Name = nameof(xAxisCheckBox);
        xAxisCheckBox.Size = new Size(15, 14);
        xAxisCheckBox.TabIndex = 0;
        xAxisCheckBox.TextAlign = ContentAlignment.MiddleCenter;
        xAxisCheckBox.UseVisualStyleBackColor = true;
        xAxisCheckBox.UserCheckStateChangeConfirmation += AxisCheckBox_UserCheckStateChangeConfirmation;
        xAxisCheckBox.CheckedChanged += XAxisCheckBox_CheckedChanged;
        //
        // yAxisCheckBox
        //
        yAxisCheckBox.AutoSize = true;
        yAxisCheckBox.ImeMode = ImeMode.NoControl;
        yAxisCheckBox.Location = new Point(16, 32);
        yAxisCheckBox.Margin = new Padding(4, 7, 0, 0);
        yAxisCheckBox.Name = nameof(yAxisCheckBox);
        yAxisCheckBox.Size = new Size(15, 14);
        yAxisCheckBox.TabIndex = 1;
        yAxisCheckBox.TextAlign = ContentAlignment.MiddleCenter;
        yAxisCheckBox.UseVisualStyleBackColor = true;
        yAxisCheckBox.UserCheckStateChangeConfirmation += AxisCheckBox_UserCheckStateChangeConfirmation;
        yAxisCheckBox.CheckedChanged += YAxisCheckBox_CheckedChanged;
        //
        // zAxisCheckBox
        //
        zAxisCheckBox.AutoSize = true;
        zAxisCheckBox.ImeMode = ImeMode.NoControl;
        zAxisCheckBox.Location = new Point(16, 53);
        zAxisCheckBox.Margin = new Padding(4, 7, 0, 0);
        zAxisCheckBox.Name = nameof(zAxisCheckBox);
        zAxisCheckBox.Size = new Size(15, 14);
        zAxisCheckBox.TabIndex = 2;
        zAxisCheckBox.TextAlign = ContentAlignment.MiddleCenter;
        zAxisCheckBox.UseVisualStyleBackColor = true;
        zAxisCheckBox.UserCheckStateChangeConfirmation += AxisCheckBox_UserCheckStateChangeConfirmation;
        zAxisCheckBox.CheckedChanged += ZAxisCheckBox_CheckedChanged;
        //
        // xAxisLabel
        //
        xAxisLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        xAxisLabel.AutoSize = true;
        xAxisLabel.ImageAlign = ContentAlignment.MiddleLeft;
        xAxisLabel.ImeMode = ImeMode.NoControl;
        xAxisLabel.Location = new Point(8, 4);
        xAxisLabel.Margin = new Padding(4, 0, 4, 0);
        xAxisLabel.Name = nameof(xAxisLabel);
        xAxisLabel.Size = new Size(1, 21);
        xAxisLabel.TabIndex = 3;
        xAxisLabel.TextAlign = ContentAlignment.MiddleLeft;
        //
        // zAxisLabel
        //
        zAxisLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        zAxisLabel.AutoSize = true;
        zAxisLabel.ImageAlign = ContentAlignment.MiddleLeft;
        zAxisLabel.ImeMode = ImeMode.NoControl;
        zAxisLabel.Location = new Point(8, 46);
        zAxisLabel.Margin = new Padding(4, 0, 4, 0);
        zAxisLabel.Name = nameof(zAxisLabel);
        zAxisLabel.Size = new Size(1, 21);
        zAxisLabel.TabIndex = 5;
        zAxisLabel.TextAlign = ContentAlignment.MiddleLeft;
        //
        // sensorNotAvailableLabel
        //
        sensorNotAvailableLabel.AutoSize = true;
        sensorNotAvailableLabel.Dock = DockStyle.Bottom;
        sensorNotAvailableLabel.Location = new Point(36, 56);
        sensorNotAvailableLabel.Name = nameof(sensorNotAvailableLabel);
        sensorNotAvailableLabel.Size = new Size(195, 15);
        sensorNotAvailableLabel.TabIndex = 6;
        //
        // interfaceComboBox
        //
        interfaceComboBox.Dock = DockStyle.Fill;
        interfaceComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        interfaceComboBox.FormattingEnabled = true;
        interfaceComboBox.Location = new Point(66, 10);
        interfaceComboBox.Margin = new Padding(4);
        interfaceComboBox.Name = nameof(interfaceComboBox);
        interfaceComboBox.Size = new Size(160, 23);
        interfaceComboBox.TabIndex = 11;
        interfaceComboBox.SelectionChangeCommitted += InterfaceComboBox_SelectionChangeCommitted;
        //
        // boxLabel
        //
        boxLabel.Anchor = AnchorStyles.Left;
        boxLabel.AutoSize = true;
        boxLabel.ImeMode = ImeMode.NoControl;
        boxLabel.Location = new Point(4, 14);
        boxLabel.Margin = new Padding(4, 0, 4, 0);
        boxLabel.Name = nameof(boxLabel);
        boxLabel.Size = new Size(54, 15);
        boxLabel.TabIndex = 10;
        //
        // axesGroupBox
        //
        axesGroupBox.AutoSize = true;
        axesGroupBox.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        axesGroupBox.Controls.Add(mainTableLayoutPanel);
        axesGroupBox.Location = new Point(0, 7);
        axesGroupBox.Margin = new Padding(0);
        axesGroupBox.Name = nameof(axesGroupBox);
        axesGroupBox.Padding = new Padding(8, 14, 0, 0);
        axesGroupBox.Size = new Size(698, 225);
        axesGroupBox.TabIndex = 16;
        axesGroupBox.TabStop = false;
        //
        // mainTableLayoutPanel
        //
        mainTableLayoutPanel.AutoSize = true;
        mainTableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        mainTableLayoutPanel.ColumnCount = 2;
        mainTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
        mainTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
        mainTableLayoutPanel.Controls.Add(axesAndConnectionTableLayoutPanel, 1, 0);
        mainTableLayoutPanel.Controls.Add(selectionTableLayoutPanel, 0, 0);
        mainTableLayoutPanel.Controls.Add(signalQualityIndicator, 0, 1);
        mainTableLayoutPanel.Controls.Add(notesTableLayoutPanel, 1, 1);
        mainTableLayoutPanel.Location = new Point(4, 4);
        mainTableLayoutPanel.Margin = new Padding(4);
        mainTableLayoutPanel.Name = nameof(mainTableLayoutPanel);
        mainTableLayoutPanel.RowCount = 2;
        mainTableLayoutPanel.RowStyles.Add(new RowStyle());
        mainTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        mainTableLayoutPanel.Size = new Size(690, 203);
        mainTableLayoutPanel.TabIndex = 12;
        //
        // axesAndConnectionTableLayoutPanel
        //
        axesAndConnectionTableLayoutPanel.AutoSize = true;
        axesAndConnectionTableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        axesAndConnectionTableLayoutPanel.ColumnCount = 1;
        axesAndConnectionTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
        axesAndConnectionTableLayoutPanel.Controls.Add(connectionTableLayoutPanel, 0, 1);
        axesAndConnectionTableLayoutPanel.Controls.Add(axesTableLayoutPanel, 0, 0);
        axesAndConnectionTableLayoutPanel.Location = new Point(242, 4);
        axesAndConnectionTableLayoutPanel.Margin = new Padding(4);
        axesAndConnectionTableLayoutPanel.Name = nameof(axesAndConnectionTableLayoutPanel);
        axesAndConnectionTableLayoutPanel.RowCount = 2;
        axesAndConnectionTableLayoutPanel.RowStyles.Add(new RowStyle());
        axesAndConnectionTableLayoutPanel.RowStyles.Add(new RowStyle());
        axesAndConnectionTableLayoutPanel.Size = new Size(230, 127);
        axesAndConnectionTableLayoutPanel.TabIndex = 16;
        //
        // connectionTableLayoutPanel
        //
        connectionTableLayoutPanel.AutoSize = true;
        connectionTableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        connectionTableLayoutPanel.ColumnCount = 1;
        connectionTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
        connectionTableLayoutPanel.Controls.Add(interfaceConnectionLabel, 0, 0);
        connectionTableLayoutPanel.Controls.Add(orientationFlowLayoutPanel, 0, 1);
        connectionTableLayoutPanel.Location = new Point(0, 71);
        connectionTableLayoutPanel.Margin = new Padding(0);
        connectionTableLayoutPanel.Name = nameof(connectionTableLayoutPanel);
        connectionTableLayoutPanel.RowCount = 3;
        connectionTableLayoutPanel.RowStyles.Add(new RowStyle());
        connectionTableLayoutPanel.RowStyles.Add(new RowStyle());
        connectionTableLayoutPanel.RowStyles.Add(new RowStyle());
        connectionTableLayoutPanel.Size = new Size(220, 56);
        connectionTableLayoutPanel.TabIndex = 8;
        //
        // interfaceConnectionLabel
        //
        interfaceConnectionLabel.AutoSize = true;
        interfaceConnectionLabel.Font = new Font(Font, FontStyle.Bold);
        interfaceConnectionLabel.ImeMode = ImeMode.NoControl;
        interfaceConnectionLabel.Location = new Point(4, 10);
        interfaceConnectionLabel.Margin = new Padding(4, 10, 4, 6);
        interfaceConnectionLabel.Name = nameof(interfaceConnectionLabel);
        interfaceConnectionLabel.Size = new Size(0, 17);
        interfaceConnectionLabel.TabIndex = 6;
        //
        // orientationFlowLayoutPanel
        //
        orientationFlowLayoutPanel.AutoSize = true;
        orientationFlowLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        orientationFlowLayoutPanel.Controls.Add(orientationLabel);
        orientationFlowLayoutPanel.Controls.Add(editOrientationLinkLabel);
        orientationFlowLayoutPanel.Location = new Point(0, 33);
        orientationFlowLayoutPanel.Margin = new Padding(0);
        orientationFlowLayoutPanel.Name = nameof(orientationFlowLayoutPanel);
        orientationFlowLayoutPanel.Size = new Size(220, 23);
        orientationFlowLayoutPanel.TabIndex = 8;
        //
        // orientationLabel
        //
        orientationLabel.AutoSize = true;
        orientationLabel.ImeMode = ImeMode.NoControl;
        orientationLabel.Location = new Point(4, 4);
        orientationLabel.Margin = new Padding(4);
        orientationLabel.Name = nameof(orientationLabel);
        orientationLabel.Size = new Size(110, 15);
        orientationLabel.TabIndex = 12;
        //
        // editOrientationLinkLabel
        //
        editOrientationLinkLabel.AutoSize = true;
        editOrientationLinkLabel.ImeMode = ImeMode.NoControl;
        editOrientationLinkLabel.Location = new Point(122, 4);
        editOrientationLinkLabel.Margin = new Padding(4);
        editOrientationLinkLabel.Name = nameof(editOrientationLinkLabel);
        editOrientationLinkLabel.Size = new Size(95, 15);
        editOrientationLinkLabel.TabIndex = 16;
        editOrientationLinkLabel.TabStop = true;
        editOrientationLinkLabel.LinkClicked += EditOrientationLinkLabel_LinkClicked;
        //
        // selectionTableLayoutPanel
        //
        selectionTableLayoutPanel.AutoSize = true;
        selectionTableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        selectionTableLayoutPanel.ColumnCount = 2;
        selectionTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
        selectionTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 168F));
        selectionTableLayoutPanel.Controls.Add(sensorLabel, 0, 1);
        selectionTableLayoutPanel.Controls.Add(sensorComboBox, 1, 1);
        selectionTableLayoutPanel.Controls.Add(boxLabel, 0, 0);
        selectionTableLayoutPanel.Controls.Add(interfaceComboBox, 1, 0);
        selectionTableLayoutPanel.Dock = DockStyle.Fill;
        selectionTableLayoutPanel.Location = new Point(4, 4);
        selectionTableLayoutPanel.Margin = new Padding(4);
        selectionTableLayoutPanel.Name = nameof(selectionTableLayoutPanel);
        selectionTableLayoutPanel.Padding = new Padding(0, 6, 0, 0);
        selectionTableLayoutPanel.RowCount = 3;
        selectionTableLayoutPanel.RowStyles.Add(new RowStyle());
        selectionTableLayoutPanel.RowStyles.Add(new RowStyle());
        selectionTableLayoutPanel.RowStyles.Add(new RowStyle());
        selectionTableLayoutPanel.Size = new Size(230, 127);
        selectionTableLayoutPanel.TabIndex = 13;
        //
        // sensorLabel
        //
        sensorLabel.Anchor = AnchorStyles.Left;
        sensorLabel.AutoSize = true;
        sensorLabel.ImeMode = ImeMode.NoControl;
        sensorLabel.Location = new Point(4, 45);
        sensorLabel.Margin = new Padding(4, 0, 4, 0);
        sensorLabel.Name = nameof(sensorLabel);
        sensorLabel.Size = new Size(40, 15);
        sensorLabel.TabIndex = 17;
        //
        // sensorComboBox
        //
        sensorComboBox.Dock = DockStyle.Fill;
        sensorComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        sensorComboBox.FormattingEnabled = true;
        sensorComboBox.Location = new Point(66, 41);
        sensorComboBox.Margin = new Padding(4);
        sensorComboBox.Name = nameof(sensorComboBox);
        sensorComboBox.Size = new Size(160, 23);
        sensorComboBox.TabIndex = 14;
        sensorComboBox.UserIndexChangeConfirmation += SensorComboBox_UserIndexChangeConfirmation;
        sensorComboBox.SelectionChangeCommitted += SensorComboBox_SelectionChangeCommitted;
        //
        // signalQualityIndicator
        //
        signalQualityIndicator.Dock = DockStyle.Fill;
        signalQualityIndicator.Horizontal = true;
        signalQualityIndicator.Location = new Point(4, 140);
        signalQualityIndicator.Margin = new Padding(4, 5, 4, 5);
        signalQualityIndicator.Name = nameof(signalQualityIndicator);
        signalQualityIndicator.Padding = new Padding(0, 0, 0, 6);
        signalQualityIndicator.Size = new Size(230, 32);
        signalQualityIndicator.TabIndex = 15;
        //
        // notesTableLayoutPanel
        //
        notesTableLayoutPanel.AutoSize = true;
        notesTableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        notesTableLayoutPanel.ColumnCount = 4;
        notesTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
        notesTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
        notesTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
        notesTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        notesTableLayoutPanel.Controls.Add(locationLabel, 0, 0);
        notesTableLayoutPanel.Controls.Add(voltageRangeComboBox, 1, 0);
        notesTableLayoutPanel.Controls.Add(notesTitleLabel, 2, 0);
        notesTableLayoutPanel.Controls.Add(notesLabel, 3, 0);
        notesTableLayoutPanel.Location = new Point(242, 139);
        notesTableLayoutPanel.Margin = new Padding(4);
        notesTableLayoutPanel.Name = nameof(notesTableLayoutPanel);
        notesTableLayoutPanel.RowCount = 1;
        notesTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        notesTableLayoutPanel.Size = new Size(440, 60);
        notesTableLayoutPanel.TabIndex = 12;
        //
        // notesTitleLabel
        //
        notesTitleLabel.AutoSize = true;
        notesTitleLabel.Dock = DockStyle.Fill;
        notesTitleLabel.ImeMode = ImeMode.NoControl;
        notesTitleLabel.Location = new Point(193, 4);
        notesTitleLabel.Margin = new Padding(4);
        notesTitleLabel.Name = nameof(notesTitleLabel);
        notesTitleLabel.Size = new Size(41, 23);
        notesTitleLabel.TabIndex = 12;
        notesTitleLabel.TextAlign = ContentAlignment.MiddleLeft;
        //
        // notesLabel
        //
        notesLabel.AutoEllipsis = true;
        notesLabel.AutoSize = true;
        notesLabel.BackColor = SystemColors.Window;
        notesLabel.BorderStyle = BorderStyle.FixedSingle;
        notesLabel.Cursor = Cursors.IBeam;
        notesLabel.Dock = DockStyle.Fill;
        notesLabel.ImeMode = ImeMode.NoControl;
        notesLabel.Location = new Point(242, 0);
        notesLabel.Margin = new Padding(4, 0, 4, 0);
        notesLabel.Name = nameof(notesLabel);
        notesLabel.Size = new Size(190, 60);
        notesLabel.TabIndex = 9;
        notesLabel.TextAlign = ContentAlignment.MiddleLeft;
        notesLabel.UseMnemonic = false;
        notesLabel.MouseDown += NotesLabel_MouseDown;
        //
        // locationLabel
        //
        locationLabel.Anchor = AnchorStyles.Left;
        locationLabel.AutoSize = true;
        locationLabel.ImeMode = ImeMode.NoControl;
        locationLabel.Location = new Point(4, 8);
        locationLabel.Margin = new Padding(4, 0, 4, 0);
        locationLabel.Name = nameof(locationLabel);
        locationLabel.Size = new Size(53, 15);
        locationLabel.TabIndex = 13;
        //
        // voltageRangeComboBox
        //
        voltageRangeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        voltageRangeComboBox.FormattingEnabled = true;
        voltageRangeComboBox.Location = new Point(65, 4);
        voltageRangeComboBox.Margin = new Padding(4);
        voltageRangeComboBox.Name = nameof(voltageRangeComboBox);
        voltageRangeComboBox.Size = new Size(120, 23);
        voltageRangeComboBox.TabIndex = 16;
        voltageRangeComboBox.UserIndexChangeConfirmation += VoltageRangeComboBox_UserIndexChangeConfirmation;
        voltageRangeComboBox.SelectionChangeCommitted += VoltageRangeComboBox_SelectionChangeCommitted;
        //
        // NVHBox
        //
        AutoScaleDimensions = new SizeF(7F, 15F);
        AutoScaleMode = AutoScaleMode.Font;
        AutoSize = true;
        AutoSizeMode = AutoSizeMode.GrowAndShrink;
        Controls.Add(axesGroupBox);
        Margin = new Padding(0);
        Name = nameof(NVHBox);
        Padding = new Padding(0, 7, 0, 0);
        Size = new Size(698, 400);
        axesTableLayoutPanel.ResumeLayout(false);
        axesTableLayoutPanel.PerformLayout();
        axesGroupBox.ResumeLayout(false);
        axesGroupBox.PerformLayout();
        mainTableLayoutPanel.ResumeLayout(false);
        mainTableLayoutPanel.PerformLayout();
        axesAndConnectionTableLayoutPanel.ResumeLayout(false);
        axesAndConnectionTableLayoutPanel.PerformLayout();
        connectionTableLayoutPanel.ResumeLayout(false);
        connectionTableLayoutPanel.PerformLayout();
        orientationFlowLayoutPanel.ResumeLayout(false);
        orientationFlowLayoutPanel.PerformLayout();
        selectionTableLayoutPanel.ResumeLayout(false);
        selectionTableLayoutPanel.PerformLayout();
        notesTableLayoutPanel.ResumeLayout(false);
        notesTableLayoutPanel.PerformLayout();
        ResumeLayout(false);
        PerformLayout();
    }
}
