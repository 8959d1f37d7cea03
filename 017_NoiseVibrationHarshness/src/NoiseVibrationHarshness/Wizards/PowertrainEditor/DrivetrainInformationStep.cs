/*
 * A wizard page lets the user pick a drivetrain with one of four large buttons, each tagged with a
 * TransmissionDriveType. A click sends the button's tag to the view model's
 * ChangeDriveTypeCommand. If the command accepts the tag and this is not the finish step, the
 * wizard moves on. Next is turned off while the page shows and back on when focus leaves, so Next
 * cannot advance past this page; a drive-type click does.
 */
using MelnoZa.Common.WizardSteps;
using NoiseVibrationHarshness.Vibrations;
using NoiseVibrationHarshness.ViewModels.PowertrainEditor.Wizard;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TSWizards;
using NoiseVibrationHarshness.Properties;

namespace NoiseVibrationHarshness.Wizards.PowertrainEditor
{
    internal sealed class DrivetrainInformationStep : BaseStepNoHelp
    {
        private readonly DrivetrainInformationStageViewModel _viewModel;

        private System.ComponentModel.IContainer components = null;

        private Label _promptLabel;
        private Button _fourWheelDriveRadioButton;
        private Button _allWheelDriveRadioButton;
        private Button _frontWheelDriveRadioButton;
        private Button _rearWheelDriveRadioButton;

        public DrivetrainInformationStep(DrivetrainInformationStageViewModel viewModel)
        {
            // Must run first, because the assignments below use the buttons and label it creates.
            InitializeComponent();

            this._viewModel = viewModel;

            // This replaces the designer's literal text with text from resources.
            this._fourWheelDriveRadioButton.Text = Resources.Enum_TransmissionDriveType_FourWheelDrive;
            // The tag carries the enum value that controlButton_Click passes to the command. The
            // four buttons share that handler and differ only by tag.
            this._fourWheelDriveRadioButton.Tag = TransmissionDriveType.FourWheelDrive;

            this._frontWheelDriveRadioButton.Text = Resources.DrivetrainInformationStageView_FrontWheelDrive;
            this._frontWheelDriveRadioButton.Tag = TransmissionDriveType.FrontWheelDrive;

            this._allWheelDriveRadioButton.Text = Resources.Enum_TransmissionDriveType_AllWheelDrive;
            this._allWheelDriveRadioButton.Tag = TransmissionDriveType.AllWheelDrive;

            this._rearWheelDriveRadioButton.Text = Resources.DrivetrainInformationStageView_RearWheelDrive;
            this._rearWheelDriveRadioButton.Tag = TransmissionDriveType.RearWheelDrive;

            this._promptLabel.Text = Resources.DrivetrainInformationStageView_SelectDrivetrain;
        }

        private DrivetrainInformationStageViewModel ViewModel => this._viewModel;

        protected override void OnShowStep(ShowStepEventArgs e)
        {
            BaseWizard wizard = this.Wizard;
            if (wizard != null)
            {
                // Next stays off while this step shows, so moving forward depends on a drive-type
                // click.
                wizard.NextEnabled = false;
            }

            base.OnShowStep(e);
        }

        protected override void OnLeave(EventArgs e)
        {
            BaseWizard wizard = this.Wizard;
            if (wizard != null)
            {
                // This turns Next back on for later steps, since OnShowStep turned it off.
                wizard.NextEnabled = true;
            }

            base.OnLeave(e);
        }

