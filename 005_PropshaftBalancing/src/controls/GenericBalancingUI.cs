/*
 * Hosts a propshaft balancing analyser inside a WinForms control. SetConfig builds an analyser
 * from a config through the factory. The Analyser setter retires the previous analyser, moves its
 * controller's converter to the new controller, hooks the connect and disconnect events, rebuilds
 * one button per balancing step and binds analyser and config properties to the graphs, run
 * control and signal views. Text output, message boxes, posted actions and connection changes may
 * arrive from other threads, so each is marshalled onto the UI thread before it touches a control.
 */
using PropshaftBalancing.Analyser;
using PropshaftBalancing.Analyser.Common;
using PropshaftBalancing.Analyser.Strobe;
using PropshaftBalancing.Config.Interfaces;
using PropshaftBalancing.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using IConverter = Velbebex.Devices.IConverter;

namespace PropshaftBalancing.Controls
{
    /// <summary>
    /// A user control that controls all the UI elements involved with the propshaft balancing.
    /// The user interface consists of a left side with information and a right side with the user input.
    /// The left side consists of a balancing run control, a polar graph, a FFT signal and a vibration signal view.
    /// The right side consists of buttons that are the steps of the balancing.
    /// </summary>
    public sealed partial class GenericBalancingUI : UserControl, IBalanceUIControl
    {
        #region Fields
        /// <summary>
        /// Holds the converter taken from the outgoing analyser's controller, so it can be handed
        /// to the next analyser's controller when the config changes.
        /// </summary>
        private IConverter _converter;
        private IBalanceAnalyser _analyser;

        #endregion

        #region Constructors

        public GenericBalancingUI()
        {
            InitializeComponent();
            // Starts the control enabled with the step table visible, before any controller has
            // raised Connected.
            Connected();
            _txtTextBox.Font = new Font(familyName: "Courier New", emSize: 16f, style: FontStyle.Bold, unit: GraphicsUnit.Pixel);
        }

        #endregion

        #region Properties

        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public IBalanceAnalyser Analyser
        {
            get => _analyser;
            // Order matters here: the old controller is unhooked before the analyser is disposed,
            // so a disposed controller no longer calls into this control. Bindings are cleared so
            // no control keeps reading the disposed analyser. Only then is the new value attached.
            private set
            {
                if (_analyser is not null)
                {
                    if (_analyser.Controller is not null)
                    {
                        _analyser.Controller.Disconnected -= ControllerDisconnected;
                        _analyser.Controller.Connected -= ControllerConnected;
                        _converter = _analyser.Controller.Converter;
                    }

                    _analyser.Dispose();

                    _txtVibration.DataBindings.Clear();
                    _polarGraphDescribed.DataBindings.Clear();
                    _balancingRun.DataBindings.Clear();
                    _polarGraphDesired.DataBindings.Clear();
                    _txtFFT.DataBindings.Clear();
                }

                _analyser = value;

                if (_analyser is not null)
                {
                    if (_analyser.Controller is not null)
                    {
                        // The converter is overwritten only when one was captured earlier; on the
                        // first assignment the new controller keeps its own converter.
                        if (_converter is not null)
                        {
                            _analyser.Controller.Converter = _converter;
                        }
                        
                        _analyser.Controller.Disconnected += ControllerDisconnected;
                        _analyser.Controller.Connected += ControllerConnected;
                    }
                    
                    // Buttons are rebuilt before the properties are bound.
                    CreateBalancingStepButtons(_analyser.StepController.Steps);
                    DataBindAnalyserToGUI();
                }
            }
        }

        /// <summary>
        /// Determines if the <see cref="StrobeSignal"/> is required or not for the current analyser
        /// </summary>
        public bool RequiresStrobe => this.Analyser?.Config is IStrobeBalanceConfig or INoPhaseBalanceConfig;

        #endregion

        #region Methods

