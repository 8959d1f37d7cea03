/*
 * A wizard step that lets the user choose a single-channel or three-channel interface, or skips
 * itself when a connection check reports a BNC+ adaptor. The constructor stores the checks, builds
 * the controls, fills in button art, and formats the instruction label from the supported channel
 * letters. OnShowStep and RecheckBncPlus call the checks, and the buttons and any successful
 * detection all go through ReportSelection. ReportSelection raises NotifyChanged, stores
 * SelectedInterface, enables Next and moves the wizard, so the controls must exist before any of
 * this runs.
 */
using MelnoZa.Common.Capture;
using MelnoZa.Common.Properties;
using Velbebex.Interfaces.DalDefinitions;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using TSWizards;

namespace MelnoZa.Common.WizardSteps
{

    public class InterfaceSelectionStage : BaseStepNoHelp
    {
        /// <summary>
        /// Used as composite format strings, with the channel list passed as argument 0 in the
        /// constructor.
        /// </summary>
        private static readonly string headerWriteOrConnectVelbebexBNCPlus_1 = (Resources.SelectInterfaceOrConnectVelbebexBNCPlus);
        private static readonly string headerWriteOrConnectVelbebexBNCPlus_2 = (Resources.SelectInterfaceOrConnectVelbebexBNCPlusWithMicrophone);
        /// <summary>
        /// Formatted with two arguments: the comma-joined leading channel letters and the last
        /// channel letter.
        /// </summary>
        private static readonly string itemListOr = (Resources.ItemListOr);
        private readonly Func<bool> m_triaxialConnectedCorrectly;
        /// <summary>
        /// When null, the constructor picks the accelerometer-only header and image, and the
        /// microphone check is skipped everywhere.
        /// </summary>
        private readonly Func<bool>? m_bncPlusMicrophoneConnectedCorrectly;
        /// <summary>
        /// Backing delegate for NotifyChanged, updated with compare-and-swap loops rather than a
        /// lock.
        /// </summary>
        private EventHandler<InterfaceSelectedEventArgs> m_notifyChanged;
        private InterfaceSelection m_interfaceSelection;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.PictureBox picTriaxialAccelerometer;
        private System.Windows.Forms.Button btnThreeChannelInterface;
        private System.Windows.Forms.Label lblStandardAccelerometerInstructions;
        private System.Windows.Forms.Button btnSingleChannelInterface;
        private System.Windows.Forms.Label lblVelbebexBNCPlus;

        /// <summary>
        /// Initializes a new instance of the <see cref="InterfaceSelectionStage"/> class.
        /// </summary>
        /// <param name="triaxialConnectedCorrectly">A <see cref="Func{Boolean}"/> to invoke when rechecking if the triaxial BNC adaptor is connected correctly.</param>
        /// <param name="supportedAccelerometerChannels">Channels supported to be connected to a Triaxial BNC adaptor.</param>
        /// <param name="bncPlusMicrophoneConnectedCorrectly">A <see cref="Func{Boolean}"/> to invoke when rechecking if the BNC+ Adaptor with accelerometer and microphone is connected correctly.</param>
        public InterfaceSelectionStage(Func<bool> triaxialConnectedCorrectly, System.Collections.Generic.IEnumerable<ScopeChannelIndex> supportedAccelerometerChannels, Func<bool>? bncPlusMicrophoneConnectedCorrectly = null)
        {
            m_triaxialConnectedCorrectly = triaxialConnectedCorrectly;
            m_bncPlusMicrophoneConnectedCorrectly = bncPlusMicrophoneConnectedCorrectly;
            // Must come first, since it creates the controls that the next lines fill in.
            InitializeComponent();
            SetupMultichannelPictures();

            // An empty sequence falls into the else branch, where indexing with ^1 throws, so at
            // least one channel is required.
            var channelCharacters = supportedAccelerometerChannels.Select(c => c.GetChannelNameCharacter()).ToArray();
            string channelNames;
            if (channelCharacters.Length == 1)
            {
                channelNames = channelCharacters[0].ToString();
            }
            else
            {
                // With letters 'A', 'B', 'C' and a comma list separator, this yields "A, B", and
                // itemListOr then receives "A, B" and 'C'.
                var leadingChannelNames = string.Join(CultureInfo.CurrentCulture.TextInfo.ListSeparator + " ", channelCharacters.Take(channelCharacters.Length - 1));
                channelNames = string.Format(CultureInfo.InvariantCulture, itemListOr, leadingChannelNames, channelCharacters[^1]);
            }

            string header;
            System.Drawing.Image image;
            if (bncPlusMicrophoneConnectedCorrectly == null)
            {
                header = headerWriteOrConnectVelbebexBNCPlus_1;
                image = Resources.BncPlusAccelerometer_small;
            }
            else
            {
                header = headerWriteOrConnectVelbebexBNCPlus_2;
                image = Resources.BncPlusAcceleromterAndMicrophone_small;
            }

            picTriaxialAccelerometer.Image = image;
            lblStandardAccelerometerInstructions.Text = string.Format(CultureInfo.CurrentCulture, header, channelNames);
        }

