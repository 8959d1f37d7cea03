/*
 * Shows a fixed-size dialog with a prompt above a drivetrain picker control, and clicking any of
 * its four drive options stores that type in PowerTrainType and closes the form. The public
 * constructor seeds PowerTrainType with the caller's value, so closing the dialog without clicking
 * an option leaves that value unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Vibrations;
using Velbebex.Common.Dal;
using WinForms = System.Windows.Forms;
using Forms = System.Windows.Forms;

namespace NoiseVibrationHarshness.Gui {
    public class SelectDriveTypeForm : Form {
        private TransmissionDriveType _type;

        private System.ComponentModel.IContainer components;

        private Label label1;
        SelectDrivetrain dt;

        public SelectDriveTypeForm(TransmissionDriveType initialValue)
            : this() {
            // Runs after the private constructor has built the controls and wired the handlers.
            PowerTrainType = initialValue;
        }

        private SelectDriveTypeForm() {
            InitializeComponent();
            // This must follow InitializeComponent, which creates label1 and sets designer text
            // that the resource strings then replace.
            SetUiText();
            ConfigureEventHandlers();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public TransmissionDriveType PowerTrainType {
            get { return _type; }
            private set { _type = value; }
        }

        /// <summary>
        /// Each handler sets the drive type before calling Close, so the value is already stored
        /// when the caller reads it after the dialog ends.
        /// </summary>
        void ConfigureEventHandlers() {
            dt.AllWheelDriveClick += () => { PowerTrainType = TransmissionDriveType.AllWheelDrive; Close(); };
            dt.FourWheelDriveClick += () => { PowerTrainType = TransmissionDriveType.FourWheelDrive; Close(); };
            dt.RearWheelDriveClick += () => { PowerTrainType = TransmissionDriveType.RearWheelDrive; Close(); };
            dt.FrontWheelDriveClick += () => { PowerTrainType = TransmissionDriveType.FrontWheelDrive; Close(); };
        }

        private void SetUiText() {
            Text = Resources.SelectDriveTypeForm_Title;
            label1.Text = Resources.SelectDriveTypeForm_Prompt;
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        void InitializeComponent() {
            this.label1 = new Forms.Label();
            this.dt = new SelectDrivetrain();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Bold);
            this.label1.Location = new System.Drawing.Point(54, 157);
            this.label1.Margin = new Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(448, 170);
            this.label1.TabIndex = 0;
            this.label1.Text
                = "To which wheel(s) is the vibration located farthest from the engine's rotational source?";
            // 
            // dt
            // 
            this.dt.Location = new System.Drawing.Point(45, 281);
            this.dt.Margin
                = new Forms.Padding(12, 12, 12, 12);
            this.dt.Name = "dt";
            this.dt.Size = new System.Drawing.Size(446, 447);
            this.dt.TabIndex = 1;
            // 
            // SelectDriveTypeForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(11F, 24F);
            this.AutoScaleMode = Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(556, 721);
            this.Controls.Add(this.dt);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = Forms.FormBorderStyle.FixedSingle;
            this.Margin = new Forms.Padding(4, 4, 4, 4);
            this.Name = "SelectDriveTypeForm";
            this.Text = "Drive Type";
            this.ResumeLayout(false);
        }
    }
}