        /// <summary>
        /// Sets the config for the balance analyser
        /// </summary>
        public void SetConfig(IBalanceConfig config)
        {
            // Setting null first disposes the current analyser, even when the new config is null,
            // which leaves the control with no analyser.
            this.Analyser = null;

            if (config is not null)
            {
                // The factory receives RunOnMainThread and this control, so the analyser can post
                // work to the UI thread and report through the IBalanceUIControl methods.
                this.Analyser = BalancingAnalyserFactory.Create(RunOnMainThread, this, config);
                this.Analyser.Reset();
            }
        }

        /// <summary>
        /// A null input is ignored. Each call appends a newline and then the input, so "A" followed
        /// by AddText("B") gives "A", newline, "B". Invoke is synchronous, so a worker thread waits
        /// until the text is shown.
        /// </summary>
        public void AddText(string input)
        {
            if (input is null)
            {
                return;
            }

            if (InvokeRequired)
            {
                Invoke(new Action<string>(this.AddText), input);
                return;
            }

            _txtTextBox.ForeColor = Color.Black;
            _txtTextBox.Text = _txtTextBox.Text + Environment.NewLine + input;
            _txtTextBox.ScrollToCaret();
            // Moves the selection to the end of the text so the newest line stays in view.
            _txtTextBox.SelectionStart = _txtTextBox.TextLength;
            _txtTextBox.Refresh();
        }

        public void ClearText()
        {
            if (InvokeRequired)
            {
                Invoke(new Action(ClearText));
                return;
            }

            _txtTextBox.Clear();
            // After clearing, the box holds a single newline, the same state that AddText would
            // build on.
            AddText(string.Empty);
        }

        public bool ShowMessageBoxYesNo(string text, string caption)
        {
            if (InvokeRequired)
            {
                // Invoke returns object, so the result is cast back to bool. The calling thread
                // blocks until the user answers.
                return (bool)Invoke(new Func<string, string, bool>(ShowMessageBoxYesNo), text, caption);
            }

            return MessageBox.Show(this, text, caption, buttons: MessageBoxButtons.YesNo) == DialogResult.Yes; ;
        }

