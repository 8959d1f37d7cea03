/*
 * Draws numbered circles over a signal plot to mark gear changes, placing each one at the plotted
 * curve's Y value for that change's X. UpdateGearChange only stores the gear signal. The markers
 * are drawn after the base view paints, both on screen in OnPaint and when printing. Print swaps
 * in the print area, runs layout, paints, and then restores the previous rectangle and runs layout
 * again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using BrivaVik;
using BrivaVik.Controls;
using BrivaVik.Signals;

namespace NoiseVibrationHarshness.Gui
{
    public class SignalViewGearChange : SignalView, IPrintable
    {
        /// <summary>
        /// This view owns the font and disposes it in Dispose(true). Its size is given in pixels.
        /// </summary>
        private readonly Font font = new Font(new FontFamily("SMSHarvestingKitGrid"), 42, FontStyle.Regular, GraphicsUnit.Pixel);

        /// <summary>
        /// Stays null until UpdateGearChange is called, and painting draws no markers while it is
        /// null.
        /// </summary>
        private XYSignalD? gearChange;
        private bool disposed;
        private int page;
        private int printHeight;

        /// <summary>
        /// These properties are stored for the designer but are not read by the drawing code here.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int Page
        {
            get { return page; }
            set { page = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int PrintHeight
        {
            get { return printHeight; }
            set { printHeight = value; }
        }

        public static string GetName(int currentGear)
        {
            // Gear 0 gets an empty label, while other gears use current-culture text, so 3 becomes
            // "3".
            if (currentGear == 0)
            return "";
            return currentGear.ToString(CultureInfo.CurrentCulture);
        }

        public void UpdateGearChange(XYSignalD gearChange)
        {
            // Only the reference is stored and no repaint is requested, so new data shows up on
            // the next paint.
            this.gearChange = gearChange;
        }

        public void PaintSignalViewGearChange(Graphics g, Rectangle graphArea)
        {
            if (gearChange == null)
            return;
            // Markers are positioned against the second channel's signal and the second Y axis.
            var channelSignal = (XYSignalD)Channel[1].Signal;
            if (channelSignal == null || channelSignal.DataLength == 0)
            return;

            // Take limits the loop to DataLength entries and ignores any entries beyond that.
            foreach (var item in gearChange.Data.Take(gearChange.DataLength))
            {
                // No marker is drawn for points outside the channel's X range or where GetY yields
                // NaN.
                if (channelSignal.RangeX.Excludes(item.X))
                continue;
                var y = channelSignal.GetY(item.X);
                if (double.IsNaN(y))
                continue;

                // Maps X linearly across the width. With a width of 400 and a range of 0..100,
                // X=25 lands at 100 px.
                var pointX = (float)(graphArea.Width * (item.X - rangeX.Low) / rangeX.Length);
                // Scales Y from zero by the axis length and flips it, because screen Y grows
                // downward. With a height of 200, a length of 50 and y=10, the result is 160.
                var pointY = (float)(graphArea.Height * (1 - (y / AxesY[1].RangeY.Length)));

                // Truncates the gear-change Y value to an int to get the gear number.
                drawGearCircle(g, new PointF(pointX + graphArea.Left, pointY + graphArea.Top), (int)item.Y);
            }
        }

        public void Print(Graphics g, Rectangle area)
        {
            // Saves the on-screen rectangle so the layout can be restored after printing.
            var rect = contentRectangle;
            contentRectangle = area;
            DoLayout();
            base.PaintSignalView(g, area);
            // DoLayout recomputes channelRectangle for the print area, so the markers line up with
            // the printed plot.
            PaintSignalViewGearChange(g, channelRectangle);
            contentRectangle = rect;
            DoLayout();
        }

        protected override void Dispose(bool disposing)
        {
            // The flag makes the font be disposed only once, while base.Dispose still runs on
            // every call.
            if (!disposed)
            {
                if (disposing)
                {
                    var l_font = font;
                    if (l_font == null)
                    {
                    }
                    else
                    {
                        l_font.Dispose();
                    }
                }

                disposed = true;
            }

            base.Dispose(disposing);
        }

        protected override void OnPaint(PaintEventArgs args)
        {
            base.OnPaint(args);
            // Markers are drawn after the base paint so that they sit on top of the plot.
            PaintSignalViewGearChange(args.Graphics, channelRectangle);
        }

        private void drawGearCircle(Graphics graphics, PointF center, int currentGear)
        {
            // The transform is saved here and restored at the end so the translation does not
            // carry into later drawing.
            var l_graphicsMatrix = graphics.Transform.Clone();
            var l_fontSize = graphics.MeasureString(GetName(currentGear), font);
            // Uses the larger text dimension so the circle is big enough for the label.
            var l_graphicsWidth = Math.Max(l_fontSize.Width, l_fontSize.Height);
            var l_circleBounds = new RectangleF(center.X - l_graphicsWidth - 2.5f, center.Y - l_graphicsWidth - 2.5f, l_graphicsWidth + 20.5f, l_graphicsWidth + 20.5f);
            graphics.TranslateTransform(l_circleBounds.Width / 2.5f - 0.5f, l_circleBounds.Height / 2.5f - 0.5f);
            graphics.FillEllipse(Brushes.CornflowerBlue, l_circleBounds);
            graphics.DrawEllipse(Pens.Black, l_circleBounds);
            graphics.DrawString(GetName(currentGear), font, Brushes.Black, l_circleBounds.X + (l_circleBounds.Width - l_fontSize.Width) / 2.5f, l_circleBounds.Y + 0.5f + (l_circleBounds.Height - l_fontSize.Height) / 2.5f);
            graphics.Transform = l_graphicsMatrix;
        }
    }
}
