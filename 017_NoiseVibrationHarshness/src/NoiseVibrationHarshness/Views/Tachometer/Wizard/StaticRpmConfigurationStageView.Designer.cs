namespace NoiseVibrationHarshness.Views.Tachometer.Wizard;

partial class StaticRpmConfigurationStageView
{
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Label _promptLabel;
    private System.Windows.Forms.Integration.ElementHost _panelHost;
    private System.Windows.Forms.Integration.ElementHost _connectionStatusHost;
    private System.Windows.Forms.BindingSource bindingSource1;

    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        _promptLabel = new System.Windows.Forms.Label();
        _panelHost = new System.Windows.Forms.Integration.ElementHost();
        _connectionStatusHost = new System.Windows.Forms.Integration.ElementHost();
        bindingSource1 = new System.Windows.Forms.BindingSource(components);
        ((System.ComponentModel.ISupportInitialize)bindingSource1).BeginInit();
        SuspendLayout();
        //
        // Description
        //
        Description.Size = new System.Drawing.Size(406, 395);
        //
        // _promptLabel
        //
        _promptLabel.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
        _promptLabel.Location = new System.Drawing.Point(108, 0);
        _promptLabel.Name = "_promptLabel";
        _promptLabel.Size = new System.Drawing.Size(109, 42);
        _promptLabel.TabIndex = 5;
        _promptLabel.Text = "label1";
        _promptLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        //
        // _panelHost
        //
        _panelHost.AutoSize = true;
        _panelHost.Location = new System.Drawing.Point(59, 144);
        _panelHost.Name = "_panelHost";
        _panelHost.Size = new System.Drawing.Size(145, 146);
        _panelHost.TabIndex = 12;
        //
        // _connectionStatusHost
        //
        _connectionStatusHost.Location = new System.Drawing.Point(112, 113);
        _connectionStatusHost.Name = "_connectionStatusHost";
        _connectionStatusHost.Size = new System.Drawing.Size(106, 114);
        _connectionStatusHost.TabIndex = 4;
        //
        // bindingSource1
        //
        bindingSource1.DataSource = typeof(NoiseVibrationHarshness.ViewModels.Tachometer.Wizard.StaticRpmConfigurationStageViewModel);
        //
        // StaticRpmConfigurationStageView
        //
        AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        Controls.Add(_connectionStatusHost);
        Controls.Add(_panelHost);
        Controls.Add(_promptLabel);
        Name = "StaticRpmConfigurationStageView";
        Size = new System.Drawing.Size(579, 673);
        Controls.SetChildIndex(Description, 0);
        Controls.SetChildIndex(_promptLabel, 0);
        Controls.SetChildIndex(_panelHost, 0);
        Controls.SetChildIndex(_connectionStatusHost, 0);
        ((System.ComponentModel.ISupportInitialize)bindingSource1).EndInit();
        ResumeLayout(false);
    }
}
