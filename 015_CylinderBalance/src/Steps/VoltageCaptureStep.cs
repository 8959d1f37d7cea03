/*
 * Shows a live DC voltage reading on a multimeter display while a wizard step is visible, and
 * shows a warning when the reading is below a threshold from ConstantTables. Showing the step sets
 * the dwell flag and calls PrepareCapture. PrepareCapture stops the capture controller, hands it
 * the shared SyncHandle, configures the converter's probe check and starts capture with
 * MeasureDwell as the data callback. MeasureDwell averages the first signal and posts the value to
 * ShowDwellReading on the UI thread. Leaving by Next or Finish stops capture and blocks on
 * SyncHandle before the wizard moves on.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using TSWizards;
using System.Threading;
using BrivaVik.Signals;
using Velbebex.Automotive;
using MelnoZa.Common;
using MelnoZa.Common.Capture;
using static Velbebex.Common.Tracer;
using SignalMeasurements = Velbebex.Automotive.SignalMeasurements;
using MelnoZa.Common.Controls.MultimeterDisplay;
using CylinderBalance.Properties;

namespace CylinderBalance {
    internal sealed class VoltageCaptureStep: BaseStep {

        /// <summary>
        /// Static, so every instance shares one handle. As an AutoResetEvent, each WaitOne in
        /// SynchWithStopSignal consumes a single signal and resets it.
        /// </summary>
        static readonly EventWaitHandle SyncHandle = new AutoResetEvent(false);
        readonly ConverterController mConverter;
        readonly CaptureController mCaptureController;
        /// <summary>
        /// False at construction, set true in OnShowStep and cleared in OnNext. StartLiveCapture
        /// starts nothing while it is false.
        /// </summary>
        bool mShowDwellWarning;
        #region Windows Forms variables
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label Step16Label;
        private System.Windows.Forms.Label Step18Label7;
        private System.Windows.Forms.Label Step18Label6;
        private System.Windows.Forms.Label Step18Label5;
        private System.Windows.Forms.Label Step18Label4;
        private System.Windows.Forms.Label Step18Label2;
        private System.Windows.Forms.Label Step18Label13;
        private System.Windows.Forms.Label Step18Label11;
        private System.Windows.Forms.Label Step18Label10;
        private System.Windows.Forms.Label Step18Label9;
        private System.Windows.Forms.Label Step18Label1;
        private System.Windows.Forms.Label Step18Label8;
        private System.Windows.Forms.Label Step18WalkThroughLabel;
        MultimeterDisplay MMD;
        #endregion
        #region Constructor

        public VoltageCaptureStep(ConverterController aConverter, CaptureController cController) {
            mConverter = aConverter;
            mCaptureController = cController;
            InitializeComponent();
            // The warning stays hidden until ShowDwellReading receives its first reading below the
            // threshold.
            ShowDwellWarning.Visible = false;
        }  //VoltageCaptureStep

        

        protected override CreateParams CreateParams {
            get {
                CreateParams parms = base.CreateParams;
                unchecked {
                    // Windows then paints the control and its children bottom-to-top in one
                    // double-buffered pass. This cuts flicker from the frequent Refresh calls in
                    // ShowDwellReading.
                    parms.ExStyle |= 0x02000000; //WS_EX_COMPOSITED
                }
                return parms;
            }
        }
        #endregion Constructor

        /// <summary>
        /// Does nothing when the converter is not connected, so the walkthrough label stays visible
        /// in that case.
        /// </summary>
        public void PrepareCapture() {
            if (mConverter.IsConnected()) {
                mCaptureController.Stop();
                mCaptureController.CurrentCaptureMode = default(CaptureController.CaptureMode);
                mCaptureController.WaitHandle = SyncHandle;
                mConverter.ConfigureProbeCheck();
                StartLiveCapture(mShowDwellWarning);
                Step18WalkThroughLabel.Visible = false;
            }
        }

        protected override void OnShowStep(ShowStepEventArgs e) {
            mShowDwellWarning = true;
            base.OnShowStep(e);
            PrepareCapture();
        }

        protected override void OnNext() {

            // Clearing the flag means a later PrepareCapture call, made without the step being
            // shown again, will not restart capture.
            mShowDwellWarning = false;
            SynchWithStopSignal();
            base.OnNext();
        }


        protected override void OnFinish() {
            SynchWithStopSignal();
            base.OnFinish();
        }

        private void StartLiveCapture(bool aShowReading) {
            if (mConverter.IsConnected() && aShowReading) {
                mCaptureController.SetSignalHistoryUpdateCallBack(new CaptureController.DataCaptureComplete(MeasureDwell));
                mCaptureController.Start();
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VoltageCaptureStep));
            this.Step18Label4 = new System.Windows.Forms.Label();
            this.Step18Label13 = new System.Windows.Forms.Label();
            this.Step18Label9 = new System.Windows.Forms.Label();
            this.Step16Label = new System.Windows.Forms.Label();
            this.Step18Label7 = new System.Windows.Forms.Label();
            this.Step18Label6 = new System.Windows.Forms.Label();
            this.Step18Label2 = new System.Windows.Forms.Label();
            this.Step18Label5 = new System.Windows.Forms.Label();
            this.Step18Label11 = new System.Windows.Forms.Label();
            this.MMD = new MelnoZa.Common.Controls.MultimeterDisplay.MultimeterDisplay();
            this.ShowDwellWarning = new System.Windows.Forms.Label();
            this.Step18Label1 = new System.Windows.Forms.Label();
            this.Step18Label10 = new System.Windows.Forms.Label();
            this.Step18Label8 = new System.Windows.Forms.Label();
            this.Step18WalkThroughLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // Description
            // 
            resources.ApplyResources(this.Description, "Description");
            // 
            // Step18Label4
            // 
            resources.ApplyResources(this.Step18Label4, "Step18Label4");
            this.Step18Label4.Name = "Step18Label4";
            // 
            // Step18Label13
            // 
            resources.ApplyResources(this.Step18Label13, "Step18Label13");
            this.Step18Label13.Name = "Step18Label13";
            // 
            // Step18Label9
            // 
            resources.ApplyResources(this.Step18Label9, "Step18Label9");
            this.Step18Label9.Name = "Step18Label9";
            // 
            // Step16Label
            // 
            this.Step16Label.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.Step16Label, "Step16Label");
            this.Step16Label.MaximumSize = new System.Drawing.Size(0, 3);
            this.Step16Label.Name = "Step16Label";
            // 
            // Step18Label7
            // 
            resources.ApplyResources(this.Step18Label7, "Step18Label7");
            this.Step18Label7.Name = "Step18Label7";
            // 
            // Step18Label6
            // 
            resources.ApplyResources(this.Step18Label6, "Step18Label6");
            this.Step18Label6.Name = "Step18Label6";
            // 
            // Step18Label2
            // 
            this.Step18Label2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.Step18Label2, "Step18Label2");
            this.Step18Label2.MaximumSize = new System.Drawing.Size(0, 3);
            this.Step18Label2.Name = "Step18Label2";
            // 
            // Step18Label5
            // 
            resources.ApplyResources(this.Step18Label5, "Step18Label5");
            this.Step18Label5.Name = "Step18Label5";
            // 
            // Step18Label11
            // 
            this.Step18Label11.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.Step18Label11, "Step18Label11");
            this.Step18Label11.MaximumSize = new System.Drawing.Size(0, 3);
            this.Step18Label11.Name = "Step18Label11";
            // 
            // MMD
            // 
            this.MMD.BackColor = System.Drawing.Color.Gray;
            this.MMD.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.MMD.ColorThresholdFailed = System.Drawing.Color.Red;
            this.MMD.ColorThresholdPassed = System.Drawing.Color.Green;
            resources.ApplyResources(this.MMD, "MMD");
            this.MMD.Name = "MMD";
            // 
            // ShowDwellWarning
            // 
            resources.ApplyResources(this.ShowDwellWarning, "ShowDwellWarning");
            this.ShowDwellWarning.ForeColor = System.Drawing.Color.Crimson;
            this.ShowDwellWarning.MaximumSize = new System.Drawing.Size(64, 0);
            this.ShowDwellWarning.Name = "ShowDwellWarning";
            // 
            // Step18Label1
            // 
            resources.ApplyResources(this.Step18Label1, "Step18Label1");
            this.Step18Label1.Name = "Step18Label1";
            // 
            // Step18Label10
            // 
            this.Step18Label10.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.Step18Label10, "Step18Label10");
            this.Step18Label10.MaximumSize = new System.Drawing.Size(0, 3);
            this.Step18Label10.Name = "Step18Label10";
            // 
            // Step18Label8
            // 
            resources.ApplyResources(this.Step18Label8, "Step18Label8");
            this.Step18Label8.Name = "Step18Label8";
            // 
            // Step18WalkThroughLabel
            // 
            resources.ApplyResources(this.Step18WalkThroughLabel, "Step18WalkThroughLabel");
            this.Step18WalkThroughLabel.ForeColor = System.Drawing.Color.Crimson;
            this.Step18WalkThroughLabel.Name = "Step18WalkThroughLabel";
            // 
            // VoltageCaptureStep
            // 
            this.Controls.Add(this.Step18WalkThroughLabel);
            this.Controls.Add(this.Step18Label8);
            this.Controls.Add(this.Step18Label1);
            this.Controls.Add(this.Step18Label10);
            this.Controls.Add(this.ShowDwellWarning);
            this.Controls.Add(this.Step18Label5);
            this.Controls.Add(this.Step18Label11);
            this.Controls.Add(this.Step18Label6);
            this.Controls.Add(this.Step18Label2);
            this.Controls.Add(this.Step18Label7);
            this.Controls.Add(this.Step16Label);
            this.Controls.Add(this.Step18Label9);
            this.Controls.Add(this.Step18Label4);
            this.Controls.Add(this.Step18Label13);
            this.Controls.Add(this.MMD);
            this.DoubleBuffered = true;
            this.Name = "Step18";
            resources.ApplyResources(this, "$this");
            this.Controls.SetChildIndex(this.Description, 0);
            this.Controls.SetChildIndex(this.MMD, 0);
            this.Controls.SetChildIndex(this.Step18Label13, 0);
            this.Controls.SetChildIndex(this.Step18Label4, 0);
            this.Controls.SetChildIndex(this.Step18Label9, 0);
            this.Controls.SetChildIndex(this.Step16Label, 0);
            this.Controls.SetChildIndex(this.Step18Label7, 0);
            this.Controls.SetChildIndex(this.Step18Label2, 0);
            this.Controls.SetChildIndex(this.Step18Label6, 0);
            this.Controls.SetChildIndex(this.Step18Label11, 0);
            this.Controls.SetChildIndex(this.Step18Label5, 0);
            this.Controls.SetChildIndex(this.ShowDwellWarning, 0);
            this.Controls.SetChildIndex(this.Step18Label10, 0);
            this.Controls.SetChildIndex(this.Step18Label1, 0);
            this.Controls.SetChildIndex(this.Step18Label8, 0);
            this.Controls.SetChildIndex(this.Step18WalkThroughLabel, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
        private delegate void VoltageUpdateDelegate (double mVoltage);

        /// <summary>
        /// Only the first signal in the array is measured. Its DC average is computed on the
        /// calling thread, before the try block.
        /// </summary>
        private void MeasureDwell(Signal[] lSignalArray) {
            double lVoltage = SignalMeasurements.DC_Average.Measurement(
                SignalF.Convert(lSignalArray[0]));
            try {
                // Nothing is posted when this runs on the UI thread. BeginInvoke returns without
                // waiting, so the capture side is not held up by the display update.
                if (InvokeRequired) {
                    BeginInvoke(new VoltageUpdateDelegate(ShowDwellReading), lVoltage);
                }
            }
            catch(Exception ex){
                WriteInfo(Resources.Step18_LiveDwellUpdateFailed, "", true, false, Resources.Step18_LiveDwellUpdateFailed, Resources.Step18_LiveDwellUpdateFailed, ConstantTables.GetInt(63));
                WriteExceptionAsInfo(ex, true);
            }
        }

        Label ShowDwellWarning;
        private void ShowDwellReading(double mVoltage) {
            MMD.SetVoltage(mVoltage);
            this.Refresh();
            // Example: if GetDouble(0) returned 1.0, a reading of 0.8 would show the warning and a
            // later reading of 1.2 would hide it again.
            ShowDwellWarning.Visible = mVoltage < ConstantTables.GetDouble(0);
        }

        void SynchWithStopSignal() {
            // When CheckConverter is false, Next and Finish proceed without stopping capture.
            // Otherwise this blocks the UI thread until SyncHandle, the handle given to the
            // controller in PrepareCapture, is signaled.
            if (mCaptureController.CheckConverter) {
                mCaptureController.Stop();
                SyncHandle.WaitOne();
            }
        }

    }  //VoltageCaptureStep
}  //namespace
