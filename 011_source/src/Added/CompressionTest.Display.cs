using CylinderCompression.Analyser;
using CylinderCompression.Properties;
using MelnoZa.Common;
using BrivaVik.Signals;
using System;
using System.Windows.Forms;

namespace CylinderCompression
{
    /// <summary>
    /// The other half of the compression test: what the controls show while idle, capturing and
    /// after an analysis, and the capture timer.
    /// </summary>
    public sealed partial class CompressionTest
    {
        /// <summary>
        /// Enables the controls that may be used now: the capture button needs a scope, the settings
        /// only change while no capture runs.
        /// </summary>
        private void UpdateVisibility()
        {
            if (this.hlpButton == null)
            {
                return;
            }

            var stopped = this.isStopped;
            this.hlpButton.Enabled = this.converter != null && this.converter.HasDevice;
            this.hlpButton.Text = stopped ? Resources.GetResourceText26() : Resources.GetResourceText27();
            foreach (var button in new[] { this.cylinderCountButton1, this.cylinderCountButton2, this.cylinderCountButton3, this.cylinderCountButton4, this.cylinderCountButton5, this.cylinderCountButton6, this.cylinderCountButton7 })
            {
                button.Enabled = stopped;
            }

            this.studBtn4.Enabled = stopped;
            this.studBtn10.Enabled = stopped;
            this.selectSensorCyl.Enabled = stopped;
            this.firingOrderSelector.Enabled = stopped;
            this.firingOrderSelector.Visible = !this.args.IsOem;
            if (this.firingOrderSelector.CylinderCount != this.args.CylinderCount || this.firingOrderSelector.FiringOrder != this.args.FiringOrder)
            {
                // show the order of the arguments; a choice made in the selector goes to the arguments
                var order = this.args.FiringOrder;
                this.firingOrderSelector.FiringOrderChanged -= this.FiringOrderSelected;
                this.firingOrderSelector.CylinderCount = this.args.CylinderCount;
                this.firingOrderSelector.FiringOrder = order;
                this.firingOrderSelector.FiringOrderChanged += this.FiringOrderSelected;
            }

            this.viewMenuItem.Visible = this.result != null;
        }

        /// <summary>
        /// Clears the results of the last analysis from the bar graph, the signal view and the labels.
        /// </summary>
        private void ResetDisplay()
        {
            this.result = null;
            this.lastSignal = null;
            this.barGraph.Data.Clear();
            this.barGraph.ErrorOccurred = false;
            this.barGraph.Invalidate();
            this.view.Update(null);
            this.rpmMeter.Rpm = 0;
            this.idLabel.Text = string.Empty;
            this.UpdateVisibility();
        }

        /// <summary>
        /// Shows an analysis: one bar per cylinder (relative compression, coloured by the thresholds),
        /// the cranking speed and the verdict. A cylinder below the low threshold fails the test.
        /// </summary>
        private void BarGraphAnalysisComplete(CompressionTestResult? analysed)
        {
            this.result = analysed;
            this.barGraph.Data.Clear();
            if (analysed?.RelativeCylinderValues == null)
            {
                this.result = null;
                this.barGraph.ErrorOccurred = true;
                this.barGraph.Invalidate();
                this.UpdateVisibility();
                return;
            }

            var values = ValuesByCylinder(analysed);
            analysed.Passed = true;
            for (int cylinder = 0; cylinder < values.Length; cylinder++)
            {
                if (values[cylinder] < this.lowThreshold)
                {
                    analysed.Passed = false;
                }

                this.barGraph.Data.Add(new BarGraphData(values[cylinder], (cylinder + 1).ToString(), this.GetBarColor(values[cylinder])));
            }

            this.barGraph.ErrorOccurred = false;
            this.barGraph.Invalidate();
            this.rpmMeter.Rpm = (int)Math.Round(analysed.Rpm);
            this.idLabel.Text = string.Format(Resources.GetResourceText21(), analysed.Passed ? Resources.GetResourceText70() : Resources.GetResourceText67());
            this.view.Update(analysed);
            this.ShowMessageOnApplicationsStatusBar(Resources.GetResourceText50());
            this.UpdateVisibility();
        }

        /// <summary>
        /// Relative compression of each cylinder (index = cylinder number - 1). Events come in firing
        /// order; the event the pressure sensor saw belongs to the sensor cylinder, else the first
        /// event is taken as the first cylinder of the firing order.
        /// </summary>
        private static double[] ValuesByCylinder(CompressionTestResult analysed)
        {
            var args = analysed.Arguments;
            int count = analysed.RelativeCylinderValues.Length;
            int shift = 0;
            if (args.UsePressureSensor && args.SensorCylinder >= 0 && analysed.PressureEventIndex >= 0)
            {
                shift = args.FiringOrder.GetPositionInFiringOrderForCylinder(args.SensorCylinder) - analysed.PressureEventIndex;
            }

            var values = new double[count];
            for (int e = 0; e < count; e++)
            {
                values[args.FiringOrder[(e + shift + count) % count]] = analysed.RelativeCylinderValues[e];
            }

            return values;
        }

        /// <summary>
        /// Hands each block of the running capture to the monitor and shows its state; once the monitor
        /// holds the whole cranking, stops the capture and analyses it.
        /// </summary>
        private void TimerTick(object? sender, EventArgs e)
        {
            if (this.converter == null || this.monitor == null || this.isStopped)
            {
                return;
            }

            var signals = this.converter.GetData();
            if (signals == null || signals.Length < 2 || signals[0] == null)
            {
                return;
            }

            this.monitor.Update(signals);
            if (this.runningForm != null)
            {
                this.runningForm.Message = this.monitor.Status;
                this.runningForm.Progress = this.monitor.Progress;
            }

            if (!this.monitor.ExceedsLimit)
            {
                return;
            }

            this.DisableConverterAndStopRunningForm();
            this.args.ChannelA = this.monitor.Signals[0] as SignalS;
            this.args.ChannelB = this.monitor.Signals[1] as SignalS;
            this.args.TimeOfCapture = DateTime.Now;
            this.DoAnalysis();
        }

        private void FiringOrderSelected(object? sender, EventArgs e)
        {
            if (this.firingOrderSelector.FiringOrder == null || this.args.FiringOrder == this.firingOrderSelector.FiringOrder)
            {
                return;
            }

            this.args.FiringOrder = this.firingOrderSelector.FiringOrder;
            this.UpdateArgsCheckAndUpdateUI();
        }
    }
}
