/*
 * Draws a horizontal meter for one Value: a bar sized by Value as a share of Range, or, when
 * LinearMode is off, a whole-control fill coloured from a threshold list. Each paint draws the
 * units and then a percentage label into an off-screen bitmap. That bitmap is then copied to the
 * screen through image attributes chosen by Enabled. Only setting Value triggers a repaint, so
 * Range and LinearMode changes show at the next paint.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using MelnoZa.Common.Controls;

namespace CylinderBalance.Controls
{
    public class SignalQualityMeterControl : UserControl
    {
        public SignalQualityMeterControl()
        {
            this.colours = new List<ColourRanges>();
            this.range = 10;
            linearMode = true;
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);

            // obtain_Range checks these entries in this insertion order, not sorted by Level, and
            // the last entry also covers values above every threshold.
            colours.Add(new ColourRanges(Color.Orange, 4));
            colours.Add(new ColourRanges(Color.LightGreen, 35));
            colours.Add(new ColourRanges(Color.Red, 6));
            colours.Add(new ColourRanges(Color.DarkGreen, 19));
        }

        private readonly List<ColourRanges> colours;

        private double range;

        [Browsable(true)]
        [Category("Appearance")]
        [DefaultValue(1.0)]
        [Description("The max value of Value")]
        public double Range
        {
            get { return range; }
            set { this.range = value; }
        }

        private double value;

        [Browsable(true)]
        [Category("Appearance")]
        [DefaultValue(0.0)]
        [Description("The quality value to set.")]
        public double Value
        {
            get { return value; }
            set { this.value = value; Invalidate(); }
        }

        private bool linearMode;

        [Browsable(true)]
        [Category("Appearance")]
        [DefaultValue(true)]
        [Description("Use linear mode")]
        public bool LinearMode
        {
            get { return this.linearMode; }
            set { this.linearMode = value; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Drawing into a bitmap first lets the finished image pass through the enabled or
            // disabled image attributes in a single DrawImage call.
            using (Bitmap bitmap = new Bitmap(Width, Height))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    // Prepare graphic
                    g.Clear(this.BackColor);

                    // Draw Units
                    this.DrawUnits(g);

                    // Draw Text
                    this.DrawText(g);

                    // Display Graphics
                    e.Graphics.DrawImage(bitmap
                        , new Rectangle(0, 0, Width, Height), 0, 0, Width, Height, GraphicsUnit.Pixel
                        , (this.Enabled) ?
                        ColourMatricies.EnabledImageAttributes : ColourMatricies.DisabledImageAttributes);
                }
            }
        }

        /// <summary>
        /// Returns the first entry, in list order, whose Level is above value. With the default
        /// list, 2 gives Orange, 20 gives LightGreen, and 40 matches none and falls back to the
        /// last entry.
        /// </summary>
        private ColourRanges obtain_Range(double value)
        {
            foreach (ColourRanges r in colours)
            {
                if (value < r.Level)
                    return r;
            }

            return colours[colours.Count - 1];
        }

        private void DrawUnits(Graphics graphics)
        {
            ColourRanges range = obtain_Range(this.Value);

            if ((this.LinearMode) == false)
            {
                using (SolidBrush brush = range.CreateBrush())
                    graphics.FillRectangle(brush, 0, 0, this.Width, this.Height);
                return;
            }

            // Prepare rectangle
            double ratio = Math.Min(Value, Range) / Range;
            // Bar width in pixels, never below 10; with Width 200, Range 10 and Value 5 the ratio
            // is 0.5 and x is 100.
            double x = Math.Max(Width * ratio, 10);
            Rectangle r = new Rectangle(0, 0, (int) x, Height);

            // Bars of 50 pixels or less are not drawn, so only the cleared background shows; Value
            // 2 in the example above gives x of 40 and no bar.
            if (x > 50)
            {
                // Draw Rectangle
                using (LinearGradientBrush brush = new LinearGradientBrush(r, Color.Firebrick, Color.Green, LinearGradientMode.Horizontal))
                    graphics.FillRectangle(brush, r);
            }
        }

        private void DrawText(Graphics graphics)
        {
            using (FontEXDrawable font = new FontEXDrawable(12, FontStyle.Bold))
            {
                // Calculate Left Position
                Point lpos = new Point(0,
                    (int)(this.Height / 2f - font.StringHeight(graphics, "ABC") / 2f));

                double d = 0.00;

                switch (LinearMode)
                {
                    case false:
                        d = Value;
                        break;

                    default:
                        // Value 5 with Range 10 prints 050.00%, while non-linear mode prints Value
                        // itself with the same percent suffix.
                        d = (Value / Range * 100.000);
                        break;
                }

                // Draw Left Aligned Text
                font.Draw(graphics, lpos, d.ToString("000.00") + "%");
            }
        }

        private readonly record struct ColourRanges(Color Color, double Level)
        {
            public SolidBrush CreateBrush()
            {
                return new SolidBrush(this.Color);
            }
        }
    }
}
