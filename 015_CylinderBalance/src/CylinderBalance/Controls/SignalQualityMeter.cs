/*
 * Wraps a designer-built panel holding a signal-quality meter, an RPM meter and a tip label behind
 * a small set of setters. Both meters start disabled, and each is enabled by its own setter the
 * first time a value is passed in.
 */
namespace CylinderBalance.Controls
{
    public partial class SignalQualityMeter : System.Windows.Forms.UserControl
    {
        public SignalQualityMeter() {
            this.InitializeComponent();
            // Runs after InitializeComponent so these flags are not overwritten by designer
            // settings.
            this.qualityMeter.Enabled = false;
            this.rpmMeter.Enabled = false;
        }
    
        /// <summary>
        /// Lets the designer serialize the title text, which is stored only in titleLabel.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public System.String TitleLabel 
        { 
            get { return this.titleLabel.Text; }
            set { this.titleLabel.Text = value; }
        }

        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public System.String DescriptionLabel 
        { 
            get { return this.descriptionLabel.Text; }
            set { this.descriptionLabel.Text = value; }
        }

        /// <summary>
        /// Once enabled here, the meter stays enabled, because no member of this class disables it
        /// again.
        /// </summary>
        public void SetLowerQualityMeterControl(System.Double value)
        {
            this.qualityMeter.Enabled = true;
            this.qualityMeter.Value = value;
        }
    
        public void SetCurrentRPM(System.Int32 value)
        {
            this.rpmMeter.Enabled = true;
            this.rpmMeter.Rpm = value;
        }
    
        /// <summary>
        /// Changes only tipLabel; the title and description labels keep their visibility.
        /// </summary>
        public void LabelVisible(System.Boolean visible)
        {
            this.tipLabel.Visible = visible;
        }
    
        public void LabelText(System.String str)
        {
            this.tipLabel.Text = str;
        }
    }
}
