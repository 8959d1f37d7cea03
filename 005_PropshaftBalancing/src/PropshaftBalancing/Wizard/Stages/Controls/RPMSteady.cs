/*
 * A small WinForms control showing a speed reading in two labels. Callers on any thread push
 * readings through UpdateRPM, which moves the work onto the UI thread before writing the number
 * and choosing green or red by whether the caller reported the speed as in range. ShowContents
 * hides or shows both labels together and starts as visible.
 */
using System.ComponentModel;
using Velbebex.Common;
using PropshaftBalancing.Config.Interfaces;
using PropshaftBalancing.Controls;
using PropshaftBalancing;

namespace PropshaftBalancing.Wizard.Stages.Controls
{
    public class RPMSteady
        : UserControl
    {
        /// <summary>
        /// Text colour for a reading the caller reports as in range; BAD_COLOR is used for every
        /// other reading.
        /// </summary>
        private static readonly Color GOOD_COLOR = Color.YellowGreen;
        private static readonly Color BAD_COLOR = Color.Red;

        private IContainer components;
        private Label rpmLabel;
        private Label rpmValueLabel;

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public RPMSteady()
        {
            InitializeComponent();

            // Default on
            ShowContents = true;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Reads true only while both labels are visible, and setting it changes both labels at
        /// once.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool ShowContents
        {
            get => rpmLabel.Visible && rpmValueLabel.Visible;
            set
            {
                rpmLabel.Visible = value;
                rpmValueLabel.Visible = value;
            }
        }

        #endregion

        #region Methods

        internal void UpdateRPM(double rpm, bool inRange)
        {
            // Label changes must happen on the thread that owns the control, so a call from
            // another thread re-posts itself without waiting and returns at once.
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(delegate
                {
                    UpdateRPM(rpm, inRange);
                }));

                return;
            }

            // The cast cuts off the fraction toward zero, so 1499.9 shows as "1499".
            rpmLabel.Text = $@"{(int)rpm}";
            rpmLabel.ForeColor = inRange ? GOOD_COLOR : BAD_COLOR;
        }

        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only a managed dispose releases the designer container; the base class then releases
            // the control itself.
            if (disposing)
            {
                components?.Dispose();
            }

            // ReSharper disable once MergeConditionalExpression
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new(typeof(RPMSteady));
            rpmLabel = new Label();
            rpmValueLabel = new Label();
            SuspendLayout();
            // 
            // rpmLabel
            // 
            resources.ApplyResources(rpmLabel, "rpmLabel");
            rpmLabel.Name = "rpmLabel";
            // 
            // rpmValueLabel
            // 
            resources.ApplyResources(rpmValueLabel, "rpmValueLabel");
            rpmValueLabel.Name = "rpmValueLabel";
            // 
            // RPMSteady
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(rpmValueLabel);
            Controls.Add(rpmLabel);
            Name = "RPMSteady";
            ResumeLayout(false);
            PerformLayout();

        }

        #endregion
    }
}