        public void ShowMessageBox(string text, string caption)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<string, string>(ShowMessageBox), text, caption);
                return;
            }

            using (var win = new MessageBoxDialog(text, caption))
            {
                win.Show(this);
            }
        }

        /// <summary>
        /// Every binding uses DataSourceUpdateMode.Never, so values flow only from the analyser or
        /// config to the UI. Members are matched by name at runtime, so the concrete analyser and
        /// config must expose these property names. The Analyser setter calls this only with a
        /// non-null analyser.
        /// </summary>
        private void DataBindAnalyserToGUI()
        {
            if (this.Analyser is null)
            {
                throw new InvalidOperationException("Attempt to bind without an analyser assigned. Analyser is null");
            }

            this._balancingRun.DataBindings.Add(nameof(BalancingRunControl.CurrentRPM), this.Analyser, nameof(BalancingRunControl.CurrentRPM), true, DataSourceUpdateMode.Never);
            // The desired RPM and its range come from the config, not from the analyser.
            this._balancingRun.DataBindings.Add(nameof(BalancingRunControl.DesiredRPM), this.Analyser.Config, nameof(BalancingRunControl.DesiredRPM), false, DataSourceUpdateMode.Never);
            this._balancingRun.DataBindings.Add(nameof(BalancingRunControl.DesiredRPMRange), this.Analyser.Config, nameof(BalancingRunControl.DesiredRPMRange), false, DataSourceUpdateMode.Never);
            this._balancingRun.DataBindings.Add(nameof(BalancingRunControl.PercentageComplete), this.Analyser, nameof(BalancingRunControl.PercentageComplete), false, DataSourceUpdateMode.Never);
            this._balancingRun.DataBindings.Add(nameof(BalancingRunControl.StrobeSignalValid), this.Analyser, "StrobeSignalValid", false, DataSourceUpdateMode.Never);
            this._balancingRun.DataBindings.Add(nameof(BalancingRunControl.VibrationSignalValid), this.Analyser, "VibrationSignalValid", false, DataSourceUpdateMode.Never);
            // RequiresStrobe is read from this control. It is true only when the config is a
            // strobe or no-phase config.
            this._balancingRun.DataBindings.Add(nameof(BalancingRunControl.RequiresStrobe), this, nameof(this.RequiresStrobe), false, DataSourceUpdateMode.Never);

            this._polarGraphDesired.DataBindings.Add("Amplitude", this.Analyser, "Amplitude", true, DataSourceUpdateMode.Never);
            this._polarGraphDesired.DataBindings.Add("Phase", this.Analyser, "Phase", true, DataSourceUpdateMode.Never);
            this._polarGraphDesired.DataBindings.Add("MaxAmplitude", this.Analyser, "MaxAmplitude", true, DataSourceUpdateMode.Never);
            this._polarGraphDesired.DataBindings.Add(nameof(PolarGraphComponent.MarkerDegreesMain), this.Analyser, nameof(IDualStrobeBalanceAnalyser.DegreesDesired), true, DataSourceUpdateMode.Never);
            this._polarGraphDesired.DataBindings.Add(nameof(PolarGraphComponent.MarkerDegreesSecondry), this.Analyser.Config, nameof(IHasDesiredDegrees.DesiredDegrees), false, DataSourceUpdateMode.Never);
            this._polarGraphDesired.DataBindings.Add("Tolerance", this.Analyser.Config, "Tolerance", false, DataSourceUpdateMode.Never);

            // A dual strobe analyser shows both polar graphs in three equal columns. Any other
            // analyser collapses column 0 to zero width, which hides the described graph, and
            // splits the remaining width 50/50 between the desired graph and the run control.
            switch (this.Analyser)
            {
                case DualStrobeBalanceAnalyser dualAnalyser:
                    this._polarGraphDesired.Title = Resources.DEGREESMARKED_TITLE;
                    this._polarGraphDescribed.DataBindings.Add("Amplitude", dualAnalyser, "PerformedAmplitude", true, DataSourceUpdateMode.Never);
                    this._polarGraphDescribed.DataBindings.Add("Phase", dualAnalyser, "PerformedPhase", true, DataSourceUpdateMode.Never);
                    this._polarGraphDescribed.DataBindings.Add(nameof(PolarGraphComponent.MarkerDegreesMain), dualAnalyser, nameof(IDualStrobeBalanceAnalyser.DegreesDesired), true, DataSourceUpdateMode.Never);
                    this._polarGraphDescribed.DataBindings.Add(nameof(PolarGraphComponent.MarkerDegreesSecondry), dualAnalyser.Config, nameof(IHasDesiredDegrees.DesiredDegrees), false, DataSourceUpdateMode.Never);
                    this._polarGraphDescribed.DataBindings.Add("Tolerance", dualAnalyser.Config, "Tolerance", false, DataSourceUpdateMode.Never);
                    this._polarGraphDescribed.Title = Resources.PERFORMED_TITLE;

                    this._tableLayoutPanel.ColumnStyles[0] = new ColumnStyle(SizeType.Percent, 33.33333f);
                    this._tableLayoutPanel.ColumnStyles[1] = new ColumnStyle(SizeType.Percent, 33.33333f);
                    this._tableLayoutPanel.ColumnStyles[2] = new ColumnStyle(SizeType.Percent, 33.33333f);
                    break;

                default:
                    this._polarGraphDesired.Title = string.Empty;
                    this._polarGraphDescribed.Title = string.Empty;

                    this._tableLayoutPanel.ColumnStyles[0] = new ColumnStyle(SizeType.Absolute, 0);
                    this._tableLayoutPanel.ColumnStyles[1] = new ColumnStyle(SizeType.Percent, 50);
                    this._tableLayoutPanel.ColumnStyles[2] = new ColumnStyle(SizeType.Percent, 50);

                    break;
            }
            
            // The vibration view gets its signal, its strobe requirement and its strobe signal
            // through bindings. The FFT view gets only its FFT signal.
            this._txtVibration.DataBindings.Add(nameof(VibrationStrobeSignalView.VibrationSignal), this.Analyser, nameof(IHasVibrationSignal.VibrationSignal), true, DataSourceUpdateMode.Never);
            this._txtVibration.DataBindings.Add(nameof(VibrationStrobeSignalView.RequiresStrobe), this, nameof(this.RequiresStrobe), false, DataSourceUpdateMode.Never);
            this._txtFFT.DataBindings.Add(nameof(FFTSignalView.FFTSignal), this.Analyser, nameof(IStrobeBalanceAnalyser.FFTSignal), true, DataSourceUpdateMode.Never);
            this._txtVibration.DataBindings.Add(nameof(VibrationStrobeSignalView.StrobeSignal), this.Analyser, nameof(IHasStrobeSignal.StrobeSignal), true, DataSourceUpdateMode.Never);
        }

        /// <summary>
        /// A null action is ignored. From a worker thread the action is posted with BeginInvoke and
        /// the caller does not wait. On the UI thread it runs inline.
        /// </summary>
        private void RunOnMainThread(Action action)
        {
            if (action is null)
            {
                return;
            }

            if (this.InvokeRequired)
            {
                this.BeginInvoke(action);
                return;
            }

            action.Invoke();
        }

        private void ControllerConnected(object sender, EventArgs e)
        {
            this.Connected();
        }

        /// <summary>
        /// Called when the controller is connected
        /// </summary>
        private void Connected()
        {
            // BeginInvoke posts the call, so the controller's event thread does not block on the
            // UI.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(this.Connected));
                return;
            }

            this.Enabled = true;
            this._tblAnalyserUI.Visible = true;
        }

        private void ControllerDisconnected(object sender, EventArgs e)
        {
            this.Disconnected();
        }

        private void Disconnected()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(this.Disconnected));
                return;
            }

            // Disconnecting disables the whole control and hides the step buttons until Connected
            // runs again.
            this.Enabled = false;
            this._tblAnalyserUI.Visible = false;
        }

        /// <summary>
        /// Steps are enumerated twice, once by Count and once by foreach, so the sequence must give
        /// the same items each time. Each column gets 100 divided by the step count, so 4 steps
        /// give 25% each. With no steps, no column is added and the computed width is never used.
        /// </summary>
        private void CreateBalancingStepButtons(IEnumerable<BalancingStep> steps)
        {
            // Bindings on the old buttons are cleared before removal so they stop following the
            // old steps.
            foreach (var button in _tblAnalyserUI.Controls.OfType<ActiveButton>())
            {
                button.DataBindings.Clear();
            }

            this._tblAnalyserUI.Controls.Clear();
            var stepCount = steps.Count();
            this._tblAnalyserUI.ColumnCount = stepCount;

            var columnWidth = (100f / stepCount);
            this._tblAnalyserUI.ColumnStyles.Clear();

            int x = 0;
            foreach (var step in steps)
            {
                this._tblAnalyserUI.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, columnWidth));

                var button = new ActiveButton()
                {
                    Text = step.Description,
                    Dock = DockStyle.Fill,
                };

                button.Click += (sender, e) =>
                {
                    // The analyser is read when the button is clicked, not when it is created, so
                    // a click after SetConfig(null) does nothing. The step itself is captured per
                    // button by the loop variable.
                    var balancer = this.Analyser;
                    if (balancer is null) return;

                    bool reset = true;
                    balancer.StepController.StartStep(step, reset);
                };

                // The button's text and Active state follow the step object, so highlighting
                // tracks the step controller without extra code here.
                button.DataBindings.Add(nameof(button.Text), step, nameof(step.Description));
                button.DataBindings.Add(nameof(button.Active), step, nameof(step.Active));

                this._tblAnalyserUI.Controls.Add(button, x, 0);
                x += 1;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components is not null)
                {
                    components.Dispose();
                }

                // Setting Analyser to null runs the setter's teardown, which unhooks the
                // controller events, disposes the analyser and clears the bindings.
                this.Analyser = null;
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
