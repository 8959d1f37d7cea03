using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.ViewModels.PowertrainEditor;
using NoiseVibrationHarshness.Vibrations;
using Resources = NoiseVibrationHarshness.Properties.Resources;

namespace NoiseVibrationHarshness.Views.PowertrainEditor
{
    public class EngineEditorView : UserControl
    {
        private System.ComponentModel.IContainer components;
        private ComboBox cbCylinderCount;
        private ComboBox cbConfiguration;
        private Label lblConfiguration;
        private Label _cylinderCountLabel;
        private BindingSource engineEditorViewModelBindingSource;
        private BindingSource engineEditorViewModelEngineConfigurationsBindingSource;
        private BindingSource engineEditorViewModelCylinderCountsBindingSource;
        private ComboBox cbEnginePosition;
        private Label lblEnginePosition;
        private BindingSource engineEditorViewModelEnginePositionsBindingSource;

        public EngineEditorView()
        {
            InitializeComponent();
            _cylinderCountLabel.Text = Resources.CylinderCount;
            lblConfiguration.Text = Resources.EngineConfiguration;
            lblEnginePosition.Text = Resources.EnginePosition;
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            cbCylinderCount = new ComboBox();
            engineEditorViewModelBindingSource = new BindingSource(components);
            engineEditorViewModelCylinderCountsBindingSource = new BindingSource(components);
            cbConfiguration = new ComboBox();
            engineEditorViewModelEngineConfigurationsBindingSource = new BindingSource(components);
            lblConfiguration = new Label();
            _cylinderCountLabel = new Label();
            cbEnginePosition = new ComboBox();
            engineEditorViewModelEnginePositionsBindingSource = new BindingSource(components);
            lblEnginePosition = new Label();
            ((System.ComponentModel.ISupportInitialize)engineEditorViewModelBindingSource).BeginInit();
            ((System.ComponentModel.ISupportInitialize)engineEditorViewModelCylinderCountsBindingSource).BeginInit();
            ((System.ComponentModel.ISupportInitialize)engineEditorViewModelEngineConfigurationsBindingSource).BeginInit();
            ((System.ComponentModel.ISupportInitialize)engineEditorViewModelEnginePositionsBindingSource).BeginInit();
            SuspendLayout();
            // 
            // cbCylinderCount
            // 
            cbCylinderCount.DataBindings.Add(new Binding("SelectedItem", engineEditorViewModelBindingSource, "SelectedCylinderCount", true));
            cbCylinderCount.DataSource = engineEditorViewModelCylinderCountsBindingSource;
            cbCylinderCount.DropDownStyle = ComboBoxStyle.DropDownList;
            cbCylinderCount.Location = new System.Drawing.Point(219, 24);
            cbCylinderCount.Margin = new Padding(4, 4, 4, 4);
            cbCylinderCount.Name = "cbCylinderCount";
            cbCylinderCount.Size = new System.Drawing.Size(210, 85);
            cbCylinderCount.TabIndex = 0;
            // 
            // engineEditorViewModelBindingSource
            // 
            engineEditorViewModelBindingSource.DataSource = typeof(EngineEditorViewModel);
            // 
            // engineEditorViewModelCylinderCountsBindingSource
            // 
            engineEditorViewModelCylinderCountsBindingSource.DataMember = "CylinderCounts";
            engineEditorViewModelCylinderCountsBindingSource.DataSource = engineEditorViewModelBindingSource;
            // 
            // cbConfiguration
            // 
            cbConfiguration.DataBindings.Add(new Binding("SelectedItem", engineEditorViewModelBindingSource, "SelectedEngineConfiguration", true, DataSourceUpdateMode.Never));
            cbConfiguration.DataSource = engineEditorViewModelEngineConfigurationsBindingSource;
            cbConfiguration.DisplayMember = "Name";
            cbConfiguration.DropDownStyle = ComboBoxStyle.DropDownList;
            cbConfiguration.Location = new System.Drawing.Point(219, 45);
            cbConfiguration.Margin = new Padding(4, 4, 4, 4);
            cbConfiguration.Name = "cbConfiguration";
            cbConfiguration.Size = new System.Drawing.Size(210, 85);
            cbConfiguration.TabIndex = 1;
            cbConfiguration.ValueMember = "Value";
            cbConfiguration.SelectionChangeCommitted += cbConfiguration_SelectionChangeCommitted;
            // 
            // engineEditorViewModelEngineConfigurationsBindingSource
            // 
            engineEditorViewModelEngineConfigurationsBindingSource.DataMember = "EngineConfigurations";
            engineEditorViewModelEngineConfigurationsBindingSource.DataSource = engineEditorViewModelBindingSource;
            // 
            // lblConfiguration
            // 
            lblConfiguration.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            lblConfiguration.ImeMode = ImeMode.NoControl;
            lblConfiguration.Location = new System.Drawing.Point(4, 6);
            lblConfiguration.Margin = new Padding(4, 0, 4, 0);
            lblConfiguration.Name = "lblConfiguration";
            lblConfiguration.Size = new System.Drawing.Size(73, 14);
            lblConfiguration.TabIndex = 2;
            lblConfiguration.Text = "Configuration:";
            lblConfiguration.TextAlign = ContentAlignment.TopRight;
            // 
            // _cylinderCountLabel
            // 
            _cylinderCountLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            _cylinderCountLabel.ImeMode = ImeMode.NoControl;
            _cylinderCountLabel.Location = new System.Drawing.Point(4, 24);
            _cylinderCountLabel.Margin = new Padding(4, 0, 4, 0);
            _cylinderCountLabel.Name = "_cylinderCountLabel";
            _cylinderCountLabel.Size = new System.Drawing.Size(73, 14);
            _cylinderCountLabel.TabIndex = 6;
            _cylinderCountLabel.Text = "Cylinder count:";
            _cylinderCountLabel.TextAlign = ContentAlignment.TopRight;
            // 
            // cbEnginePosition
            // 
            cbEnginePosition.DataBindings.Add(new Binding("SelectedItem", engineEditorViewModelBindingSource, "SelectedEnginePosition", true));
            cbEnginePosition.DataSource = engineEditorViewModelEnginePositionsBindingSource;
            cbEnginePosition.DisplayMember = "Name";
            cbEnginePosition.DropDownStyle = ComboBoxStyle.DropDownList;
            cbEnginePosition.Location = new System.Drawing.Point(219, 252);
            cbEnginePosition.Margin = new Padding(4, 4, 4, 4);
            cbEnginePosition.Name = "cbEnginePosition";
            cbEnginePosition.Size = new System.Drawing.Size(210, 85);
            cbEnginePosition.TabIndex = 4;
            cbEnginePosition.ValueMember = "Value";
            cbEnginePosition.SelectionChangeCommitted += cbEnginePosition_SelectionChangeCommitted;
            // 
            // engineEditorViewModelEnginePositionsBindingSource
            // 
            engineEditorViewModelEnginePositionsBindingSource.DataMember = "EnginePositions";
            engineEditorViewModelEnginePositionsBindingSource.DataSource = engineEditorViewModelBindingSource;
            // 
            // lblEnginePosition
            // 
            lblEnginePosition.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            lblEnginePosition.ImeMode = ImeMode.NoControl;
            lblEnginePosition.Location = new System.Drawing.Point(4, 253);
            lblEnginePosition.Margin = new Padding(4, 0, 4, 0);
            lblEnginePosition.Name = "lblEnginePosition";
            lblEnginePosition.Size = new System.Drawing.Size(73, 14);
            lblEnginePosition.TabIndex = 5;
            lblEnginePosition.Text = "Engine position:";
            lblEnginePosition.TextAlign = ContentAlignment.TopRight;
            // 
            // EngineEditorView
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(cbEnginePosition);
            Controls.Add(lblEnginePosition);
            Controls.Add(cbCylinderCount);
            Controls.Add(cbConfiguration);
            Controls.Add(lblConfiguration);
            Controls.Add(_cylinderCountLabel);
            Margin = new Padding(4, 4, 4, 4);
            Name = "EngineEditorView";
            Size = new System.Drawing.Size(254, 255);
            ((System.ComponentModel.ISupportInitialize)engineEditorViewModelBindingSource).EndInit();
            ((System.ComponentModel.ISupportInitialize)engineEditorViewModelCylinderCountsBindingSource).EndInit();
            ((System.ComponentModel.ISupportInitialize)engineEditorViewModelEngineConfigurationsBindingSource).EndInit();
            ((System.ComponentModel.ISupportInitialize)engineEditorViewModelEnginePositionsBindingSource).EndInit();
            ResumeLayout(false);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public EngineEditorViewModel DataContext
        {
            private get => (EngineEditorViewModel) engineEditorViewModelBindingSource.DataSource;
            set
            {
                engineEditorViewModelBindingSource.DataSource = value;
                if (value != null)
                    cbEnginePosition.Visible = lblEnginePosition.Visible = value.EnginePositionVisible;
            }
        }

        /// <summary>
        /// The alignment of the control's label.
        /// </summary>
        [Category("Appearance")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ContentAlignment TextAlign { get => lblConfiguration.TextAlign; set => lblConfiguration.TextAlign = _cylinderCountLabel.TextAlign = value; }

        private void cbConfiguration_SelectionChangeCommitted(object sender, System.EventArgs e)
        {
            if (!(cbConfiguration.SelectedValue is EngineConfiguration configuration)) return;
            var viewModel = DataContext;
            if (viewModel is null) return;
            viewModel.SelectedEngineConfiguration = configuration;
        }

        private void cbEnginePosition_SelectionChangeCommitted(object sender, System.EventArgs e)
        {
            if (!(cbEnginePosition.SelectedValue is EnginePosition enginePosition)) return;
            var viewModel = DataContext;
            if (viewModel is null) return;
            viewModel.SelectedEnginePosition = enginePosition;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }
    }
}
