/*
 * Private helpers of the FFT line graph control that turn pixel positions in the plot area gsv.gwk
 * into axis values, pick channels from the sparse collection gqw, apply a zoom rectangle to
 * RangeX, and paint overlays such as text, markers, the frequency mask, the zoom marquee and two
 * buttons. A zoom reads the current RangeX through gva before replacing it and pushes the old
 * range onto gqq. A mask file is loaded through the chain gvw, gvx, gvy, and errors and warnings
 * are reported through gtj and gtk.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QuavoRix;
using MelnoZa.Common;
using MelnoZa.Common.Loading;
using MelnoZa.Common.Saving;
using NoiseVibrationHarshness.FrequencyMasks;
using Velbebex.Collections.Generic;
using BrivaVik;
using BrivaVik.Ranges;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph;

public partial class FftLineGraph : Control, IPrintable, ISavable, ILoadable
{
    private void guy(Graphics graphics)
    {
        // Centres string grs horizontally by taking a share of the control width and subtracting a
        // share of the measured text width. The top offset is a multiple of the text height.
        int centre = Width / vl.iuv(5);
        SizeF size = graphics.MeasureString(grs, grb);
        int left = centre - (int)(size.Width / vl.iux(5));
        size = graphics.MeasureString(grs, grb);
        int top = (int)(size.Height * vl.iuy(25));
        graphics.DrawString(grs, grb, Brushes.Black, left, top);
    }

    private void guz(Graphics graphics)
    {
        Axis axis = new Axis(RangeX, XAxisDisplayUnit);
        IEnumerable<FftLineGraphChannel> channels = gqw.SparseValuesWithoutIndexes.WhereNotNull().Where(static (channel) => channel.Active);
        // Markers are drawn only when at least one non-null channel is active.
        if (!channels.Any())
        {
            return;
        }

        // The mouse position is converted to client coordinates so the marker geometry can relate
        // the cursor to the plot area.
        new MarkerGeometry(grh, axis, channels, gsv.gwk, graphics, PointToClient(Control.MousePosition), gri).Render();
    }

    private double gva(int position, RangeD range)
    {
        // Linear mapping: the pixel offset from the plot area's left edge is scaled by the range
        // length over the plot width, then shifted by range.Low.
        return vl.iuy(0) / gsv.gwk.Width * (position - gsv.gwk.X) * range.Length + range.Low;
    }

    private double gvb(int position, RangeD range)
    {
        // Returns range.Low before the division by the plot height below when the height equals
        // the guard value.
        if (gsv.gwk.Height == vl.iux(2))
        {
            return range.Low;
        }

        double offset;
        // Screen Y grows downward, so the offset is measured upward from the plot area's bottom
        // edge.
        offset = gsv.gwk.Bottom - position;
        double fraction = vl.iuy(0) / gsv.gwk.Height * offset;
        return (range.Length * fraction) + range.Low;
    }

    private string gvc(int position, RangeD range)
    {
        double value = gva(position, range);
        // Rounds the mapped x value before the display unit formats it, so the label does not show
        // floating-point noise.
        value = Math.Round(value, vl.iuv(5), (MidpointRounding)vl.iuv(1));
        return XAxisDisplayUnit.Create(value).FormatValue();
    }

    private FftLineGraphChannel? gvd()
    {
        return gqw.SparseValuesWhere(gwh).FirstOrDefault();
    }

    private FftLineGraphChannel? gve()
    {
        // Among active channels that have a left-axis assignment, returns the first one assigned
        // to the left axis, or null if there is none. gvf does the same for the right axis.
        return gqw.SparseValuesWhere(static (channel) => channel.Active && channel.LeftAxis.HasValue).FirstOrDefault(static (channel) => channel.LeftAxis == YAxisAssignment.Left);
    }

    private FftLineGraphChannel? gvf()
    {
        return gqw.SparseValuesWhere(static (channel) => channel.Active && channel.RightAxis.HasValue).FirstOrDefault(static (channel) => channel.RightAxis == YAxisAssignment.Right);
    }

    private void gvg()
    {
        // The previous font is disposed before it is replaced, so gsi must already hold a font
        // when this runs.
        gsi.Dispose();
        int fontSize;
        // Narrower controls get the smaller of two fixed font sizes.
        fontSize = Width < vl.iuv(506) ? vl.iuv(47) : vl.iuv(162);
        FontFamily fontFamily = new FontFamily(vi.iup(103900));
        try
        {
            gsi = new Font(fontFamily, fontSize, (FontStyle)vl.iuv(1), (GraphicsUnit)vl.iuv(5));
        }
        finally
        {
            // The family is disposed after the font is built, whether construction succeeded or
            // threw.
            if (fontFamily is not null)
            {
                ((IDisposable)fontFamily).Dispose();
            }
        }
    }

    private RangeD gvh()
    {
        // Picks the channel horizontal range with the greatest length and falls back to a fixed
        // default range when no channel supplies one.
        RangeD? widest = gqw.SparseSelect(static (channel) => channel.Horizontal).ElementWithHighestValueOrDefault(static (range) => range.Length, null);
        if (widest is not null)
        {
            return widest;
        }

        return new RangeD(vl.iuy(1), vl.iuy(0));
    }

    private void gvi(Graphics graphics)
    {
        graphics.FillRectangle(gqz, MelnoZa.Common.Controls.SharedDrawFunctions.TransformZoomRectangle(gsf));
        graphics.DrawRectangle(grc, MelnoZa.Common.Controls.SharedDrawFunctions.TransformZoomRectangle(gsf));
    }

    private void gvj(Rectangle zoomRectangle)
    {
        // Ignores the request when zooming is disabled by grm or the rectangle has no positive
        // area.
        if (!grm || zoomRectangle.Width <= vl.iuv(0) || zoomRectangle.Height <= vl.iuv(0))
        {
            return;
        }

        RangeD zoomRange = new RangeD(gva(zoomRectangle.X, RangeX), gva(zoomRectangle.X + zoomRectangle.Width, RangeX));
        // The low bound is clamped to a floor after the range is built, so Length shrinks when
        // clamping applies.
        zoomRange.Low = ((zoomRange.Low > vl.iuy(1)) ? (zoomRange.Low) : (vl.iuy(1)));
        double centre = (zoomRange.Length / vl.iuy(11)) + zoomRange.Low;
        // The minimum zoom width is a fixed frequency converted into the current x display unit,
        // centred on the selected range.
        double minimumLength = BrivaVik.Units.FrequencyExtensions.ConvertFromHz(XAxisDisplayUnit, vl.iuy(0));
        double halfMinimumLength = minimumLength / vl.iuy(11);
        RangeD minimumRange = new RangeD(centre - halfMinimumLength, centre + halfMinimumLength);
        if (zoomRange.Length == minimumRange.Length)
        {
            return;
        }

        // Too-narrow selections are widened to the minimum range around the same centre.
        if (zoomRange.Length < minimumLength)
        {
            zoomRange = minimumRange;
        }

        // A copy of the current range is pushed before RangeX is overwritten, so the pushed value
        // is not the range being changed.
        gqq.Push(new RangeD(RangeX));
        RangeX = zoomRange;
        // Processed data depends on RangeX, so each channel's cache is cleared along with the
        // signal draw caches.
        gqw.ForEachSparseValue(static (channel) => { channel.ClearProcessedCache(); });
        grj = vl.iuv(1) != 0;
        InvalidateAllSignalDrawCache();
    }

    private void gvk()
    {
        if (!gse)
        {
            Cursor.Current = Velbebex.Windows.Forms.Cursors.VelbebexCursors.ZoomMarquee;
        }
    }

    private void gvl()
    {
        if (HorizontalRange is not null)
        {
            RangeX = HorizontalRange;
        }
    }

    private void gvm(Graphics graphics)
    {
        if (FrequencyMask is not null)
        {
            FrequencyMaskPainter painter = new FrequencyMaskPainter(FrequencyMask, gqw, XAxisDisplayUnit, RangeX.Low, RangeX.High);
            painter.Paint(graphics, gsv.gwk);
        }
    }

    private void gvn()
    {
        // gsp selects which stored range gvp writes. It is saved and restored so the caller's
        // selection survives this call.
        bool previous = gsp;
        gsp = vl.iuv(0) != 0;
        gvp(gro);
        gsp = previous;
    }

    private void gvo()
    {
        bool previous = gsp;
        gsp = vl.iuv(1) != 0;
        gvp(grp);
        gsp = previous;
    }

    private void gvp(RangeD range)
    {
        if (gsp)
        {
            grp = range;
        }
        else
        {
            gro = range;
        }

        // After the range is stored, gwi runs on every channel and the caches and the control are
        // invalidated so the change is redrawn.
        gqw.ForEachSparseValue(gwi);
        InvalidateAllSignalDrawCache();
        base.Invalidate();
    }

    private void gvq()
    {
        // Places two equal squares side by side at the top right of gsv.gwj, with grq on the left
        // and grr on the right.
        int left = (int)gsv.gwj.Right - vl.iuv(14) - vl.iuv(5);
        int top;
        top = (int)gsv.gwj.Y;
        grq = new Rectangle(left, top, vl.iuv(41), vl.iuv(41));
        grr = new Rectangle(left + vl.iuv(41), top, vl.iuv(41), vl.iuv(41));
    }

    private void gvr(Graphics graphics, Rectangle bounds, bool pressed)
    {
        // The button background is drawn only while the cursor is over it or it is pressed. A held
        // mouse button matching the mask also counts as pressed.
        if (bounds.Contains(PointToClient(Control.MousePosition)) | pressed)
        {
            pressed = pressed || (((int)Control.MouseButtons & vl.iuv(420)) > vl.iuv(0));
            Brush brush;
            brush = new SolidBrush(pressed ? Color.FromArgb(vl.iuv(538), vl.iuv(359), vl.iuv(333)) : Color.FromArgb(vl.iuv(484), vl.iuv(569), vl.iuv(333)));
            try
            {
                graphics.FillRectangle(brush, bounds);
            }
            finally
            {
                if (brush is not null)
                {
                    ((IDisposable)brush).Dispose();
                }
            }

            graphics.DrawRectangle(SystemPens.Highlight, bounds);
        }
    }

    private void gvs(Graphics graphics)
    {
        gvr(graphics, grq, gse);
        // grr is never passed as pressed, so only hovering or a held mouse button highlights it.
        // The images are drawn after the backgrounds so they sit on top.
        gvr(graphics, grr, vl.iuv(0) != 0);
        graphics.DrawImage(gqv, grr);
        graphics.DrawImage(gqu, grq);
    }

    private void gvt()
    {
        // gtw and gtu run before the layout suspend and resume pair.
        gtw();
        gtu();
        base.SuspendLayout();
        base.ResumeLayout(vl.iuv(0) != 0);
    }

    private void gvu(object sender, EventArgs e)
    {
        DiscardFrequencyMask();
    }

    private void gvv(object sender, EventArgs e)
    {
        gwa();
    }

    private void gvw(object sender, EventArgs e)
    {
        // Clears the previous file name so the dialog opens without a preselected file.
        gsc.FileName = string.Empty;
        if ((int)gsc.ShowDialog() == vl.iuv(1))
        {
            // Only files whose extension matches the expected one are imported. Any other choice
            // goes to gti.
            if (string.Equals(System.IO.Path.GetExtension(gsc.FileName), vi.iup(102929), (StringComparison)vl.iuv(12)))
            {
                gvx(gsc.FileName);
            }
            else
            {
                gti();
            }
        }
    }

    private void gvx(string fileName)
    {
        try
        {
            // The stream is disposed in all cases. Opening or reading errors of type IOException
            // are reported through gtj with the resource message.
            FileStream stream = new FileStream(fileName, (FileMode)vl.iuv(6), (FileAccess)vl.iuv(1), (FileShare)vl.iuv(1));
            try
            {
                gvy(stream);
            }
            finally
            {
                if (stream is not null)
                {
                    ((IDisposable)stream).Dispose();
                }
            }
        }
        catch (IOException)
        {
            gtj(NoiseVibrationHarshness.Properties.Resources.FftLineGraph_FileIoError);
        }
    }

    private void gvy(Stream stream)
    {
        try
        {
            // The mask is assigned before the unit check, so it stays loaded even when the warning
            // is shown.
            FrequencyMask = FrequencyMasks.FrequencyMask.ImportCsvData(stream);
            if (!gqw.SparseValuesWithoutIndexes.ActiveChannelExistsUsingYUnits(FrequencyMask.YLimitValueUnits))
            {
                // Warns with the mask's Y-unit symbol, formatted into gqp, when no active channel
                // uses those units.
                gtk(string.Format(CultureInfo.CurrentCulture, gqp, FrequencyMask.YLimitValueUnits.Symbol));
            }
        }
        catch (NoiseVibrationHarshness.FrequencyMasks.Exceptions.FrequencyMaskImportException exception)
        {
            // Import failures are shown with the exception's own message.
            gtj(exception.Message);
        }
        catch (IOException)
        {
            gtj(NoiseVibrationHarshness.Properties.Resources.FftLineGraph_FileIoError);
        }
    }

    private void gwa()
    {
        FrequencyMask? mask = FrequencyMask;
        if (mask is not null)
        {
            // The mask's visibility follows checkbox gst. The control repaints even when no mask
            // is loaded.
            mask.Visible = gst.Checked;
        }

        base.Invalidate();
    }
}
