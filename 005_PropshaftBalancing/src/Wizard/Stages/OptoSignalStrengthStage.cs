using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using MelnoZa.Common.WizardSteps;
using Velbebex.Devices;
using PropshaftBalancing.Analyser.Common;
using PropshaftBalancing.Controls;
using PropshaftBalancing.Device;
using PropshaftBalancing.Properties;
using BrivaVik.Controls;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using TSWizards;

namespace PropshaftBalancing.Wizard.Stages
{
    /// <summary>
    /// Wizard stage for live opto sensor signal strength monitoring.
    /// 
    /// Renders the strobe signal handed in through <see cref="ProcessNewData"/> in a
    /// <see cref="VibrationStrobeSignalView"/>. A status indicator above the graph reports
    /// whether the opto is detecting a satisfactory signal.
    /// 
    /// The stage does a strobe initialisation each time the tab is shown. Bindings are
    /// only cleared once the stage is disposed.
    /// </summary>
    public class OptoSignalStrengthStage : BaseStepNoHelp
    {
        /// <summary>
        /// Current hardware converter, or <c>null</c> until the host injects one.
        /// </summary>
        private IConverter hardware;
        private IContainer components;
        private Label label1;
        private PictureBox pictureBox1;
        private Label label11;
        private Label lbl_Opto;
        private VibrationStrobeSignalView vibrationStrobeSignalView3;
        private TableLayoutPanel tlp_Main;
        private TableLayoutPanel tlp_Child;

        public OptoSignalStrengthStage()
        {
            InitializeComponent();
            Disposed += OptoSignalStrengthStage_Disposed;
        }

        #region Hardware Functions

        /// <summary>
        /// Stores the hardware converter and, when the stage is visible, initialises the
        /// strobe on it. A null <paramref name="converter"/> is treated as "no hardware".
        /// </summary>
        internal void SetHardware(IConverter converter)
        {
            hardware = converter;
            if (hardware != null && IsVisible)
            {
                StrobeInitialisation.TryInitOpto(hardware);
            }
        }

        public void ProcessNewData(SignalF vibration, SignalF vibration2, SignalF strobe)
        {
            if (strobe != null)
            {
                SetIndicatorOpto(CircularBufferRPMEstimator.IsStrobeSignalValid(strobe));
                SetIndicatorOpto(strobe);
            }
            else
            {
                SetIndicatorOpto(false);
            }
        }
        #endregion

        protected override void OnShowStep(ShowStepEventArgs e)
        {
            if (hardware != null)
            {
                StrobeInitialisation.TryInitOpto(hardware);
            }

            base.OnShowStep(e);
        }

