namespace NoiseVibrationHarshness.Views.PowertrainEditor;

partial class TireEditorView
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
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        this.tireNameLabel = new System.Windows.Forms.Label();
        this.tyreSelectionTextBox1 = new NoiseVibrationHarshness.Views.PowertrainEditor.TyreSelectionTextBox();
        this.tireWidthBindingSource = new System.Windows.Forms.BindingSource(this.components);
        this.label1 = new System.Windows.Forms.Label();
        this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
        ((System.ComponentModel.ISupportInitialize)(this.tireWidthBindingSource)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
        this.SuspendLayout();
        // 
        // tireNameLabel
        // 
        this.tireNameLabel.BackColor = System.Drawing.Color.Transparent;
        this.tireNameLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        this.tireNameLabel.Location = new System.Drawing.Point(4, 13);
        this.tireNameLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
        this.tireNameLabel.Name = "tireNameLabel";
        this.tireNameLabel.Size = new System.Drawing.Size(237, 32);
        this.tireNameLabel.TabIndex = 4;
        this.tireNameLabel.Text = "label2";
        this.tireNameLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
        // 
        // tyreSelectionTextBox1
        // 
        this.tyreSelectionTextBox1.DataBindings.Add(new System.Windows.Forms.Binding("Tyre", this.tireWidthBindingSource, "Tire", true));
        this.tyreSelectionTextBox1.ErrorProvider = this.errorProvider1;
        this.tyreSelectionTextBox1.Location = new System.Drawing.Point(53, 91);
        this.tyreSelectionTextBox1.Margin = new System.Windows.Forms.Padding(4, 4, 228, 4);
        this.tyreSelectionTextBox1.Name = "tyreSelectionTextBox1";
        this.tyreSelectionTextBox1.Size = new System.Drawing.Size(71, 32);
        this.tyreSelectionTextBox1.TabIndex = 64;
        this.tyreSelectionTextBox1.Text = "<Select>";
        this.tyreSelectionTextBox1.Tyre = null;
        // 
        // tireWidthBindingSource
        // 
        this.tireWidthBindingSource.DataSource = typeof(NoiseVibrationHarshness.ViewModels.PowertrainEditor.TireEditorViewModel);
        // 
        // label1
        // 
        this.label1.BackColor = System.Drawing.Color.Transparent;
        this.label1.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.tireWidthBindingSource, "DiameterText", true));
        this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        this.label1.Location = new System.Drawing.Point(4, 296);
        this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
        this.label1.Name = "label1";
        this.label1.Size = new System.Drawing.Size(237, 32);
        this.label1.TabIndex = 5;
        this.label1.Text = "label2";
        // 
        // errorProvider1
        // 
        this.errorProvider1.ContainerControl = this;
        // 
        // TireEditorView
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(11F, 9F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.label1);
        this.Controls.Add(this.tireNameLabel);
        this.Controls.Add(this.tyreSelectionTextBox1);
        this.Margin = new System.Windows.Forms.Padding(4);
        this.Name = "TireEditorView";
        this.Size = new System.Drawing.Size(168, 297);
        ((System.ComponentModel.ISupportInitialize)(this.tireWidthBindingSource)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();

    }

    #endregion

    private System.Windows.Forms.Label tireNameLabel;
    private Views.PowertrainEditor.TyreSelectionTextBox tyreSelectionTextBox1;
    private System.Windows.Forms.BindingSource tireWidthBindingSource;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.ErrorProvider errorProvider1;
}