        /// <summary>
        /// Notifies the interface has changed.
        /// </summary>
        public event EventHandler<InterfaceSelectedEventArgs> NotifyChanged
        {
            // Combines against a snapshot and swaps it in only if the field still holds that
            // snapshot; if another thread changed it, CompareExchange returns the newer value and
            // the loop retries with it.
            add
            {
                EventHandler<InterfaceSelectedEventArgs> notifyChanged;
                EventHandler<InterfaceSelectedEventArgs> subscribed = m_notifyChanged;
                do
                {
                    notifyChanged = subscribed;
                    EventHandler<InterfaceSelectedEventArgs>? newValue = (EventHandler<InterfaceSelectedEventArgs>?)Delegate.Combine(notifyChanged, value);
                    subscribed = System.Threading.Interlocked.CompareExchange(ref m_notifyChanged, newValue, notifyChanged);
                } while (subscribed != notifyChanged);
            }
            // Same retry pattern; removing a handler that is not subscribed leaves the delegate as
            // it was.
            remove
            {
                EventHandler<InterfaceSelectedEventArgs> notifyChanged;
                EventHandler<InterfaceSelectedEventArgs> subscribed = m_notifyChanged;
                do
                {
                    notifyChanged = subscribed;
                    EventHandler<InterfaceSelectedEventArgs>? newValue = (EventHandler<InterfaceSelectedEventArgs>?)Delegate.Remove(notifyChanged, value);
                    subscribed = System.Threading.Interlocked.CompareExchange(ref m_notifyChanged, newValue, notifyChanged);
                } while (subscribed != notifyChanged);
            }
        }

        /// <summary>
        /// Gets the current setting.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public InterfaceSelection SelectedInterface
        {
            get { return m_interfaceSelection; }
            // Only ReportSelection assigns this, after it has raised NotifyChanged.
            private set { m_interfaceSelection = value; }
        }


        /// <summary>
        /// Invokes a recheck to determine if the device has been plugged in or out since the page loaded.
        /// </summary>
        public void RecheckBncPlus()
        {
            // Does nothing unless the step is currently shown.
            if (IsVisible is not true) { return; }
            if (m_triaxialConnectedCorrectly != null && m_triaxialConnectedCorrectly.Invoke())
            {
                ReportSelection(InterfaceSelection.BncPlusAccelerometer);
            }
            // The first report may already have moved the wizard on, leaving this step hidden;
            // checking visibility again skips the microphone check in that case.
            if (IsVisible is true && m_bncPlusMicrophoneConnectedCorrectly != null && m_bncPlusMicrophoneConnectedCorrectly.Invoke())
            {
                ReportSelection(InterfaceSelection.BncPlusAccelerometerAndMicrophone);
            }
        }