        /// <summary>
        /// Hands the strobe signal to the view, marshalling onto the UI thread when
        /// required. Signals are handed across unchanged.
        /// </summary>
        private void SetIndicatorOpto(SignalF strobe)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => SetIndicatorOpto(strobe)));
                return;
            }

            vibrationStrobeSignalView3.StrobeSignal = strobe;
        }

        /// <summary>
        /// Applies the opto-signal-strength verdict to the status indicator above the graph:
        /// green with the "within satisfactory range" image and text, red with the
        /// "unsatisfactory" image and text otherwise. Runs on the UI thread, marshalling if needed.
        /// </summary>
        private void SetIndicatorOpto(bool signalIsWithinRange)
        {
            // Marshal to UI thread.
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => SetIndicatorOpto(signalIsWithinRange)));
                return;
            }

            label11.ForeColor = signalIsWithinRange ? Color.Green : Color.Red;

            if (signalIsWithinRange)
            {
                pictureBox1.Image = Resources.opto_signal_is_within_satisfactory_range;
                label11.Text = Resources.Opto_signal_is_within_satisfactory_range;
            }
            else
            {
                pictureBox1.Image = Resources.opto_signal_is_unsatisfactory;
                label11.Text = Resources.Opto_signal_is_unsatisfactory;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(OptoSignalStrengthStage));
            Grid grid1 = new Grid();
            RangeD rangeD1 = new RangeD();
            lbl_Opto = new Label();
            label1 = new Label();
            pictureBox1 = new PictureBox();
            label11 = new Label();
            vibrationStrobeSignalView3 = new VibrationStrobeSignalView();
            tlp_Main = new TableLayoutPanel();
            tlp_Child = new TableLayoutPanel();
            ((ISupportInitialize)pictureBox1).BeginInit();
            tlp_Main.SuspendLayout();
            tlp_Child.SuspendLayout();
            SuspendLayout();
            // 
            // lbl_Opto
            // 
            resources.ApplyResources(lbl_Opto, "lbl_Opto");
            lbl_Opto.Name = "lbl_Opto";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // pictureBox1
            // 
            resources.ApplyResources(pictureBox1, "pictureBox1");
            pictureBox1.Name = "pictureBox1";
            pictureBox1.TabStop = false;
            // 
            // label11
            // 
            resources.ApplyResources(label11, "label11");
            label11.ForeColor = Color.Red;
            label11.Name = "label11";
            // 
            // vibrationStrobeSignalView3
            // 
            vibrationStrobeSignalView3.AutoScale = false;
            vibrationStrobeSignalView3.AutoScaleX = false;
            vibrationStrobeSignalView3.AutoScaleY = false;
            vibrationStrobeSignalView3.BackColor = SystemColors.Window;
            vibrationStrobeSignalView3.BorderStyle = BorderStyle.FixedSingle;
            vibrationStrobeSignalView3.ChannelBackColor = Color.White;
            vibrationStrobeSignalView3.ChannelCount = 18;
            vibrationStrobeSignalView3.ChannelLayout = ChannelLayouts.Stacked;
            resources.ApplyResources(vibrationStrobeSignalView3, "vibrationStrobeSignalView3");
            grid1.Color = Color.LightGray;
            grid1.DashStyle = DashStyle.Solid;
            grid1.Visible = true;
            vibrationStrobeSignalView3.Grid = grid1;
            vibrationStrobeSignalView3.GridVisible = true;
            vibrationStrobeSignalView3.MasterYAxis = 0;
            vibrationStrobeSignalView3.MouseMode = MouseModes.Zoom;
            vibrationStrobeSignalView3.MouseZooming = ScrollBars.Both;
            vibrationStrobeSignalView3.Name = "vibrationStrobeSignalView3";
            rangeD1.High = 1D;
            rangeD1.Length = 1D;
            rangeD1.Low = 0D;
            vibrationStrobeSignalView3.RangeX = rangeD1;
            vibrationStrobeSignalView3.ShowXAxis = true;
            vibrationStrobeSignalView3.ShowYAxis = true;
            vibrationStrobeSignalView3.Signal = null;
            vibrationStrobeSignalView3.XAxisColor = SystemColors.ControlText;
            // 
            // tlp_Main
            // 
            resources.ApplyResources(tlp_Main, "tlp_Main");
            tlp_Main.Controls.Add(lbl_Opto, 0, 0);
            tlp_Main.Controls.Add(label1, 0, 5);
            tlp_Main.Controls.Add(vibrationStrobeSignalView3, 0, 6);
            tlp_Main.Controls.Add(tlp_Child, 0, 1);
            tlp_Main.Name = "tlp_Main";
            // 
            // tlp_Child
            // 
            resources.ApplyResources(tlp_Child, "tlp_Child");
            tlp_Child.Controls.Add(pictureBox1, 0, 0);
            tlp_Child.Controls.Add(label11, 1, 0);
            tlp_Child.Name = "tlp_Child";
            // 
            // OptoSignalStrengthStage
            // 
            Name = "OptoSignalStrengthStage";
            Controls.SetChildIndex(Description, 0);
            Controls.Add(tlp_Main);
            Controls.SetChildIndex(tlp_Main, 0);
            ((ISupportInitialize)pictureBox1).EndInit();
            tlp_Main.ResumeLayout(false);
            tlp_Main.PerformLayout();
            tlp_Child.ResumeLayout(false);
            tlp_Child.PerformLayout();
            ResumeLayout(false);
        }

        private void OptoSignalStrengthStage_Disposed(object sender, EventArgs e)
        {
            // Clear the chart bindings so the host's data flow into the view
            // stops with the stage.
            vibrationStrobeSignalView3.DataBindings.Clear();
        }
    }
}
