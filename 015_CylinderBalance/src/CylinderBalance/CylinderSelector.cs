/*
 * A Windows Forms user control that shows a row of buttons for picking an engine cylinder count,
 * plus start, connection, replay and firing-order buttons, an RPM meter, a signal-quality meter, a
 * capture notification and a status label. The chosen count lives in the static
 * Persistence.CylinderCount, so every instance and any other reader share it. Cylinder buttons and
 * SetCylinder write that value and raise OnOptionChangeEvent; ButtonCylCntUpdate repaints the
 * highlight from it. Other button clicks are relayed to subscribers through private delegate
 * fields behind custom events. The host drives the display through write-only properties,
 * ButtonStartStopUpdate and the CaptureNotificationStart/Stop pair.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CylinderBalance.Properties;
using MelnoZa.Common;
using IgnitionAnalyser.Controls;
using Velbebex.Common;
using Velbebex.Devices;
using Modes = CylinderBalance.CylinderBalance.Modes;

namespace CylinderBalance
{
    /// <summary>
    /// Host-facing control: it raises events for user actions and takes display values from the
    /// host, but never starts a capture or connects a device itself.
    /// </summary>
    public class CylinderSelector : UserControl
    {
        /// <summary>
        /// Background for unselected cylinder buttons, read from btnCyl10 after
        /// InitializeComponent, so a restyle of that button in the designer changes the look of
        /// every unselected button.
        /// </summary>
        private readonly Color grayColor;
        /// <summary>
        /// Background for the button whose count equals CylinderCount.
        /// </summary>
        private readonly Color highlitColor;
        /// <summary>
        /// Created outside the components container, so Dispose releases it explicitly.
        /// </summary>
        private readonly ToolTip toolTip;
        /// <summary>
        /// Backing delegates for the custom events below; each handler copies or null-checks the
        /// field before invoking, so an empty field means the event is simply not raised.
        /// </summary>
        private OnOptionChangeDelegate StartClickHandler;
        private OnOptionChangeDelegate OnOptionChangeHandler;
        private EventHandler SetupButtonClickHandler;
        private EventHandler PlayBackClickHandler;
        private EventHandler LabelBatteryResultClickHandler;

        public CylinderSelector()
        {
            // Must run first: the tooltip calls and the grayColor read below need the child
            // controls it creates.
            InitializeComponent();
            this.toolTip = new ToolTip();
            this.grayColor = this.btnCyl10.BackColor;
            this.highlitColor = Color.Gray;
            // The firing-order image starts hidden; HideNonCylinderButtons also forces it hidden,
            // so it stays hidden unless a caller shows it through FiringOrder.
            this.ignitionFiringOrderImage.Visible = false;
            this.toolTip.SetToolTip(this.btnStart, Resources.ResourceText89());
            // Each cylinder tooltip fills that button's count into the same resource format
            // string, e.g. "2" for btnCyl02.
            this.toolTip.SetToolTip(this.btnCyl02, string.Format(Resources.ResourceText106(), "2"));
            this.toolTip.SetToolTip(this.btnCyl10, string.Format(Resources.ResourceText106(), "10"));
            this.toolTip.SetToolTip(this.btnCyl11, string.Format(Resources.ResourceText106(), "11"));
            this.toolTip.SetToolTip(this.btnCyl12, string.Format(Resources.ResourceText106(), "12"));
            this.toolTip.SetToolTip(this.btnCyl04, string.Format(Resources.ResourceText106(), "4"));
            this.toolTip.SetToolTip(this.btnCyl26, string.Format(Resources.ResourceText106(), "26"));
            this.toolTip.SetToolTip(this.btnCyl39, string.Format(Resources.ResourceText106(), "39"));
        }

        /// <summary>
        /// Raised when btnStart is clicked, with this control as sender and null arguments.
        /// </summary>
        public event OnOptionChangeDelegate StartClicked
        {
            add => StartClickHandler += value;
            remove => StartClickHandler -= value;
        } 

        /// <summary>
        /// Raised after the cylinder count is changed by a button or SetCylinder, and on every
        /// firing-order button click even though the count stays the same.
        /// </summary>
        public event OnOptionChangeDelegate OnOptionChangeEvent
        {
            add => OnOptionChangeHandler += value;
            remove => OnOptionChangeHandler -= value;
        } 

        /// <summary>
        /// Subsccribe to the Setup Button Click Event
        /// </summary>
        public event EventHandler SetupButtonClicked
        {
            add => SetupButtonClickHandler += value;
            remove => SetupButtonClickHandler -= value;
        } 

        /// <summary>
        /// Subscribe to the Play Back Click Event
        /// </summary>
        public event EventHandler PlayBackClick
        {
            add => PlayBackClickHandler += value;
            remove => PlayBackClickHandler -= value;
        } 

        /// <summary>
        /// Subsccribe to Label Battery Result Click Event
        /// </summary>
        public event EventHandler LabelBatteryResultClick
        {
            add => LabelBatteryResultClickHandler += value;
            remove => LabelBatteryResultClickHandler -= value;
        }

        /// <summary>
        /// Static, so the value is shared by all instances and survives this control; setting it
        /// here is the same as setting Persistence.CylinderCount.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public static int CylinderCount
        {
            get => Persistence.CylinderCount;
            set => Persistence.CylinderCount = value;
        }

        /// <summary>
        /// The getter looks only at btnStart, so it reports true whenever btnStart is hidden,
        /// whatever the other controls show.
        /// </summary>
        [Browsable(true)]
        [Category("Appearance")]
        [DefaultValue(false)]
        [Description("")]
        public bool HideNonCylinderButtons
        {
            get => !this.btnStart.Visible;
            set
            {
                this.btnStart.Visible = !value;
                this.btnReplayWavefirm.Visible = !value;
                // Set to false whether hiding or showing, so toggling this property never reveals
                // the firing-order image.
                this.ignitionFiringOrderImage.Visible = false;
                this.rpmMeter.Visible = !value;
                this.capturingNotification.Visible = !value;
                this.signalQualityMeterControl.Visible = !value;
                this.labelBatteryResult.Visible = !value;
                this.btnConnection.Visible = !value;                
            }
        }

        /// <summary>
        /// Write-only; there is no getter, so the current visibility must be read elsewhere.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool SetPlayButtonVisibility
        {
            set => this.btnReplayWavefirm.Visible = value;
        }
        
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string SetPlayButtonText
        {
            set => this.btnReplayWavefirm.Text = value;
        }
        
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public double SignalQualityMeter { set => this.signalQualityMeterControl.Value = value; }

        /// <summary>
        /// Values outside 0 to 6000 are passed to the meter as -1, e.g. 6500 becomes -1 while 3000
        /// is passed as 3000.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int RPMValue { set => this.rpmMeter.Rpm = (value < 0 || value > 6000) ? -1 : value; }
        
        /// <summary>
        /// Every read resizes the image to 50 pixels per cylinder of its own CylinderCount, e.g. 4
        /// gives 200, and returns the live control so callers can change it directly.
        /// </summary>
        public SelectFiringOrder FiringOrder
        {
            get
            {
                this.ignitionFiringOrderImage.Width = this.ignitionFiringOrderImage.CylinderCount * 50;
                return this.ignitionFiringOrderImage;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string Message
        {
            // Any non-empty text switches the capture notification to its error state; null or an
            // empty string clears it.
            set
            {
                this.labelBatteryResult.Text = value;
                this.capturingNotification.ShowError = !string.IsNullOrEmpty(this.labelBatteryResult.Text);
            }
        }

        /// <summary>
        /// Counts below 2 are only logged. Any count of 2 or more is stored, the buttons repainted
        /// and the event raised, even if the count is unchanged or has no button, in which case no
        /// button is highlighted.
        /// </summary>
        public void SetCylinder(int value)
        {
            if (value >= 2)
            {
                CylinderCount = value;
                ButtonCylCntUpdate();
                OnOptionChange();
            }
            else
            {
                Tracer.WriteInfo("Invalid Cylinder number.", "", true, false);
            }
        }

        /// <summary>
        /// Updates the cylinder selection button appearance based on the current cylinder count.
        /// </summary>
        public void ButtonCylCntUpdate()
        {
            // Each pair makes a button flat and highlighted when its count matches and standard
            // gray otherwise, e.g. a count of 6 leaves all seven gray.
            btnCyl02.FlatStyle = CylinderCount == 2 ? FlatStyle.Flat : FlatStyle.Standard;
            btnCyl02.BackColor = CylinderCount == 2 ? highlitColor : grayColor;
            btnCyl10.FlatStyle = CylinderCount == 10 ? FlatStyle.Flat : FlatStyle.Standard;
            btnCyl10.BackColor = CylinderCount == 10 ? highlitColor : grayColor;
            btnCyl11.FlatStyle = CylinderCount == 11 ? FlatStyle.Flat : FlatStyle.Standard;
            btnCyl11.BackColor = CylinderCount == 11 ? highlitColor : grayColor;
            btnCyl12.FlatStyle = CylinderCount == 12 ? FlatStyle.Flat : FlatStyle.Standard;
            btnCyl12.BackColor = CylinderCount == 12 ? highlitColor : grayColor;
            btnCyl04.FlatStyle = CylinderCount == 4 ? FlatStyle.Flat : FlatStyle.Standard;
            btnCyl04.BackColor = CylinderCount == 4 ? highlitColor : grayColor;
            btnCyl26.FlatStyle = CylinderCount == 26 ? FlatStyle.Flat : FlatStyle.Standard;
            btnCyl26.BackColor = CylinderCount == 26 ? highlitColor : grayColor;
            btnCyl39.FlatStyle = CylinderCount == 39 ? FlatStyle.Flat : FlatStyle.Standard;
            btnCyl39.BackColor = CylinderCount == 39 ? highlitColor : grayColor;
        }

        /// <summary>
        /// Sets the button text and state based on the current mode.
        /// </summary>
        /// <param name="mode">Capture mode (Idle or Capture)</param>
        /// <param name="converter">Active converter instance, or null if none connected</param>
        public void ButtonStartStopUpdate(Modes mode, IConverter converter)
        {
            // Idle picks the first resource text; any other mode picks the second. The button is
            // enabled only while a converter is supplied.
            this.btnStart.Text = mode == Modes.Idle ? Resources.ResourceText33() : Resources.ResourceText34();
            this.btnStart.Enabled = converter != null;
        }

        /// <summary>
        /// Starts the <see cref="CapturingNotification"/>
        /// </summary>
        public void CaptureNotificationStart()
        {
            // The connection button is disabled for the whole capture and re-enabled by
            // CaptureNotificationStop.
            this.capturingNotification.Start();
            EnableConnectionButton(false);
        }

        /// <summary>
        /// Stops the <see cref="CapturingNotification"/>
        /// </summary>
        public void CaptureNotificationStop()
        {
            this.capturingNotification.Stop();
            EnableConnectionButton(true);
        }

        private void OnOptionChange()
        {
            // Copying to a local means a subscriber removed between the null check and the call
            // cannot make the call fail on null.
            OnOptionChangeDelegate safeHandle = OnOptionChangeHandler;

            if (safeHandle == null)
                return;

            safeHandle(this, null);
        }

        private void HandleBtnStartClick(object sender, EventArgs e)
        {
            OnOptionChangeDelegate safeHandle = StartClickHandler;

            if (safeHandle == null)
                return;

            safeHandle(this, null);
        }

        /// <summary>
        /// Each cylinder handler writes the count and raises the event only if it changed, so
        /// clicking the selected button does nothing. None of them repaints the buttons; the
        /// highlight changes only when ButtonCylCntUpdate runs.
        /// </summary>
        private void HandleBtnCyl02Click(object sender, EventArgs e)
        {
            if (CylinderCount != 2)
            {
                CylinderCount = 2;
                OnOptionChange();
            }
        }

        private void HandleBtnCyl10Click(object sender, EventArgs e)
        {
            if (CylinderCount != 10)
            {
                CylinderCount = 10;
                OnOptionChange();
            }
        }

        private void HandleBtnCyl11Click(object sender, EventArgs e)
        {
            if (CylinderCount != 11)
            {
                CylinderCount = 11;
                OnOptionChange();
            }
        }

        private void HandleBtnCyl12Click(object sender, EventArgs e)
        {
            if (CylinderCount != 12)
            {
                CylinderCount = 12;
                OnOptionChange();
            }
        }

        private void HandleBtnCyl04Click(object sender, EventArgs e)
        {
            if (CylinderCount != 4)
            {
                CylinderCount = 4;
                OnOptionChange();
            }
        }

        private void HandleBtnCyl26Click(object sender, EventArgs e)
        {
            if (CylinderCount != 26)
            {
                CylinderCount = 26;
                OnOptionChange();
            }
        }

        private void HandleBtnCyl39Click(object sender, EventArgs e)
        {
            if (CylinderCount != 39)
            {
                CylinderCount = 39;
                OnOptionChange();
            }
        }

        /// <summary>
        /// Raises the option-change event with the count unchanged, letting subscribers react to a
        /// firing-order request.
        /// </summary>
        private void HandleBtnFiringOrderClick(object sender, EventArgs e)
        {
            OnOptionChange();
        }

        /// <summary>
        /// Wired to btnConnection; unlike the start relay it passes on the button as sender and the
        /// original event arguments.
        /// </summary>
        private void HandleBtnSetupClick(object sender, EventArgs e)
        {
            EventHandler safeHandle = SetupButtonClickHandler;

            if (safeHandle == null)
                return;

            safeHandle(sender, e);
        }

        /// <summary>
        /// Wired to btnReplayWavefirm and relays the original sender and arguments.
        /// </summary>
        private void HandleBtnPlayClick(object sender, EventArgs e)
        {
            EventHandler safeHandle = PlayBackClickHandler;

            if (safeHandle == null)
                return;

            safeHandle(sender, e);
        }

        private void EnableConnectionButton(bool enabled)
        {
            this.btnConnection.Enabled = enabled;
        }

        #region Overrides

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only on explicit disposal are the tooltip and container released; on finalization
            // just the base class runs.
            if (disposing)
            {
                this.toolTip.Dispose();
                components?.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Controls

        #region Design Code

        /// <summary>
        /// Layout is suspended while children are added, and the order of the Controls.Add calls
        /// sets the left-to-right order in the flow panel. ApplyResources supplies sizes, positions
        /// and texts from the resource file.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CylinderSelector));
            this.ctrlMainLayout = new FlowLayoutPanel();
            this.btnStart = new System.Windows.Forms.Button();
            this.btnCyl02 = new System.Windows.Forms.Button();
            this.btnCyl10 = new System.Windows.Forms.Button();
            this.btnCyl11 = new System.Windows.Forms.Button();
            this.btnCyl12 = new System.Windows.Forms.Button();
            this.btnCyl04 = new System.Windows.Forms.Button();
            this.btnCyl26 = new System.Windows.Forms.Button();
            this.btnCyl39 = new System.Windows.Forms.Button();
            this.btnFiringOrder = new System.Windows.Forms.Button();
            this.ignitionFiringOrderImage = new IgnitionAnalyser.Controls.SelectFiringOrder();
            this.btnConnection = new System.Windows.Forms.Button();
            this.btnReplayWavefirm = new System.Windows.Forms.Button();
            this.capturingNotification = new MelnoZa.Common.Controls.CapturingNotification();
            this.rpmMeter = new MelnoZa.Common.Controls.RpmMeter();
            this.signalQualityMeterControl = new Controls.SignalQualityMeterControl();
            this.labelBatteryResult = new System.Windows.Forms.Label();
            this.ctrlMainLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // ctrlMainLayout
            // 
            this.ctrlMainLayout.Controls.Add(this.btnStart);
            this.ctrlMainLayout.Controls.Add(this.btnCyl02);
            this.ctrlMainLayout.Controls.Add(this.btnCyl10);
            this.ctrlMainLayout.Controls.Add(this.btnCyl11);
            this.ctrlMainLayout.Controls.Add(this.btnCyl12);
            this.ctrlMainLayout.Controls.Add(this.btnCyl04);
            this.ctrlMainLayout.Controls.Add(this.btnCyl26);
            this.ctrlMainLayout.Controls.Add(this.btnCyl39);
            this.ctrlMainLayout.Controls.Add(this.btnFiringOrder);
            this.ctrlMainLayout.Controls.Add(this.ignitionFiringOrderImage);
            this.ctrlMainLayout.Controls.Add(this.btnConnection);
            this.ctrlMainLayout.Controls.Add(this.btnReplayWavefirm);
            this.ctrlMainLayout.Controls.Add(this.capturingNotification);
            this.ctrlMainLayout.Controls.Add(this.rpmMeter);
            this.ctrlMainLayout.Controls.Add(this.signalQualityMeterControl);
            this.ctrlMainLayout.Controls.Add(this.labelBatteryResult);
            resources.ApplyResources(this.ctrlMainLayout, "ctrlMainLayout");
            this.ctrlMainLayout.Name = "ctrlMainLayout";
            // 
            // btnStart
            // 
            resources.ApplyResources(this.btnStart, "btnStart");
            this.btnStart.Name = "btnStart";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new System.EventHandler(this.HandleBtnStartClick);
            // 
            // btnCyl02
            // 
            resources.ApplyResources(this.btnCyl02, "btnCyl02");
            this.btnCyl02.Name = "btnCyl02";
            this.btnCyl02.UseVisualStyleBackColor = true;
            this.btnCyl02.Click += new System.EventHandler(this.HandleBtnCyl02Click);
            // 
            // btnCyl10
            // 
            resources.ApplyResources(this.btnCyl10, "btnCyl10");
            this.btnCyl10.Name = "btnCyl10";
            this.btnCyl10.UseVisualStyleBackColor = true;
            this.btnCyl10.Click += new System.EventHandler(this.HandleBtnCyl10Click);
            // 
            // btnCyl11
            // 
            resources.ApplyResources(this.btnCyl11, "btnCyl11");
            this.btnCyl11.Name = "btnCyl11";
            this.btnCyl11.UseVisualStyleBackColor = true;
            this.btnCyl11.Click += new System.EventHandler(this.HandleBtnCyl11Click);
            // 
            // btnCyl12
            // 
            resources.ApplyResources(this.btnCyl12, "btnCyl12");
            this.btnCyl12.Name = "btnCyl12";
            this.btnCyl12.UseVisualStyleBackColor = true;
            this.btnCyl12.Click += new System.EventHandler(this.HandleBtnCyl12Click);
            // 
            // btnCyl04
            // 
            resources.ApplyResources(this.btnCyl04, "btnCyl04");
            this.btnCyl04.Name = "btnCyl04";
            this.btnCyl04.UseVisualStyleBackColor = true;
            this.btnCyl04.Click += new System.EventHandler(this.HandleBtnCyl04Click);
            // 
            // btnCyl26
            // 
            resources.ApplyResources(this.btnCyl26, "btnCyl26");
            this.btnCyl26.Name = "btnCyl26";
            this.btnCyl26.UseVisualStyleBackColor = true;
            this.btnCyl26.Click += new System.EventHandler(this.HandleBtnCyl26Click);
            // 
            // btnCyl39
            // 
            resources.ApplyResources(this.btnCyl39, "btnCyl39");
            this.btnCyl39.Name = "btnCyl39";
            this.btnCyl39.UseVisualStyleBackColor = true;
            this.btnCyl39.Click += new System.EventHandler(this.HandleBtnCyl39Click);
            // 
            // btnFiringOrder
            // 
            resources.ApplyResources(this.btnFiringOrder, "btnFiringOrder");
            this.btnFiringOrder.Name = "btnFiringOrder";
            this.btnFiringOrder.UseVisualStyleBackColor = true;
            this.btnFiringOrder.Click += new System.EventHandler(this.HandleBtnFiringOrderClick);
            // 
            // ignitionFiringOrderImage
            // 
            this.ignitionFiringOrderImage.CylinderCount = MelnoZa.Common.Persistence.CylinderCount;
            resources.ApplyResources(this.ignitionFiringOrderImage, "ignitionFiringOrderImage");
            this.ignitionFiringOrderImage.Name = "ignitionFiringOrderImage";
            this.ignitionFiringOrderImage.UseVisualStyleBackColor = true;
            this.ignitionFiringOrderImage.Width = 65;
            // 
            // btnConnection
            // 
            resources.ApplyResources(this.btnConnection, "btnConnection");
            this.btnConnection.Name = "btnConnection";
            this.btnConnection.UseVisualStyleBackColor = true;
            this.btnConnection.Click += new System.EventHandler(this.HandleBtnSetupClick);
            // 
            // btnReplayWavefirm
            // 
            resources.ApplyResources(this.btnReplayWavefirm, "btnReplayWavefirm");
            this.btnReplayWavefirm.Name = "btnReplayWavefirm";
            this.btnReplayWavefirm.UseVisualStyleBackColor = true;
            this.btnReplayWavefirm.Click += new System.EventHandler(this.HandleBtnPlayClick);
            // 
            // capturingNotification
            // 
            this.capturingNotification.BackColor = System.Drawing.Color.Gray;
            this.capturingNotification.DisplayString = "Sampling";
            resources.ApplyResources(this.capturingNotification, "capturingNotification");
            this.capturingNotification.Name = "capturingNotification";
            // 
            // rpmMeter
            // 
            this.rpmMeter.BackColor = System.Drawing.Color.Gray;
            this.rpmMeter.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.rpmMeter.DisplayUnit = "rpm";
            this.rpmMeter.ErrorMessage = Resources.ResourceText21();
            resources.ApplyResources(this.rpmMeter, "rpmMeter");
            this.rpmMeter.ForeColor = System.Drawing.Color.Black;
            this.rpmMeter.Name = "rpmMeter";
            // 
            // signalQualityMeterControl
            // 
            this.signalQualityMeterControl.BackColor = System.Drawing.Color.Gray;
            this.signalQualityMeterControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.signalQualityMeterControl, "signalQualityMeterControl");
            this.signalQualityMeterControl.Name = "signalQualityMeterControl";
            // 
            // labelBatteryResult
            // 
            this.labelBatteryResult.BackColor = System.Drawing.SystemColors.Window;
            this.labelBatteryResult.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.labelBatteryResult, "labelBatteryResult");
            this.labelBatteryResult.Name = "labelBatteryResult";
            this.labelBatteryResult.Click += new System.EventHandler(this.HandleLabelBatteryResultClick);
            // 
            // CylinderSelector
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "CylinderSelector";
            this.Controls.Add(this.ctrlMainLayout);
            this.ctrlMainLayout.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Relays the label click with its original sender and arguments; nothing is raised when
        /// there are no subscribers.
        /// </summary>
        private void HandleLabelBatteryResultClick(object sender, EventArgs e)
        {
            this.LabelBatteryResultClickHandler?.Invoke(sender, e);
        }
        #endregion

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Holds every child control, so hiding one lets the flow layout close the gap.
        /// </summary>
        private FlowLayoutPanel ctrlMainLayout;
        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.Button btnCyl02;
        private System.Windows.Forms.Button btnCyl10;
        private System.Windows.Forms.Button btnCyl11;
        private System.Windows.Forms.Button btnCyl12;
        private System.Windows.Forms.Button btnCyl04;
        private System.Windows.Forms.Button btnCyl26;
        private System.Windows.Forms.Button btnCyl39;
        private System.Windows.Forms.Button btnFiringOrder;
        private System.Windows.Forms.Button btnReplayWavefirm;
        /// <summary>
        /// Gets its cylinder count from Persistence only once, during InitializeComponent, so later
        /// changes to CylinderCount do not reach it here.
        /// </summary>
        private IgnitionAnalyser.Controls.SelectFiringOrder ignitionFiringOrderImage;
        private System.Windows.Forms.Button btnConnection;
        private MelnoZa.Common.Controls.RpmMeter rpmMeter;
        private MelnoZa.Common.Controls.CapturingNotification capturingNotification;
        private Controls.SignalQualityMeterControl signalQualityMeterControl;
        private System.Windows.Forms.Label labelBatteryResult;
        #endregion

        /// <summary>
        /// Delegate for Cylinder Selections
        /// </summary>
        /// <param name="obj">Event client</param>
        /// <param name="args">Arguments (always null)</param>
        public delegate void OnOptionChangeDelegate(object obj, EventArgs args);
    }
}
