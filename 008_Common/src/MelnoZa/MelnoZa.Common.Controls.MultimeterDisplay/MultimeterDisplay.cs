/*
 * A Windows Forms control that shows a voltage reading as text centred over a painted background.
 * SetVoltage stores the reading and requests a repaint, and OnPaint then draws the background
 * before the text. With threshold drawing on and a reading present, the whole control is filled
 * with the pass or fail colour. Otherwise it gets a silver-to-white horizontal gradient. The
 * colour, threshold and mode properties only change fields, so their effect shows at the next
 * repaint.
 */
namespace MelnoZa.Common.Controls.MultimeterDisplay
{
    using System.ComponentModel;      // Browsable.
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using BrivaVik.Units;

    public class MultimeterDisplay : UserControl
    {
        /// <summary>
        /// Null until SetVoltage is first called; while null, Draw paints the gradient and
        /// DrawValue draws no text.
        /// </summary>
        private SIDerivedUnit voltageCurrent;                // Current voltage.

        private Color thresholdPassedColor;

        private Color thresholdFailedColor;

        private bool useThreshold;

        /// <summary>
        /// The reading must compare greater than this value for the pass colour; the constructor
        /// starts it at 14.
        /// </summary>
        private double voltageThreshold;

        public MultimeterDisplay()
        {
            this.thresholdPassedColor = Color.Green;
            this.thresholdFailedColor = Color.Red;
            this.useThreshold = true;
            this.voltageThreshold = 14d;

            // With these styles the control paints itself entirely in OnPaint into an off-screen
            // buffer and skips a separate background erase, so the clear, fill and text reach the
            // screen as one frame.
            this.SetStyle(
                // Required to avoid flashing.
                ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer |
                ControlStyles.AllPaintingInWmPaint,
                true);
        }

        [Browsable(true)]
        [Category("Appearance")]
        [DefaultValue(0xff008000)]
        [Description("The passed color of the control.")]
        public Color ColorThresholdPassed 
        { 
            get
            { 
                return thresholdPassedColor;
            }
            set
            { 
                this.thresholdPassedColor = value;
            }
        }

        [Browsable(true)]
        [Category("Appearance")]
        [DefaultValue(0xffff0000)]
        [Description("The failed color of the control.")]
        public Color ColorThresholdFailed 
        { 
            get
            { 
                return thresholdFailedColor;
            }
            set
            { 
                this.thresholdFailedColor = value;
            }
        }

        [Browsable(true)]
        [Category("Behavior")]
        [DefaultValue(true)]
        [Description("Use a pass fail colors.")]
        public bool UseThresholdDraw 
        { 
            get
            { 
                return this.useThreshold;
            }
            set
            { 
                this.useThreshold = value;
            }
        }

        [Browsable(true)]
        [Category("Behavior")]
        [DefaultValue(5d)]
        [Description("The threshold in volts where above is a pass and below is a fail")]
        public double VoltageThreshold 
        { 
            get
            { 
                return this.voltageThreshold;
            }
            set
            { 
                this.voltageThreshold = value;
            }
        }

        public void SetVoltage(double value)
        {
            // Invalidate only schedules a repaint, so several quick calls may produce a single
            // paint showing the last value.
            this.voltageCurrent = new Voltage(value);
            this.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Order matters: the background fill covers the whole client area, so drawing the text
            // first would hide it.
            this.Draw(e.Graphics);
            this.DrawValue(e.Graphics);
            base.OnPaint(e);
        }        

        private void Draw(Graphics d)
        {
            d.Clear(this.BackColor);

            // Draw the selected color over the entire control.
            if (UseThresholdDraw)
            {
                if (this.voltageCurrent != null)
                {
                    Rectangle rectangle = new Rectangle(0, 0, 
                        this.Width, this.Height);
                    // The pass colour is used only when the unit's > operator against the
                    // threshold is true; any other result, such as a reading below the threshold,
                    // gives the failed colour.
                    SolidBrush solidBrush = new SolidBrush(
                        this.voltageCurrent > this.VoltageThreshold ? 
                        this.ColorThresholdPassed : this.ColorThresholdFailed);
                    try
                    {
                        d.FillRectangle(solidBrush, rectangle);
                    }
                    finally
                    {
                        if (solidBrush != null)
                        {
                            solidBrush.Dispose();
                        }
                    }
                    // Returning here keeps the gradient below from painting over the solid colour.
                    return;
                }
            }

            // Draw the gradient.
            Rectangle rect = new Rectangle(0, 0, 
                this.Width, this.Height);
            LinearGradientBrush brush = new LinearGradientBrush(rect,
                Color.Silver, Color.White,
                LinearGradientMode.Horizontal);
            try
            {
                d.FillRectangle(brush, rect);
            }
            finally
            {
                if (brush != null)
                {
                    brush.Dispose();
                }
            }
        }

        private void DrawValue(Graphics d)
        {            
            if (this.voltageCurrent != null)
            {
                // Create string to draw.
                string drawString = voltageCurrent.ToString();

                // Measure string.
                SizeF stringSize = d.MeasureString(drawString, this.Font);

                // Draw string to screen.
                SolidBrush solidBrush = new SolidBrush(this.ForeColor);
                try
                {
                    d.DrawString(
                        drawString, 
                        this.Font, 
                        solidBrush, 
                        (int)((this.Width / 2) - (stringSize.Width / 2)),
                        (int)((this.Height / 2) - (stringSize.Height / 2)));
                }
                finally
                {
                    if (solidBrush != null)
                    {
                        solidBrush.Dispose();
                    }
                }
            }
        }
    }
}
