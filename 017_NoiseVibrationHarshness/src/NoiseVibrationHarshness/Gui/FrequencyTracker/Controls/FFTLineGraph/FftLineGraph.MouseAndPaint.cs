/*
 * Handles mouse input and painting for the FFT line graph control. Mouse-down hit-tests the stored
 * rectangles grr, grq, grx, gry and grw, and it can pick a marker into gri or set one of the drag
 * flags gsg or gsh. Mouse-move then reads those flags to resize gsf, drag an axis, or move the
 * marker. With no button held, mouse-move only sets the cursor. PaintControl rebuilds gry and grx
 * on each paint, so axis hit-testing uses the layout from the last paint, and OnResize resets gsj,
 * the rectangle that paint fills first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MelnoZa.Common.Loading;
using MelnoZa.Common.Saving;
using Velbebex.Automotive.DSP;
using Velbebex.Collections.Generic.SparseArrayTools;
using BrivaVik;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph;

public partial class FftLineGraph : Control, IPrintable, ISavable, ILoadable {
    protected override void OnMouseMove(MouseEventArgs e) {
        Axis xAxis;
        Axis yAxis;
        gvk();
        if (e.Button == MouseButtons.Left) {
            Vibrations.Vibration vibration = gty(e.Location);
            if (gse) {
                if (!gsf.IsEmpty) {
                    // Clamps the pointer to gsv.gwk and measures from the corner set on
                    // mouse-down, so the size can be negative. With Left 40, Right 400, gsf.X 100
                    // and e.X 500, the width is 400 - 100 = 300.
                    gsf.Width = (int)Math.Min(Math.Max((float)e.X, gsv.gwk.Left), gsv.gwk.Right) - gsf.X;
                    gsf.Height = (int)Math.Min(Math.Max((float)e.Y, gsv.gwk.Top), gsv.gwk.Bottom) - gsf.Y;
                }
            }
            else if (gsg) {
                // grz is overwritten after each move, so gun gets only the step since the previous
                // event, not the total drag.
                int deltaY = e.Y - grz.Y;
                if (deltaY != 0) {
                    gun(deltaY);
                }
                grz = new Point(e.X, e.Y);
                guj(true);
                Refresh();
            }
            else if (gsh) {
                int deltaX = e.X - gsa.X;
                if (deltaX != 0) {
                    gum(e.X, deltaX);
                }
                gsa = new Point(e.X, e.Y);
                guj(true);
                Refresh();
            }
            else if (vibration == null && gqw.HasSparseValues && gri != null) {
                // Builds the axes from the first channel that has more than one sample, whether it
                // is visible or not; its RangeY and units convert the pointer for gri.MoveTo.
                FftLineGraphChannel fftLineGraphChannel = gqw.FirstSparseValue((FftLineGraphChannel channel) => channel.Data != null && channel.Data.Data != null && channel.Data.Data.Length > 1);
                xAxis = new Axis(RangeX, XAxisDisplayUnit);
                yAxis = new Axis(fftLineGraphChannel.RangeY, fftLineGraphChannel.YAxisUnits);
                gri.MoveTo(new PointF((float)e.X, (float)e.Y), gsv.gwk, xAxis, yAxis);
            }
            Refresh();
        }
        else if (e.Button == MouseButtons.None) {
            Vibrations.Vibration vibration2 = gty(e.Location);
            Marker marker = null;
            // Unlike the drag path, this lookup skips hidden channels and may return null, and
            // then no marker is hit-tested.
            FftLineGraphChannel fftLineGraphChannel2 = gqw.FirstSparseValueOrDefault((FftLineGraphChannel channel) => channel.Data != null && channel.Data.Data != null && channel.Data.Data.Length > 1 && channel.IsVisible);
            if (fftLineGraphChannel2 != null) {
                xAxis = new Axis(RangeX, XAxisDisplayUnit);
                yAxis = new Axis(fftLineGraphChannel2.RangeY, fftLineGraphChannel2.YAxisUnits);
                marker = grh.MarkerToHandle(new PointF((float)e.X, (float)e.Y), gsv.gwk, xAxis, yAxis);
            }
            // Cursor priority runs from top to bottom: a vibration under the pointer wins, then a
            // HarmonicMarker while gse is off, with a horizontal marker giving VSplit. Next comes
            // the marquee cursor while gse is on and the pointer is outside grq and grr.
            if (vibration2 != null)
                Cursor = Cursors.Help;
            else if (!gse && marker != null && marker is HarmonicMarker) 
                Cursor = (marker.Orientation == Orientation.Horizontal) ? Cursors.VSplit : Cursors.HSplit;
            else if (gse && !grq.Contains(e.X, e.Y) && !grr.Contains(e.X, e.Y))
                Cursor = Velbebex.Windows.Forms.Cursors.VelbebexCursors.ZoomMarquee;
            else
                Cursor = Cursors.Default;
        }                
        // Both areas from gtp are invalidated before the whole control is invalidated.
        Invalidate(gtp(grq));
        Invalidate(gtp(grr));
        Invalidate();
        base.OnMouseMove(e);
    }

    protected override void OnMouseDown(MouseEventArgs e) {
        if (e.Button == MouseButtons.Left) {
            Invalidate(gtp(grq));
            Invalidate(gtp(grr));
            Vibrations.Vibration vibration = gty(e.Location);

            // grr is tested before grq, and both are tested before the gse, vibration and marker
            // branches, so a click on either rectangle never starts a drag.
            if (grr.Contains(e.X, e.Y))
                UnzoomScreen();
            else if (grq.Contains(e.X, e.Y))
                ToggleZoom();
            else if (gse) {
                // The start corner is clamped into gsv.gwk in the same way as the mouse-move
                // sizing, so the box always begins inside that area.
                gsf.X = (int)Math.Min(Math.Max((float)e.X, gsv.gwk.Left), gsv.gwk.Right);
                gsf.Y = (int)Math.Min(Math.Max((float)e.Y, gsv.gwk.Top), gsv.gwk.Bottom);
                guj(true);
            }
            else if (vibration != null) {
                gre.Hide();
                // Hides any open popup first, then shows it for the clicked vibration at the
                // screen position of the cursor.
                gre.Show(vibration, this, Cursor.Position, true);
            }
            else {
                gre.Hide();
                Cursor.Current = Velbebex.Windows.Forms.Cursors.VelbebexCursors.HandClosed;
                if (gqw.FirstSparseValueOrDefault((FftLineGraphChannel channel) => channel.Data != null && channel.Data.Data != null && channel.Data.Data.Length > 1) != null) {
                    FftLineGraphChannel fftLineGraphChannel = gqw.FirstSparseValue((FftLineGraphChannel channel) => channel.Data != null && channel.Data.Data != null && channel.Data.Data.Length > 1);
                    Axis xAxis = new Axis(RangeX, XAxisDisplayUnit);
                    Axis yAxis = new Axis(fftLineGraphChannel.RangeY, fftLineGraphChannel.YAxisUnits);
                    // gri keeps the hit marker, and mouse-move then drags it while the button
                    // stays down.
                    gri = grh.MarkerToHandle(new PointF((float)e.X, (float)e.Y), gsv.gwk, xAxis, yAxis);
                }
                else {
                    gri = null;
                }
                // Only when no marker was hit is an axis drag tried: grx sets gsp true, gry sets
                // gsp false, and grw starts a horizontal drag through gsh.
                if (gri == null) {
                    if (grx.Contains(e.X, e.Y)) {
                        gsg = true;
                        grz = new Point(e.X, e.Y);
                        gsp = true;
                    }
                    else if (gry.Contains(e.X, e.Y)) {
                        gsg = true;
                        grz = new Point(e.X, e.Y);
                        gsp = false;
                    }
                    else if (grw.Contains(e.X, e.Y)) {
                        gsh = true;
                        gsa = new Point(e.X, e.Y);
                    }
                }
                guj(true);
            }
        }
        base.OnMouseDown(e);
    }

    protected override void OnResize(EventArgs e) {
        // Holds the full client area that PaintControl fills with gra before anything else is
        // drawn.
        gsj = new Rectangle(0, 0, base.Width, base.Height);
        InvalidateAllSignalDrawCache();
        gtw();
        gtu();
        gvg();
        Refresh();
        base.OnResize(e);
    }

    protected void PaintControl(Graphics graphics) {
        graphics.FillRectangle(gra, gsj);
        // With no channels, only the background is painted.
        if (gqw == null || gqw.HasNoSparseValues) {
            return;
        }
        if (grj && !grm) {
            gvl();
        }
        gwd();
        gwe();
        gtw();
        // gsn is the running left offset for vertical axes: each axis is drawn at the current gsn,
        // which then grows by that axis's width. With widths 45 and 50, gry starts at 0, grx
        // starts at 45, and gsn ends at 95.
        gsn = 0;
        FftLineGraphChannel fftLineGraphChannel = gve();
        if (fftLineGraphChannel != null && fftLineGraphChannel.RangeY.Length > 1) {
            int axisLeft = gsn;
            float labelWidth;
            int axisWidth = guw(graphics, Color.Black, fftLineGraphChannel.RangeY, gsi, fftLineGraphChannel.YAxisUnits, gsn, out labelWidth);
            // The top is raised by a tenth of an eleventh... more exactly, by labelWidth / 11
            // above gsv.gwk's top, and this line rounds that top, while the grx line below does
            // not.
            gry = new Rectangle(axisLeft, (int)(Math.Round(gsv.gwk.Location.Y) - (double)(labelWidth / 11f)), axisWidth, (int)gsv.gwj.Height);
            gsn += axisWidth;
        }
        else {
            gry = default;
        }
        FftLineGraphChannel fftLineGraphChannel2 = gvf();
        if (fftLineGraphChannel2 != null && fftLineGraphChannel2.RangeY.Length > 1) {
            int axisLeft2 = gsn;
            float labelWidth2;
            int axisWidth2 = guw(graphics, Color.Black, fftLineGraphChannel2.RangeY, gsi, fftLineGraphChannel2.YAxisUnits, gsn, out labelWidth2);
            grx = new Rectangle(axisLeft2, (int)(gsv.gwk.Location.Y - (double)(labelWidth2 / 11f)), axisWidth2, (int)gsv.gwj.Height);
            gsn += axisWidth2;
        }
        else {
            grx = default;
        }
        // If neither channel drew an axis, a fixed offset of 31 is used.
        gsn = ((gsn == 0) ? 31 : gsn);
        gtu();
        gvm(graphics);
        // gvq and gvs run only when both gqu and gqv are set.
        if (gqu != null && gqv != null) {
            gvq();
            gvs(graphics);
        }
        guv(graphics);
        gux(graphics);
        guy(graphics);
        guu(graphics);
        gvi(graphics);
        DrawXAxisInformation(graphics, Color.Black, gsi);
        RectangleF rectangle2 = new RectangleF(gry.X, gry.Top - 47f, 36f, 36f);
        // A 36 by 36 box placed 47 pixels above grx's top is passed to every channel's
        // CheckClearCacheThreaded.
        RectangleF rectangle = new RectangleF(grx.X, grx.Top - 47f, 36f, 36f);
        gqw.ForEachSparseValue(delegate (FftLineGraphChannel channel) {
            channel.CheckClearCacheThreaded(rectangle);
        });
        guz(graphics);
        gus(graphics, gqw);
    }

    protected override void OnPaint(PaintEventArgs e) {
        PaintControl(e.Graphics);
        base.OnPaint(e);
    }

    /// <summary>
    /// Converts x to a sample index, then checks the neighbours at -1, 0 and +1 against the
    /// original sample, and the index can shift while doing so. With index 10 and samples 5, 3, 2
    /// at 9, 10, 11, it returns 9. Indices at or near the ends are returned unchanged.
    /// </summary>
    private static int gte(FftLineGraphChannel channel, double x) {
        int index = ((Signal)channel.Data).ConvertX(x);
        float peak = channel.Data.Data[index];
        if (index > 1 && index < channel.Length - 1) {
            for (int offset = -1; offset <= 1; offset++) {
                if (channel.Data.Data[index + offset] > peak) {
                    index += offset;
                }
            }
        }
        return index;
    }

    /// <summary>
    /// Returns 32 for GForceDecibelBase units, 39 for the SiAccelerationBase instance, and 25
    /// otherwise.
    /// </summary>
    private static int gtf(SIUnitBase unit) => (unit is GForceDecibelBase) ? 32 :
        ((unit == SiAccelerationBase.Instance) ? 39 : 25);

    /// <summary>
    /// Draws a formatted tick label only if its box, which starts at left with its top a fifth of
    /// its height above y, overlaps no entry in occupied. A drawn label is added to occupied. The
    /// return value is the widest label drawn so far: with maxWidth 30, a drawn 42-wide label
    /// returns 42, and a skipped one returns 30.
    /// </summary>
    private static double gtg(Graphics graphics, Font font, SIUnitBase unit, int left, double tickValue, double y, List<RectangleF> occupied, SolidBrush brush, double maxWidth) {
        string text = MelnoZa.Common.NumericFormatter.FormatValue(unit.Create(tickValue));
        SizeF size = graphics.MeasureString(text, font);
        RectangleF bounds = new RectangleF(left, (float)(y - size.Height / 5f), size.Width, size.Height);
        if (!occupied.Any((RectangleF r) => r.IntersectsWith(bounds))) {
            graphics.DrawString(text, font, brush, bounds.Location);
            occupied.Add(bounds);
            maxWidth = Math.Max(maxWidth, size.Width);
        }
        return maxWidth;
    }

    /// <summary>
    /// Builds a range centred on center with a half-width of span / 11. GForceBase units use span
    /// 5, so center 2 gives about 1.545 to 2.455. SiAccelerationBase units use span 4, and any
    /// other unit gives a zero-width range.
    /// </summary>
    private static RangeD gth(FftLineGraphChannel channel, double center) {
        SIUnitBase yAxisUnits = (SIUnitBase)channel.YAxisUnits;
        double span = ((yAxisUnits is GForceBase) ? 5 : ((yAxisUnits is SiAccelerationBase) ? 4 : 0));
        double halfWidth = span / 11.0;
        return new RangeD(center - halfWidth, center + halfWidth);
    }

    /// <summary>
    /// Shows the unsupported-file-type message from the resources as an error box.
    /// </summary>
    private static void gti() {
        gtj(Properties.Resources.FftLineGraphFrequencyMaskImportFileTypeUnsupported);
    }

    /// <summary>
    /// Error box titled with the application's product name.
    /// </summary>
    private static void gtj(string message) {
        MessageBox.Show(message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
    }

    /// <summary>
    /// Same as gtj but with the information icon.
    /// </summary>
    private static void gtk(string message) {
        MessageBox.Show(message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
    }
}
