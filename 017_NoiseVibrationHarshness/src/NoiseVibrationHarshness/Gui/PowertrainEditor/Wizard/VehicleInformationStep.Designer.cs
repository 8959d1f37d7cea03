using System;

partial class VehicleInformationStep
{
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && ViewModel is IDisposable disposableViewModel)
            disposableViewModel.Dispose();
        if (disposing && (components != null))
            components.Dispose();
        
        base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        _promptLabel = new System.Windows.Forms.Label();
        _promptLabel2 = new System.Windows.Forms.Label();
        _modelCodeLabel = new System.Windows.Forms.Label();
        comboBoxModelCode = new System.Windows.Forms.ComboBox();
        _bindingSource = new System.Windows.Forms.BindingSource(components);
        _bindingSource_EngineTypeKeyValuePairs = new System.Windows.Forms.BindingSource(components);
        comboBoxEngineCode = new System.Windows.Forms.ComboBox();
        _bindingSource_EngineCodeKeyValuePairs = new System.Windows.Forms.BindingSource(components);
        _engineTypeLabel = new System.Windows.Forms.Label();
        _makeLabel = new System.Windows.Forms.Label();
        comboBoxMake = new System.Windows.Forms.ComboBox();
        _bindingSource_MakesKeyValuePairs = new System.Windows.Forms.BindingSource(components);
        _modelLabel = new System.Windows.Forms.Label();
        comboBoxCarModel = new System.Windows.Forms.ComboBox();
        _bindingSource_ModelKeyValuePairs = new System.Windows.Forms.BindingSource(components);
        comboBoxPowertrainCode = new System.Windows.Forms.ComboBox();
        _bindingSource_PowertrainKeyValuePairs = new System.Windows.Forms.BindingSource(components);
        _gearBoxCodeLabel = new System.Windows.Forms.Label();
        textBoxTransmission = new System.Windows.Forms.TextBox();
        _engineConfigurationLabel = new System.Windows.Forms.Label();
        _cylindersLabel = new System.Windows.Forms.Label();
        numericUpDownNumberOfCyclinders = new System.Windows.Forms.NumericUpDown();
        textBoxEngine = new System.Windows.Forms.TextBox();
        _powertrainLabel = new System.Windows.Forms.Label();
        _yearLabel = new System.Windows.Forms.Label();
        numericUpDownYear = new System.Windows.Forms.NumericUpDown();
        _newPowertrainButton = new System.Windows.Forms.Button();
        ((System.ComponentModel.ISupportInitialize)_bindingSource).BeginInit();
        ((System.ComponentModel.ISupportInitialize)_bindingSource_EngineTypeKeyValuePairs).BeginInit();
        ((System.ComponentModel.ISupportInitialize)_bindingSource_EngineCodeKeyValuePairs).BeginInit();
        ((System.ComponentModel.ISupportInitialize)_bindingSource_MakesKeyValuePairs).BeginInit();
        ((System.ComponentModel.ISupportInitialize)_bindingSource_ModelKeyValuePairs).BeginInit();
        ((System.ComponentModel.ISupportInitialize)_bindingSource_PowertrainKeyValuePairs).BeginInit();
        ((System.ComponentModel.ISupportInitialize)numericUpDownNumberOfCyclinders).BeginInit();
        ((System.ComponentModel.ISupportInitialize)numericUpDownYear).BeginInit();
        SuspendLayout();
        // 
        // Description
        // 
        Description.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        Description.Font = new System.Drawing.Font("Segoe UI", 10F);
        Description.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        // 
        // _promptLabel
        // 
        _promptLabel.AutoSize = true;
        _promptLabel.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
        _promptLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        _promptLabel.Location = new System.Drawing.Point(24, 0);
        _promptLabel.Name = "_promptLabel";
        _promptLabel.Size = new System.Drawing.Size(323, 22);
        _promptLabel.TabIndex = 165;
        _promptLabel.Text = "Select Vehicle to Perform Tests On:";
        // 
        // _promptLabel2
        // 
        _promptLabel2.AutoSize = true;
        _promptLabel2.Font = new System.Drawing.Font("Segoe UI", 10F);
        _promptLabel2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        _promptLabel2.Location = new System.Drawing.Point(132, 324);
        _promptLabel2.Name = "_promptLabel2";
        _promptLabel2.Size = new System.Drawing.Size(325, 22);
        _promptLabel2.TabIndex = 130;
        _promptLabel2.Text = "Press \"Next\" to continue.";
        // 
        // _modelCodeLabel
        // 
        _modelCodeLabel.AutoSize = true;
        _modelCodeLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        _modelCodeLabel.Location = new System.Drawing.Point(197, 326);
        _modelCodeLabel.Name = "_modelCodeLabel";
        _modelCodeLabel.Size = new System.Drawing.Size(139, 41);
        _modelCodeLabel.TabIndex = 24;
        _modelCodeLabel.Text = "Model Code:";
        // 
        // comboBoxModelCode
        // 
        comboBoxModelCode.DataBindings.Add(new System.Windows.Forms.Binding("SelectedItem", _bindingSource, "SelectedModelCode", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
        comboBoxModelCode.DataSource = _bindingSource_EngineTypeKeyValuePairs;
        comboBoxModelCode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        comboBoxModelCode.FormattingEnabled = true;
        comboBoxModelCode.Location = new System.Drawing.Point(319, 327);
        comboBoxModelCode.Name = "comboBoxModelCode";
        comboBoxModelCode.Size = new System.Drawing.Size(227, 35);
        comboBoxModelCode.TabIndex = 91;
        comboBoxModelCode.SelectionChangeCommitted += comboBoxEngineType_SelectionChangeCommitted;
        // 
        // _bindingSource
        // 
        _bindingSource.DataSource = typeof(NoiseVibrationHarshness.ViewModels.PowertrainEditor.Wizard.VehicleInformationStageViewModel);
        // 
        // _bindingSource_EngineTypeKeyValuePairs
        // 
        _bindingSource_EngineTypeKeyValuePairs.DataMember = "EngineTypeKeyValuePairs";
        _bindingSource_EngineTypeKeyValuePairs.DataSource = _bindingSource;
        // 
        // comboBoxEngineCode
        // 
        comboBoxEngineCode.DataBindings.Add(new System.Windows.Forms.Binding("Text", _bindingSource, "SelectedEngineCode", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
        comboBoxEngineCode.DataSource = _bindingSource_EngineCodeKeyValuePairs;
        comboBoxEngineCode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        comboBoxEngineCode.FormattingEnabled = true;
        comboBoxEngineCode.Location = new System.Drawing.Point(319, 328);
        comboBoxEngineCode.Name = "comboBoxEngineCode";
        comboBoxEngineCode.Size = new System.Drawing.Size(227, 35);
        comboBoxEngineCode.TabIndex = 74;
        comboBoxEngineCode.SelectionChangeCommitted += comboBoxTransmissionCode_SelectionChangeCommitted;
        // 
        // _bindingSource_EngineCodeKeyValuePairs
        // 
        _bindingSource_EngineCodeKeyValuePairs.DataMember = "EngineCodeKeyValuePairs";
        _bindingSource_EngineCodeKeyValuePairs.DataSource = _bindingSource;
        // 
        // _engineTypeLabel
        // 
        _engineTypeLabel.AutoSize = true;
        _engineTypeLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        _engineTypeLabel.Location = new System.Drawing.Point(122, 239);
        _engineTypeLabel.Name = "_engineTypeLabel";
        _engineTypeLabel.Size = new System.Drawing.Size(238, 41);
        _engineTypeLabel.TabIndex = 197;
        _engineTypeLabel.Text = "Engine Type:";
        // 
        // _makeLabel
        // 
        _makeLabel.AutoSize = true;
        _makeLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        _makeLabel.Location = new System.Drawing.Point(253, 108);
        _makeLabel.Name = "_makeLabel";
        _makeLabel.Size = new System.Drawing.Size(74, 41);
        _makeLabel.TabIndex = 126;
        _makeLabel.Text = "Make:";
        // 
        // comboBoxMake
        // 
        comboBoxMake.DataBindings.Add(new System.Windows.Forms.Binding("SelectedItem", _bindingSource, "SelectedMake", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
        comboBoxMake.DataSource = _bindingSource_MakesKeyValuePairs;
        comboBoxMake.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        comboBoxMake.FormattingEnabled = true;
        comboBoxMake.Location = new System.Drawing.Point(319, 200);
        comboBoxMake.Name = "comboBoxMake";
        comboBoxMake.Size = new System.Drawing.Size(227, 35);
        comboBoxMake.TabIndex = 122;
        comboBoxMake.SelectionChangeCommitted += comboBoxMake_SelectionChangeCommitted;
        // 
        // _bindingSource_MakesKeyValuePairs
        // 
        _bindingSource_MakesKeyValuePairs.DataMember = "MakesKeyValuePairs";
        _bindingSource_MakesKeyValuePairs.DataSource = _bindingSource;
        // 
        // _modelLabel
        // 
        _modelLabel.AutoSize = true;
        _modelLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        _modelLabel.Location = new System.Drawing.Point(280, 252);
        _modelLabel.Name = "_modelLabel";
        _modelLabel.Size = new System.Drawing.Size(200, 41);
        _modelLabel.TabIndex = 170;
        _modelLabel.Text = "Model:";
        // 
        // comboBoxCarModel
        // 
        comboBoxCarModel.DataBindings.Add(new System.Windows.Forms.Binding("SelectedItem", _bindingSource, "SelectedModel", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
        comboBoxCarModel.DataSource = _bindingSource_ModelKeyValuePairs;
        comboBoxCarModel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        comboBoxCarModel.FormattingEnabled = true;
        comboBoxCarModel.Location = new System.Drawing.Point(319, 107);
        comboBoxCarModel.Name = "comboBoxCarModel";
        comboBoxCarModel.Size = new System.Drawing.Size(227, 35);
        comboBoxCarModel.TabIndex = 251;
        comboBoxCarModel.SelectionChangeCommitted += comboBoxModel_SelectionChangeCommitted;
        // 
        // _bindingSource_ModelKeyValuePairs
        // 
        _bindingSource_ModelKeyValuePairs.DataMember = "ModelsKeyValuePairs";
        _bindingSource_ModelKeyValuePairs.DataSource = _bindingSource;
        // 
        // comboBoxPowertrainCode
        // 
        comboBoxPowertrainCode.DataBindings.Add(new System.Windows.Forms.Binding("SelectedItem", _bindingSource, "SelectedTransmissionCode", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
        comboBoxPowertrainCode.DataSource = _bindingSource_PowertrainKeyValuePairs;
        comboBoxPowertrainCode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        comboBoxPowertrainCode.FormattingEnabled = true;
        comboBoxPowertrainCode.Location = new System.Drawing.Point(110, 200);
        comboBoxPowertrainCode.Name = "comboBoxPowertrainCode";
        comboBoxPowertrainCode.Size = new System.Drawing.Size(227, 35);
        comboBoxPowertrainCode.TabIndex = 213;
        comboBoxPowertrainCode.SelectionChangeCommitted += comboBoxTransmissionType_SelectionChangeCommitted;
        // 
        // _bindingSource_PowertrainKeyValuePairs
        // 
        _bindingSource_PowertrainKeyValuePairs.DataMember = "PowertrainsKeyValuePairs";
        _bindingSource_PowertrainKeyValuePairs.DataSource = _bindingSource;
        // 
        // _gearBoxCodeLabel
        // 
        _gearBoxCodeLabel.AutoSize = true;
        _gearBoxCodeLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        _gearBoxCodeLabel.Location = new System.Drawing.Point(329, 108);
        _gearBoxCodeLabel.Name = "_gearBoxCodeLabel";
        _gearBoxCodeLabel.Size = new System.Drawing.Size(226, 41);
        _gearBoxCodeLabel.TabIndex = 35;
        _gearBoxCodeLabel.Text = "Gear Box Code:";
        // 
        // textBoxTransmission
        // 
        textBoxTransmission.DataBindings.Add(new System.Windows.Forms.Binding("Text", _bindingSource, "SelectedTransmission", true));
        textBoxTransmission.Location = new System.Drawing.Point(110, 330);
        textBoxTransmission.Name = "textBoxTransmission";
        textBoxTransmission.ReadOnly = true;
        textBoxTransmission.Size = new System.Drawing.Size(227, 29);
        textBoxTransmission.TabIndex = 164;
        // 
        // _engineConfigurationLabel
        // 
        _engineConfigurationLabel.AutoSize = true;
        _engineConfigurationLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        _engineConfigurationLabel.Location = new System.Drawing.Point(314, 331);
        _engineConfigurationLabel.Name = "_engineConfigurationLabel";
        _engineConfigurationLabel.Size = new System.Drawing.Size(236, 41);
        _engineConfigurationLabel.TabIndex = 31;
        _engineConfigurationLabel.Text = "Engine Configuration:";
        // 
        // _cylindersLabel
        // 
        _cylindersLabel.AutoSize = true;
        _cylindersLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        _cylindersLabel.Location = new System.Drawing.Point(332, 21);
        _cylindersLabel.Name = "_cylindersLabel";
        _cylindersLabel.Size = new System.Drawing.Size(226, 41);
        _cylindersLabel.TabIndex = 200;
        _cylindersLabel.Text = "Cylinders:";
        // 
        // numericUpDownNumberOfCyclinders
        // 
        numericUpDownNumberOfCyclinders.DataBindings.Add(new System.Windows.Forms.Binding("Value", _bindingSource, "NumberOfCylinders", true));
        numericUpDownNumberOfCyclinders.Enabled = false;
        numericUpDownNumberOfCyclinders.Location = new System.Drawing.Point(110, 328);
        numericUpDownNumberOfCyclinders.Maximum = new decimal(new int[] { 41, 0, 0, 0 });
        numericUpDownNumberOfCyclinders.Name = "numericUpDownNumberOfCyclinders";
        numericUpDownNumberOfCyclinders.Size = new System.Drawing.Size(227, 29);
        numericUpDownNumberOfCyclinders.TabIndex = 174;
        numericUpDownNumberOfCyclinders.Value = new decimal(new int[] { 4, 0, 0, 0 });
        // 
        // textBoxEngine
        // 
        textBoxEngine.DataBindings.Add(new System.Windows.Forms.Binding("Text", _bindingSource, "SelectedEngine", true));
        textBoxEngine.Location = new System.Drawing.Point(110, 327);
        textBoxEngine.Name = "textBoxEngine";
        textBoxEngine.ReadOnly = true;
        textBoxEngine.Size = new System.Drawing.Size(227, 29);
        textBoxEngine.TabIndex = 204;
        // 
        // _powertrainLabel
        // 
        _powertrainLabel.AutoSize = true;
        _powertrainLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        _powertrainLabel.Location = new System.Drawing.Point(241, 326);
        _powertrainLabel.Name = "_powertrainLabel";
        _powertrainLabel.Size = new System.Drawing.Size(243, 41);
        _powertrainLabel.TabIndex = 108;
        _powertrainLabel.Text = "Powertrain:";
        // 
        // _yearLabel
        // 
        _yearLabel.AutoSize = true;
        _yearLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        _yearLabel.Location = new System.Drawing.Point(333, 252);
        _yearLabel.Name = "_yearLabel";
        _yearLabel.Size = new System.Drawing.Size(126, 41);
        _yearLabel.TabIndex = 208;
        _yearLabel.Text = "Year";
        // 
        // numericUpDownYear
        // 
        numericUpDownYear.DataBindings.Add(new System.Windows.Forms.Binding("Value", _bindingSource, "Year", true));
        numericUpDownYear.Enabled = false;
        numericUpDownYear.Increment = new decimal(new int[] { 1, 0, 0, 0 });
        numericUpDownYear.Location = new System.Drawing.Point(110, 334);
        numericUpDownYear.Maximum = new decimal(new int[] { 246, 0, 0, 0 });
        numericUpDownYear.Name = "numericUpDownYear";
        numericUpDownYear.Size = new System.Drawing.Size(227, 29);
        numericUpDownYear.TabIndex = 305;
        numericUpDownYear.Value = new decimal(new int[] { 248, 0, 0, 0 });
        // 
        // _newPowertrainButton
        // 
        _newPowertrainButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        _newPowertrainButton.Location = new System.Drawing.Point(319, 335);
        _newPowertrainButton.Name = "_newPowertrainButton";
        _newPowertrainButton.Size = new System.Drawing.Size(252, 160);
        _newPowertrainButton.TabIndex = 141;
        _newPowertrainButton.Text = "Add New Vehicle";
        _newPowertrainButton.UseVisualStyleBackColor = true;
        _newPowertrainButton.Click += newPowertrainButton_Click;
        // 
        // VehicleInformationStep
        // 
        Controls.Add(_newPowertrainButton);
        Controls.Add(comboBoxPowertrainCode);
        Controls.Add(_gearBoxCodeLabel);
        Controls.Add(textBoxTransmission);
        Controls.Add(_engineConfigurationLabel);
        Controls.Add(_cylindersLabel);
        Controls.Add(numericUpDownNumberOfCyclinders);
        Controls.Add(textBoxEngine);
        Controls.Add(_powertrainLabel);
        Controls.Add(_yearLabel);
        Controls.Add(numericUpDownYear);
        Controls.Add(_modelCodeLabel);
        Controls.Add(comboBoxModelCode);
        Controls.Add(comboBoxEngineCode);
        Controls.Add(_engineTypeLabel);
        Controls.Add(_makeLabel);
        Controls.Add(comboBoxMake);
        Controls.Add(_modelLabel);
        Controls.Add(comboBoxCarModel);
        Controls.Add(_promptLabel2);
        Controls.Add(_promptLabel);
        Name = "VehicleInformationStage";
        StepTitle = "Vehicle Information";
        Controls.SetChildIndex(Description, 0);
        Controls.SetChildIndex(_promptLabel, 0);
        Controls.SetChildIndex(_promptLabel2, 0);
        Controls.SetChildIndex(comboBoxCarModel, 0);
        Controls.SetChildIndex(_modelLabel, 0);
        Controls.SetChildIndex(comboBoxMake, 0);
        Controls.SetChildIndex(_makeLabel, 0);
        Controls.SetChildIndex(_engineTypeLabel, 0);
        Controls.SetChildIndex(comboBoxEngineCode, 0);
        Controls.SetChildIndex(comboBoxModelCode, 0);
        Controls.SetChildIndex(_modelCodeLabel, 0);
        Controls.SetChildIndex(numericUpDownYear, 0);
        Controls.SetChildIndex(_yearLabel, 0);
        Controls.SetChildIndex(_powertrainLabel, 0);
        Controls.SetChildIndex(textBoxEngine, 0);
        Controls.SetChildIndex(numericUpDownNumberOfCyclinders, 0);
        Controls.SetChildIndex(_cylindersLabel, 0);
        Controls.SetChildIndex(_engineConfigurationLabel, 0);
        Controls.SetChildIndex(textBoxTransmission, 0);
        Controls.SetChildIndex(_gearBoxCodeLabel, 0);
        Controls.SetChildIndex(comboBoxPowertrainCode, 0);
        Controls.SetChildIndex(_newPowertrainButton, 0);
        ((System.ComponentModel.ISupportInitialize)_bindingSource).EndInit();
        ((System.ComponentModel.ISupportInitialize)_bindingSource_EngineTypeKeyValuePairs).EndInit();
        ((System.ComponentModel.ISupportInitialize)_bindingSource_EngineCodeKeyValuePairs).EndInit();
        ((System.ComponentModel.ISupportInitialize)_bindingSource_MakesKeyValuePairs).EndInit();
        ((System.ComponentModel.ISupportInitialize)_bindingSource_ModelKeyValuePairs).EndInit();
        ((System.ComponentModel.ISupportInitialize)_bindingSource_PowertrainKeyValuePairs).EndInit();
        ((System.ComponentModel.ISupportInitialize)numericUpDownNumberOfCyclinders).EndInit();
        ((System.ComponentModel.ISupportInitialize)numericUpDownYear).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion
    private System.Windows.Forms.Label _promptLabel;
    private System.Windows.Forms.Label _promptLabel2;
    private System.Windows.Forms.Label _modelCodeLabel;
    private System.Windows.Forms.ComboBox comboBoxModelCode;
    private System.Windows.Forms.ComboBox comboBoxEngineCode;
    private System.Windows.Forms.Label _engineTypeLabel;
    private System.Windows.Forms.Label _makeLabel;
    private System.Windows.Forms.ComboBox comboBoxMake;
    private System.Windows.Forms.Label _modelLabel;
    private System.Windows.Forms.ComboBox comboBoxCarModel;
    private System.Windows.Forms.ComboBox comboBoxPowertrainCode;
    private System.Windows.Forms.Label _gearBoxCodeLabel;
    private System.Windows.Forms.TextBox textBoxTransmission;
    private System.Windows.Forms.Label _engineConfigurationLabel;
    private System.Windows.Forms.Label _cylindersLabel;
    private System.Windows.Forms.NumericUpDown numericUpDownNumberOfCyclinders;
    private System.Windows.Forms.TextBox textBoxEngine;
    private System.Windows.Forms.Label _powertrainLabel;
    private System.Windows.Forms.Label _yearLabel;
    private System.Windows.Forms.NumericUpDown numericUpDownYear;
    private System.Windows.Forms.Button _newPowertrainButton;
    private System.Windows.Forms.BindingSource _bindingSource;
    private System.Windows.Forms.BindingSource _bindingSource_MakesKeyValuePairs;
    private System.Windows.Forms.BindingSource _bindingSource_ModelKeyValuePairs;
    private System.Windows.Forms.BindingSource _bindingSource_PowertrainKeyValuePairs;
    private System.Windows.Forms.BindingSource _bindingSource_EngineTypeKeyValuePairs;
    private System.Windows.Forms.BindingSource _bindingSource_EngineCodeKeyValuePairs;
}
