/*
 * Shows an analog tachometer signal setup step in a WinForms wizard, hosting WPF views in two
 * element hosts. The constructor resolves the stage view model from the service provider and binds
 * it. Each time the step is shown, it either passes the wizard on when the input type is not
 * analog, or raises MoveToTab for the tachometer status tab. It then resolves the configuration
 * and connection status views into their hosts. Dispose releases the view model.
 */
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.ViewModels.Tachometer;
using NoiseVibrationHarshness.ViewModels.Tachometer.Wizard;
using NoiseVibrationHarshness.Views.Tachometer;
using NoiseVibrationHarshness.Views.Tachometer.Wizard;
using Microsoft.Extensions.DependencyInjection;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using TSWizards;
using System;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Tach;

namespace NoiseVibrationHarshness.Views.Tachometer.Wizard
{
    public class AnalogSignalConfigurationStageView : MelnoZa.Common.WizardSteps.BaseStepNoHelp, IMoveToTabNotifier
    {
        private readonly IServiceProvider _serviceProvider;

        public event Action<NVHTab> MoveToTab;

        private AnalogSignalConfigurationStageViewModel _viewModel;

        private IContainer components;
        private Label _promptLabel;
        private BindingSource _analogSignalViewModelBindingSource;
        private ElementHost _analogSignalConfigurationViewHost;
        private ElementHost _connectionStatusHost;

        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public AnalogSignalConfigurationStageViewModel DataContext
        {
            get { return _viewModel; }
            set
            {
                _viewModel = value;
                // A null value resets the data source to the view model type, as the designer
                // does, so bindings keep their schema without an instance.
                _analogSignalViewModelBindingSource.DataSource = value == null ? typeof(AnalogSignalConfigurationStageViewModel) : value;
            }
        }

        public void InvokeMoveToTabEvent(NVHTab tab)
        {
            // With no subscribers, the call does nothing.
            if (MoveToTab == null) return;

            MoveToTab(tab);
        }

        public AnalogSignalConfigurationStageView(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;

            InitializeComponent();

            // Must follow InitializeComponent, because the setter writes to the binding source
            // created there.
            DataContext = serviceProvider.GetRequiredService<AnalogSignalConfigurationStageViewModel>();

            _promptLabel.Text = Resources.AnalogSignalConfigurationStageView_Prompt;
        }

        protected override void OnShowStep(ShowStepEventArgs e)
        {
            base.OnShowStep(e);

            if (DataContext != null)
            {
                if (DataContext.TachometerInputType != TachInputType.Analog)
                {
                    // Moving on in the user's own direction, forward or back, skips this step for
                    // non-analog input.
                    Wizard?.MoveStep(e.Direction, null);
                }
                else
                {
                    InvokeMoveToTabEvent(NVHTab.TachometerStatus);
                }
            }

            // The hosts are filled even when the step has just been skipped.
            _analogSignalConfigurationViewHost.Child = _serviceProvider.GetRequiredService<AnalogSignalConfigurationView>();

            var connectionStatusView = _serviceProvider.GetRequiredService<ConnectionStatusView>();
            ((ConnectionStatusViewModel)connectionStatusView.DataContext).RunningInWizard = true;
            _connectionStatusHost.Child = connectionStatusView;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DataContext?.Dispose();
                // Clearing through the setter also resets the binding source to the type.
                DataContext = null;
                components?.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Each SetChildIndex(…, 0) moves that control to the front, so _connectionStatusHost ends
        /// frontmost.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            _promptLabel = new Label();
            _analogSignalViewModelBindingSource = new BindingSource(components);
            _analogSignalConfigurationViewHost = new ElementHost();
            _connectionStatusHost = new ElementHost();
            ((ISupportInitialize)_analogSignalViewModelBindingSource).BeginInit();
            SuspendLayout();
            // 
            // Description
            // 
            Description.Size = new Size(600, 40);
            // 
            // _promptLabel
            // 
            _promptLabel.Font = new Font(Font.FontFamily, 9.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
            _promptLabel.Location = new Point(12, 0);
            _promptLabel.Name = "_promptLabel";
            _promptLabel.Size = new Size(576, 40);
            _promptLabel.TabIndex = 2;
            _promptLabel.Text = string.Empty;
            _promptLabel.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // _analogSignalViewModelBindingSource
            // 
            _analogSignalViewModelBindingSource.DataSource = typeof(AnalogSignalConfigurationStageViewModel);
            // 
            // _analogSignalConfigurationViewHost
            // 
            _analogSignalConfigurationViewHost.AutoSize = true;
            _analogSignalConfigurationViewHost.Location = new Point(12, 48);
            _analogSignalConfigurationViewHost.Name = "_analogSignalConfigurationViewHost";
            _analogSignalConfigurationViewHost.TabIndex = 3;
            // 
            // _connectionStatusHost
            // 
            _connectionStatusHost.Location = new Point(0, 360);
            _connectionStatusHost.Name = "_connectionStatusHost";
            _connectionStatusHost.Size = new Size(600, 100);
            _connectionStatusHost.TabIndex = 4;
            // 
            // AnalogSignalConfigurationStageView
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(_connectionStatusHost);
            Controls.Add(_analogSignalConfigurationViewHost);
            Controls.Add(_promptLabel);
            Name = "AnalogSignalConfigurationStageView";
            Size = new Size(600, 460);
            Controls.SetChildIndex(_promptLabel, 0);
            Controls.SetChildIndex(Description, 0);
            Controls.SetChildIndex(_analogSignalConfigurationViewHost, 0);
            Controls.SetChildIndex(_connectionStatusHost, 0);
            ((ISupportInitialize)_analogSignalViewModelBindingSource).EndInit();
            ResumeLayout(false);
        }
    }
}
