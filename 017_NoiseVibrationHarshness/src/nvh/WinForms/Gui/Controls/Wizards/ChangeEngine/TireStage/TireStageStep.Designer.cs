partial class TireStageStep
{
    private System.ComponentModel.IContainer components = null;

    #region Component Designer generated code
    void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
        this._promptLabel = new System.Windows.Forms.Label();
        this.myCheckBox = new System.Windows.Forms.CheckBox();
        this.noteLabel = new System.Windows.Forms.Label();
        this.frontTireEditorView = new NoiseVibrationHarshness.Views.PowertrainEditor.TireEditorView();
        this.viewModelBindingSource = new System.Windows.Forms.BindingSource(this.components);
        this.rearTireEditorView = new NoiseVibrationHarshness.Views.PowertrainEditor.TireEditorView();
        ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.viewModelBindingSource)).BeginInit();
        this.SuspendLayout();
        // 
        // Description
        // 
        this.Description.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
        this.Description.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
        this.Description.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        this.Description.Text = "";
        // 
        // errorProvider1
        // 
        this.errorProvider1.ContainerControl = this;
        // 
        // _promptLabel
        // 
        this._promptLabel.AutoSize = true;
        this._promptLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
        this._promptLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        this._promptLabel.Location = new System.Drawing.Point(24, 0);
        this._promptLabel.Name = "_promptLabel";
        this._promptLabel.Size = new System.Drawing.Size(210, 22);
        this._promptLabel.TabIndex = 28;
        this._promptLabel.Text = "Enter the five wheel lugs positions";
        // 
        // mycheckBox
        // 
        this.myCheckBox.AutoSize = true;
        this.myCheckBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        this.myCheckBox.Location = new System.Drawing.Point(321, 276);
        this.myCheckBox.Name = "mycheckBox";
        this.myCheckBox.Size = new System.Drawing.Size(216, 27);
        this.myCheckBox.TabIndex = 52;
        this.myCheckBox.Text = "Use the same value for both tires";
        this.myCheckBox.UseVisualStyleBackColor = true;
        // 
        // notelabel
        // 
        this.noteLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
        this.noteLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
        this.noteLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        this.noteLabel.Location = new System.Drawing.Point(305, 256);
        this.noteLabel.Name = "notelabel";
        this.noteLabel.Size = new System.Drawing.Size(306, 22);
        this.noteLabel.TabIndex = 42;
        this.noteLabel.Text = "< Press OFF + ON to continue";
        this.noteLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
        // 
        // frontTireEditorView
        // 
        this.frontTireEditorView.BackColor = System.Drawing.Color.Transparent;
        this.frontTireEditorView.IsRear = true;
        this.frontTireEditorView.Location = new System.Drawing.Point(277, 117);
        this.frontTireEditorView.Margin = new System.Windows.Forms.Padding(54, 53, 54, 53);
        this.frontTireEditorView.Name = "frontTireEditorView";
        this.frontTireEditorView.ReadOnly = false;
        this.frontTireEditorView.Size = new System.Drawing.Size(322, 150);
        this.frontTireEditorView.TabIndex = 54;
        this.frontTireEditorView.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        // 
        // viewModelBindingSource
        // 
        this.viewModelBindingSource.DataSource = typeof(NoiseVibrationHarshness.ViewModels.PowertrainEditor.Wizard.TireStageViewModel);
        // 
        // rearTireEditorView
        // 
        this.rearTireEditorView.BackColor = System.Drawing.Color.Transparent;
        this.rearTireEditorView.IsRear = false;
        this.rearTireEditorView.Location = new System.Drawing.Point(221, 117);
        this.rearTireEditorView.Margin = new System.Windows.Forms.Padding(54, 53, 54, 53);
        this.rearTireEditorView.Name = "rearTireEditorView";
        this.rearTireEditorView.ReadOnly = false;
        this.rearTireEditorView.Size = new System.Drawing.Size(227, 150);
        this.rearTireEditorView.TabIndex = 0;
        this.rearTireEditorView.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        // 
        // TireStageStep
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.frontTireEditorView);
        this.Controls.Add(this.rearTireEditorView);
        this.Controls.Add(this.noteLabel);
        this.Controls.Add(this.myCheckBox);
        this.Controls.Add(this._promptLabel);
        this.Name = "TireStageView";
        this.StepDescription = "";
        this.StepTitle = "";
        this.Controls.SetChildIndex(this._promptLabel, 0);
        this.Controls.SetChildIndex(this.myCheckBox, 0);
        this.Controls.SetChildIndex(this.noteLabel, 0);
        this.Controls.SetChildIndex(this.Description, 0);
        this.Controls.SetChildIndex(this.rearTireEditorView, 0);
        this.Controls.SetChildIndex(this.frontTireEditorView, 0);
        ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.viewModelBindingSource)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();

    }
    #endregion

    private System.Windows.Forms.Label _promptLabel;
    private System.Windows.Forms.ErrorProvider errorProvider1;
    private System.Windows.Forms.CheckBox myCheckBox;
    private System.Windows.Forms.Label noteLabel;
    private System.Windows.Forms.BindingSource viewModelBindingSource;
    private NoiseVibrationHarshness.Views.PowertrainEditor.TireEditorView rearTireEditorView;
    private NoiseVibrationHarshness.Views.PowertrainEditor.TireEditorView frontTireEditorView;
}
