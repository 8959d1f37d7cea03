/*
 * Overlays gear-change badges on a signal view. For each point of the gear-change series, X is a
 * position and Y is a gear. The code reads channel 2's signal at that X and draws a blue circle
 * labelled with the gear at the matching pixel. Badges are drawn after the base paint, both on
 * screen and in Print. Print briefly lays the view out to the print area, then restores the
 * original layout. Page and PrintHeight are only stored.
 */
using BrivaVik;
using BrivaVik.Controls;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze
{
    public class SignalViewGearChange : SignalView, IPrintable
    {
        private readonly Font fontGearChangeText = new Font(new FontFamily("Microsoft Sans Serif"), 11f, FontStyle.Bold, GraphicsUnit.Pixel);
        private XYSignalD gearChange;
        private bool disposed;
        private int page;
        private int printHeight;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int Page
        {
            get
            {
                return this.page;
            }
            set
            {
                this.page = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int PrintHeight
        {
            get
            {
                return this.printHeight;
            }
            set
            {
                this.printHeight = value;
            }
        }

        /// <summary>
        /// Gear 0 shows as "N"; any other value prints as its number, so 3 gives "3".
        /// </summary>
        public static string GetName(int currentGear)
        {
            if (currentGear == 0)
            {
                return "N";
            }
            return currentGear.ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Passing null turns the overlay off, because painting returns early when no series is
        /// set.
        /// </summary>
        public void UpdateGearChange(XYSignalD gearChange)
        {
            this.gearChange = gearChange;
        }

        public void PaintSignalViewGearChange(Graphics g, Rectangle graphArea)
        {
            if (gearChange == null)
            {
                return;
            }
            // Channel 2 is cast directly, so a signal of another type there makes this cast throw.
            XYSignalD signal = (XYSignalD)base.Channel[2].Signal;
            if (signal == null || signal.DataLength == 0)
            {
                return;
            }
            // Only the first DataLength points count, because the data buffer can hold more.
            foreach (PointD pd in gearChange.Data.Take<PointD>(gearChange.DataLength))
            {
                // Gear changes outside the channel signal's X range are skipped.
                if (!((BrivaVik.Ranges.Range)signal.RangeX).Excludes(pd.X))
                {
                    double num = signal.GetY(pd.X);
                    if (!double.IsNaN(num))
                    {
                        RangeD rangeX = ((Signal)signal).RangeX;
                        // Width 400, range 10 to 20 and X = 15 give x = 200.
                        float x = (float)((graphArea.Width * (pd.X - rangeX.Low)) / rangeX.Length);
                        // The height is scaled by the value's share of axis 2's length, measured
                        // up from the bottom. A value of 25 on a length of 100 in a 200-pixel area
                        // gives y = 150.
                        float y = (float)(graphArea.Height * (1.0 - (num / base.AxesY[2].RangeY.Length)));
                        // The gear number is the Y value truncated to an int.
                        this.PaintGearChangeText(g, new PointF(x + graphArea.Left, y + graphArea.Top), (int)pd.Y);
                    }
                }
            }
        }

        public void Print(Graphics g, Rectangle area)
        {
            // The screen rectangle is saved and restored with a second DoLayout, so printing
            // leaves the on-screen layout unchanged.
            Rectangle contentRectangle = base.contentRectangle;
            base.contentRectangle = area;
            DoLayout();
            PaintSignalView(g, area);
            // channelRectangle has just been recomputed by DoLayout for the print area, so the
            // badges line up with the printed plot.
            PaintSignalViewGearChange(g, base.channelRectangle);
            base.contentRectangle = contentRectangle;
            DoLayout();
        }

        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    // The font is disposed only on the first call and only on the managed path;
                    // the base class is always asked to dispose.
                    Font fontGearChangeText = this.fontGearChangeText;
                    if (fontGearChangeText != null)
                    {
                        fontGearChangeText.Dispose();
                    }
                }
                this.disposed = true;
            }
            base.Dispose(disposing);
        }

        protected override void OnPaint(PaintEventArgs args)
        {
            base.OnPaint(args);
            this.PaintSignalViewGearChange(args.Graphics, base.channelRectangle);
        }

        private void PaintGearChangeText(Graphics g, PointF location, int currentGear)
        {
            // A copy of the transform is kept so the translation below can be undone at the end.
            Matrix transform = g.Transform.Clone();
            SizeF textSize = g.MeasureString(GetName(currentGear), this.fontGearChangeText);
            float size = Math.Max(textSize.Width, textSize.Height);
            // The square runs from location - size - 2 to location + 1. After the translation
            // below, its center lands exactly on location: for size 10, the center moves from
            // location - 5.5 to location - 5.5 + 5.5.
            RectangleF ef = new RectangleF(location.X - size - 2f, location.Y - size - 2f, size + 3f, size + 3f);
            g.TranslateTransform((ef.Width / 2f) - 1f, (ef.Height / 2f) - 1f);
            g.FillEllipse(Brushes.CornflowerBlue, ef);
            g.DrawEllipse(Pens.Black, ef);
            // The label is centered in the circle and nudged down by 1 pixel.
            g.DrawString(GetName(currentGear), this.fontGearChangeText, Brushes.Black, ef.X + ((ef.Width - textSize.Width) / 2f), ef.Y + 1f + ((ef.Height - textSize.Height) / 2f));
            g.Transform = transform;
        }
    }
}