        /// <summary>
        /// Event handler for TSWizards.ShowStep event
        /// </summary>
        protected override void OnShowStep(ShowStepEventArgs e)
        {
            // The triaxial check runs first, so when both checks pass, BncPlusAccelerometer wins.
            // Passing e.Direction means a step reached by going Back keeps moving back instead of
            // bouncing forward again.
            if (m_triaxialConnectedCorrectly != null && m_triaxialConnectedCorrectly.Invoke())
            {
                // Jump straight to next page if triaxial components have been detected on start-up
                ReportSelection(InterfaceSelection.BncPlusAccelerometer, e.Direction);
                return;
            }
            else if (m_bncPlusMicrophoneConnectedCorrectly != null && m_bncPlusMicrophoneConnectedCorrectly.Invoke())
            {
                ReportSelection(InterfaceSelection.BncPlusAccelerometerAndMicrophone, e.Direction);
                return;
            }

            // Next stays disabled until a button click or a later recheck calls ReportSelection;
            // the auto-detect paths above return before reaching base.OnShowStep.
            if (Wizard is not null)
            {
                Wizard.NextEnabled = false;
            }

            base.OnShowStep(e);
        }

        private void btnThreeChannelInterface_Click(object sender, EventArgs e)
        {
            ReportSelection(InterfaceSelection.ThreeButton);
        }

        private void btnSingleChannelInterface_Click(object sender, EventArgs e)
        {
            ReportSelection(InterfaceSelection.SingleButton);
        }

        /// <summary>
        /// Any direction other than Back, including the default, moves forward.
        /// </summary>
        private void ReportSelection(InterfaceSelection selection, BaseWizard.StepDirection stepDirection = BaseWizard.StepDirection.Forward)
        {
            // Copies the field so that a concurrent unsubscribe cannot change it between the null
            // check and the call.
            EventHandler<InterfaceSelectedEventArgs>? handler = m_notifyChanged;
            if (handler is not null)
            {
                // Handlers run before SelectedInterface is updated, so reading it from the sender
                // during the event still gives the previous value.
                handler(this, new InterfaceSelectedEventArgs { SelectedInterface = selection });
            }

            SelectedInterface = selection;
            if (Wizard is not null)
            {
                Wizard.NextEnabled = true;

                if (stepDirection != BaseWizard.StepDirection.Back)
                {
                    Wizard.MoveNext();
                }
                else
                {
                    Wizard.MoveBack();
                }
            }
        }

        /// <summary>
        /// Replaces the null Text values left by InitializeComponent with images and captions from
        /// the resources.
        /// </summary>
        private void SetupMultichannelPictures()
        {
            this.btnSingleChannelInterface.Image = Resources._1x_NVH_interface_low;
            this.btnSingleChannelInterface.Text = Resources.SingleChannel;
            this.btnThreeChannelInterface.Image = Resources._3x_NVH_interface_low;
            this.btnThreeChannelInterface.Text = Resources.ThreeChannel;
            this.lblVelbebexBNCPlus.Text = Resources.VelbebexBncPlus;
        }

