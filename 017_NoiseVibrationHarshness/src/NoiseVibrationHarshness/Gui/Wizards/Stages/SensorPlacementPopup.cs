/*
 * A borderless popup that shows a sensor placement picture and closes itself as soon as it loses
 * focus, so clicking elsewhere dismisses it. Callers choose one of three bitmaps with UpdateImage
 * and display the popup beside an owner control with ShowAt.
 */
using NoiseVibrationHarshness.Properties;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace NoiseVibrationHarshness.Gui.Wizards.Stages
{
    // required to click-off to hide
    public class SensorPlacementPopup : Form
    {
        private IContainer components;
        private PictureBox m_imageBox;

        public SensorPlacementPopup()
        {
            InitializeComponent();

            this.InitStrings();
        }

        private void OnPopUpFlip(object sender, System.EventArgs e)
        {
            Close();
        }

        internal void UpdateImage(bool isFrontImage, bool isVibIcon)
        {
            // The back image ignores isVibIcon; only the front image has two variants chosen by
            // it.
            if (!isFrontImage)
            {
                m_imageBox.Image = Images.GetBitmap49();
            }
            else
            {
                m_imageBox.Image = isVibIcon ? Images.GetBitmap48() : Images.GetBitmap50();
            }
        }

        internal void ShowAt(Control ctrl, Point pos)
        {
            // With a manual start position, the Location set after Show is the one that applies.
            this.StartPosition = FormStartPosition.Manual;
            this.Show(ctrl);
            // Activating the popup means a later click elsewhere raises Deactivate and closes it.
            this.Focus();
            this.Location = pos;
        }

        private void InitStrings()
        {
            Text = Resources.SensorPlacementPopup_Title;

            m_imageBox.Image = Images.GetBitmap49();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.m_imageBox = new PictureBox();
            ((ISupportInitialize)this.m_imageBox).BeginInit();
            this.SuspendLayout();
            this.m_imageBox.Image = Images.GetBitmap49();
            this.m_imageBox.Location = new Point(ConstantProvider.ith(41), ConstantProvider.ith(92));
            this.m_imageBox.Margin = new Padding(ConstantProvider.ith(4), ConstantProvider.ith(4), ConstantProvider.ith(4), ConstantProvider.ith(4));
            this.m_imageBox.Name = StringLookup.itb(56105);
            this.m_imageBox.Size = new Size(ConstantProvider.ith(465), ConstantProvider.ith(466));
            this.m_imageBox.TabIndex = 0;
            this.m_imageBox.TabStop = false;
            this.AutoScaleDimensions = new SizeF(ConstantProvider.itj(11), ConstantProvider.itj(9));
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(ConstantProvider.ith(467), ConstantProvider.ith(314));
            this.Controls.Add(this.m_imageBox);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Margin = new Padding(ConstantProvider.ith(4), ConstantProvider.ith(4), ConstantProvider.ith(4), ConstantProvider.ith(4));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = StringLookup.itb(56009);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = StringLookup.itb(56035);
            this.Deactivate += new System.EventHandler(this.OnPopUpFlip);
            ((ISupportInitialize)this.m_imageBox).EndInit();
            this.ResumeLayout(false);
        }
    }
}