        private void controlButton_Click(object sender, EventArgs e)
        {
            Button button = sender as Button;
            if (button != null)
            {
                // If CanExecute rejects the tag, nothing changes and the wizard stays on this
                // step.
                if (this.ViewModel.ChangeDriveTypeCommand.CanExecute(button.Tag))
                {
                    this.ViewModel.ChangeDriveTypeCommand.Execute(button.Tag);

                    // On the finish step the selection is still recorded, but MoveNext is not
                    // called.
                    if (IsFinishStep == false)
                    {
                        BaseWizard wizard = this.Wizard;
                        if (wizard == null)
                        {
                            return;
                        }
                        wizard.MoveNext();
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Visual Studio Generated Code (DO NOT MODIFY)

        /// <summary>
        /// All four buttons send their Click event to controlButton_Click.
        /// </summary>
        private void InitializeComponent()
        {
            this._fourWheelDriveRadioButton = new System.Windows.Forms.Button();
            this._allWheelDriveRadioButton = new System.Windows.Forms.Button();
            this._frontWheelDriveRadioButton = new System.Windows.Forms.Button();
            this._rearWheelDriveRadioButton = new System.Windows.Forms.Button();
            this._promptLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            this.Description.Text = "";
            // 
            // _fourWheelDriveRadioButton
            // 
            this._fourWheelDriveRadioButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 30F);
            this._fourWheelDriveRadioButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this._fourWheelDriveRadioButton.Location = new System.Drawing.Point(307, 121);
            this._fourWheelDriveRadioButton.Margin = new System.Windows.Forms.Padding(54, 53, 54, 53);
            this._fourWheelDriveRadioButton.Name = "_fourWheelDriveRadioButton";
            this._fourWheelDriveRadioButton.Size = new System.Drawing.Size(308, 225);
            this._fourWheelDriveRadioButton.TabIndex = 74;
            this._fourWheelDriveRadioButton.Text = "Four Wheel Drive";
            this._fourWheelDriveRadioButton.UseVisualStyleBackColor = true;
            this._fourWheelDriveRadioButton.Click += new System.EventHandler(this.controlButton_Click);
            // 
            // _allWheelDriveRadioButton
            // 
            this._allWheelDriveRadioButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 30F);
            this._allWheelDriveRadioButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this._allWheelDriveRadioButton.Location = new System.Drawing.Point(307, 309);
            this._allWheelDriveRadioButton.Margin = new System.Windows.Forms.Padding(54, 53, 54, 53);
            this._allWheelDriveRadioButton.Name = "_allWheelDriveRadioButton";
            this._allWheelDriveRadioButton.Size = new System.Drawing.Size(308, 225);
            this._allWheelDriveRadioButton.TabIndex = 197;
            this._allWheelDriveRadioButton.Text = "All Wheel Drive";
            this._allWheelDriveRadioButton.UseVisualStyleBackColor = true;
            this._allWheelDriveRadioButton.Click += new System.EventHandler(this.controlButton_Click);
            // 
            // _frontWheelDriveRadioButton
            // 
            this._frontWheelDriveRadioButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 30F);
            this._frontWheelDriveRadioButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this._frontWheelDriveRadioButton.Location = new System.Drawing.Point(307, 15);
            this._frontWheelDriveRadioButton.Margin = new System.Windows.Forms.Padding(54, 53, 54, 53);
            this._frontWheelDriveRadioButton.Name = "_frontWheelDriveRadioButton";
            this._frontWheelDriveRadioButton.Size = new System.Drawing.Size(308, 225);
            this._frontWheelDriveRadioButton.TabIndex = 170;
            this._frontWheelDriveRadioButton.Text = "Front Wheel Drive";
            this._frontWheelDriveRadioButton.UseVisualStyleBackColor = true;
            this._frontWheelDriveRadioButton.Click += new System.EventHandler(this.controlButton_Click);
            // 
            // _rearWheelDriveRadioButton
            // 
            this._rearWheelDriveRadioButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 30F);
            this._rearWheelDriveRadioButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this._rearWheelDriveRadioButton.Location = new System.Drawing.Point(307, 170);
            this._rearWheelDriveRadioButton.Margin = new System.Windows.Forms.Padding(54, 53, 54, 53);
            this._rearWheelDriveRadioButton.Name = "_rearWheelDriveRadioButton";
            this._rearWheelDriveRadioButton.Size = new System.Drawing.Size(308, 225);
            this._rearWheelDriveRadioButton.TabIndex = 251;
            this._rearWheelDriveRadioButton.Text = "Rear Wheel Drive";
            this._rearWheelDriveRadioButton.UseVisualStyleBackColor = true;
            this._rearWheelDriveRadioButton.Click += new System.EventHandler(this.controlButton_Click);
            // 
            // _promptLabel
            // 
            this._promptLabel.AutoSize = true;
            this._promptLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Bold);
            this._promptLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this._promptLabel.Location = new System.Drawing.Point(24, 5);
            this._promptLabel.Margin = new System.Windows.Forms.Padding(54, 0, 54, 0);
            this._promptLabel.Name = "_promptLabel";
            this._promptLabel.Size = new System.Drawing.Size(237, 22);
            this._promptLabel.TabIndex = 91;
            this._promptLabel.Text = "Please select the Drivetrain";
            // 
            // DrivetrainInformationStep
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._promptLabel);
            this.Controls.Add(this._fourWheelDriveRadioButton);
            this.Controls.Add(this._allWheelDriveRadioButton);
            this.Controls.Add(this._frontWheelDriveRadioButton);
            this.Controls.Add(this._rearWheelDriveRadioButton);
            this.Name = "DrivetrainInformationStep";
            this.StepDescription = "";
            this.StepTitle = "Drivetrain Information";
            this.Controls.SetChildIndex(this.Description, 0);
            this.Controls.SetChildIndex(this._rearWheelDriveRadioButton, 0);
            this.Controls.SetChildIndex(this._frontWheelDriveRadioButton, 0);
            this.Controls.SetChildIndex(this._allWheelDriveRadioButton, 0);
            this.Controls.SetChildIndex(this._fourWheelDriveRadioButton, 0);
            this.Controls.SetChildIndex(this._promptLabel, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
