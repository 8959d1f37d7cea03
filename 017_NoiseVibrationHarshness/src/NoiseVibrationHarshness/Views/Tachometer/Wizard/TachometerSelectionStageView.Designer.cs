namespace NoiseVibrationHarshness.Views.Tachometer.Wizard;

partial class TachometerSelectionStageView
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
        if (disposing)
        {
            DataContext?.Dispose();
            DataContext = null;

            components?.Dispose();
        }

        base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
        components = new System.ComponentModel.Container();
        _promptLabel = new System.Windows.Forms.Label();
        helpText = new System.Windows.Forms.Label();
        viewModelBindingSource = new System.Windows.Forms.BindingSource(components);
        _sourceSelectorView = new System.Windows.Forms.Integration.ElementHost();
        ((System.ComponentModel.ISupportInitialize)viewModelBindingSource).BeginInit();
        SuspendLayout();
        // 
        // Description
        // 
        Description.Size = new System.Drawing.Size(106, 107);
        // 
        // _promptLabel
        // 
        _promptLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
        _promptLabel.Location = new System.Drawing.Point(0, 0);
        _promptLabel.Name = "_promptLabel";
        _promptLabel.Size = new System.Drawing.Size(147, 42);
        _promptLabel.TabIndex = 5;
        _promptLabel.Text = "Prompt";
        _promptLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // helpText
        // 
        helpText.DataBindings.Add(new System.Windows.Forms.Binding("Text", viewModelBindingSource, "HelpText", true));
        helpText.Location = new System.Drawing.Point(0, 148);
        helpText.Name = "helpText";
        helpText.Size = new System.Drawing.Size(147, 42);
        helpText.TabIndex = 6;
        helpText.Text = "Help Text";
        // 
        // viewModelBindingSource
        // 
        viewModelBindingSource.DataSource = typeof(ViewModels.Tachometer.Wizard.TachometerSelectionStageViewModel);
        // 
        // _sourceSelectorView
        // 
        _sourceSelectorView.Location = new System.Drawing.Point(141, 105);
        _sourceSelectorView.Name = "_sourceSelectorView";
        _sourceSelectorView.Size = new System.Drawing.Size(106, 149);
        _sourceSelectorView.TabIndex = 1;
        // 
        // TachometerSelectionStageView
        // 
        AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        Controls.Add(helpText);
        Controls.Add(_promptLabel);
        Controls.Add(_sourceSelectorView);
        Name = "TachometerSelectionStageView";
        Size = new System.Drawing.Size(115, 116);
        Controls.SetChildIndex(Description, 0);
        Controls.SetChildIndex(_sourceSelectorView, 0);
        Controls.SetChildIndex(_promptLabel, 0);
        Controls.SetChildIndex(helpText, 0);
        ((System.ComponentModel.ISupportInitialize)viewModelBindingSource).EndInit();
        ResumeLayout(false);
    }

    #endregion

    private System.Windows.Forms.Integration.ElementHost _sourceSelectorView;
    private System.Windows.Forms.Label _promptLabel;
    private System.Windows.Forms.Label helpText;
    private System.Windows.Forms.BindingSource viewModelBindingSource;
}