        #region Component Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; the child controls are released
            // through the base call.
            if (disposing)
            {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and positions the two buttons, two labels and the picture, and wires the two
        /// Click handlers. Text is left null for the constructor to fill. The picture box is
        /// disabled and is not a tab stop, so it only displays an image. BeginInit/EndInit and
        /// SuspendLayout/ResumeLayout wrap the setup so layout runs once at the end.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnSingleChannelInterface = new System.Windows.Forms.Button();
            this.btnThreeChannelInterface = new System.Windows.Forms.Button();
            this.lblStandardAccelerometerInstructions = new System.Windows.Forms.Label();
            this.lblVelbebexBNCPlus = new System.Windows.Forms.Label();
            this.picTriaxialAccelerometer = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.picTriaxialAccelerometer)).BeginInit();
            this.SuspendLayout();
            // 
            // btnSingleChannelInterface
            // 
            this.btnSingleChannelInterface.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnSingleChannelInterface.Location = new System.Drawing.Point(4, 54);
            this.btnSingleChannelInterface.Margin = new System.Windows.Forms.Padding(1);
            this.btnSingleChannelInterface.Name = "btnSingleChannelInterface";
            this.btnSingleChannelInterface.Size = new System.Drawing.Size(61, 74);
            this.btnSingleChannelInterface.TabIndex = 1;
            this.btnSingleChannelInterface.Text = null;
            this.btnSingleChannelInterface.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.btnSingleChannelInterface.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.btnSingleChannelInterface.UseVisualStyleBackColor = false;
            this.btnSingleChannelInterface.Click += new System.EventHandler(this.btnSingleChannelInterface_Click);
            // 
            // btnThreeChannelInterface
            // 
            this.btnThreeChannelInterface.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnThreeChannelInterface.Location = new System.Drawing.Point(234, 54);
            this.btnThreeChannelInterface.Margin = new System.Windows.Forms.Padding(1);
            this.btnThreeChannelInterface.Name = "btnThreeChannelInterface";
            this.btnThreeChannelInterface.Size = new System.Drawing.Size(61, 74);
            this.btnThreeChannelInterface.TabIndex = 2;
            this.btnThreeChannelInterface.Text = null;
            this.btnThreeChannelInterface.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.btnThreeChannelInterface.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.btnThreeChannelInterface.UseVisualStyleBackColor = false;
            this.btnThreeChannelInterface.Click += new System.EventHandler(this.btnThreeChannelInterface_Click);
            // 
            // lblStandardAccelerometerInstructions
            // 
            this.lblStandardAccelerometerInstructions.Location = new System.Drawing.Point(4, 7);
            this.lblStandardAccelerometerInstructions.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.lblStandardAccelerometerInstructions.Name = "lblStandardAccelerometerInstructions";
            this.lblStandardAccelerometerInstructions.Size = new System.Drawing.Size(292, 78);
            this.lblStandardAccelerometerInstructions.TabIndex = 4;
            this.lblStandardAccelerometerInstructions.Text = null;
            this.lblStandardAccelerometerInstructions.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblVelbebexBNCPlus
            // 
            this.lblVelbebexBNCPlus.Location = new System.Drawing.Point(114, 127);
            this.lblVelbebexBNCPlus.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.lblVelbebexBNCPlus.Name = "lblVelbebexBNCPlus";
            this.lblVelbebexBNCPlus.Size = new System.Drawing.Size(61, 81);
            this.lblVelbebexBNCPlus.TabIndex = 4;
            this.lblVelbebexBNCPlus.Text = null;
            this.lblVelbebexBNCPlus.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // picTriaxialAccelerometer
            // 
            this.picTriaxialAccelerometer.Enabled = false;
            this.picTriaxialAccelerometer.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.picTriaxialAccelerometer.Location = new System.Drawing.Point(114, 54);
            this.picTriaxialAccelerometer.Margin = new System.Windows.Forms.Padding(1);
            this.picTriaxialAccelerometer.Name = "picTriaxialAccelerometer";
            this.picTriaxialAccelerometer.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picTriaxialAccelerometer.Size = new System.Drawing.Size(61, 82);
            this.picTriaxialAccelerometer.TabIndex = 0;
            this.picTriaxialAccelerometer.TabStop = false;
            // 
            // InterfaceSelectionStage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.picTriaxialAccelerometer);
            this.Controls.Add(this.btnThreeChannelInterface);
            this.Controls.Add(this.btnSingleChannelInterface);
            this.Controls.Add(this.lblStandardAccelerometerInstructions);
            this.Controls.Add(this.lblVelbebexBNCPlus);
            this.Margin = new System.Windows.Forms.Padding(1);
            this.Name = "InterfaceSelectionStage";
            this.Size = new System.Drawing.Size(300, 210);
            ((System.ComponentModel.ISupportInitialize)(this.picTriaxialAccelerometer)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion        
    }

}
