/*
 * Provides the public operations of an FFT line graph control: loading a frequency mask from
 * appended file data, setting channel data, drawing X-axis labels, printing through a screen dump,
 * resetting zoom and markers, and adding read-only reference waveform channels. Most members work
 * on the shared sparse `channels` array; the marker methods lock `drawLock` around it. Reference
 * channels also go into `channelStates`, and the size of that collection chooses the next
 * reference slot and default name. `CreateReferenceWaveformsMenuItem` must run before
 * `CreateReferenceChannel` for new references to get menu buttons, because a null
 * `contextMenuItem` skips that step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MelnoZa.Common;
using MelnoZa.Common.Loading;
using MelnoZa.Common.Saving;
using NoiseVibrationHarshness.FrequencyMasks;
using Velbebex.Automotive.DSP;
using Velbebex.Collections.Generic.SparseArrayTools;
using Velbebex.Common;
using BrivaVik;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls.FFTLineGraph;

public partial class FftLineGraph : Control, IPrintable, ISavable, ILoadable
{
    #region Save and Load

    public void LoadFrequencyMask(AppendedFileDataReader appendedFileDataReader)
    {
        // Without restricted features the method returns before `DiscardFrequencyMask`, so the
        // current mask stays as it is.
        if (!HasRestrictedFeatures())
        {
            return;
        }
        // The old mask is discarded first, so a file with no embedded mask entry leaves the graph
        // with no mask.
        DiscardFrequencyMask();
        ReadOnlyCollection<byte>? frequencyMaskDataBytes = appendedFileDataReader.GetEmbeddedFileData(nameof(FrequencyMask), false);
        if (frequencyMaskDataBytes is null)
        {
            return;
        }
        byte[]? frequencyMaskDataByteArray = frequencyMaskDataBytes.ToArray();
        if (frequencyMaskDataByteArray is not null)
        {
            using MemoryStream memoryStream = new(frequencyMaskDataByteArray, false);
            // The stream is opened non-writable and is disposed at the end of this block, after
            // `FrequencyMask.Load` has read it.
            FrequencyMask = FrequencyMask.Load(memoryStream);
        }
    }

    #endregion

    public void Reset()
    {
        RemoveFilteredChannels();
        Invalidate();
    }

    /// <summary>
    /// Only the count is stored; nothing is invalidated here, so a repaint is needed to see the
    /// change.
    /// </summary>
    public void SetHorizontalSpacing(int count) => horizontalLabelCount = count;

    public void ResetUserMarkers()
    {
        CreateDefaultMarkers();
        Invalidate();
    }

    public void ClearFrequencyMarkers(ScopeChannelIndex channelIndex)
    {
        // Holding `drawLock` keeps the clear from overlapping other code that takes the same lock.
        using var _ = drawLock.EnterScope();
        // An empty slot in the sparse array yields null, and the method then does nothing.
        var channel = channels[(int)channelIndex];
        if (channel is null)
        {
            return;
        }
        channel.RealTimeFrequencyMarkers.Clear();
    }

    public void UpdateFrequencyPoint(Vibrations.Vibration key, double frequency, string tag, Color color, UnitBase unit)
    {
        using var _ = drawLock.EnterScope();
        // Only the first occupied channel gets the point, and the frequency is narrowed to float.
        var channel = channels.FirstSparseValueOrDefault();
        if (channel is null)
        {
            return;
        }
        channel.RealTimeFrequencyMarkers.UpdateFrequencyPoint(key, (float)frequency, tag, color, unit);
    }

    public void DrawXAxisInformation(Graphics g, Color color, Font font)
    {
        Point[] points = CreateSamplePoints();
        List<AxisLabel> xAxisLabels = new(points.Length);

        using SolidBrush brush = new(color);

        // The width starts at 200 and only grows. For example, with Width 1000 and a widest label
        // of 250, four labels fit, so six labels give drawStep 2 and labels 0, 2 and 4 are drawn.
        float oneLabelWidth = 200;
        for (int i = 0; i < points.Length; i += 1)
        {
            try
            {
                var p = points[i];
                var hz = FormatAxisLabel(p.X, RangeX);

                var size = g.MeasureString(hz, font);
                float hzLabelWidth = size.Width;
                float hzLabelHeight = size.Height / 5;

                // Each label is centred horizontally on its sample point and moved down by a fifth
                // of its text height.
                var point = new Point((int)(p.X - hzLabelWidth / 2), (int)(p.Y + hzLabelHeight));

                xAxisLabels.Add(new AxisLabel(point, hz));
                oneLabelWidth = Math.Max(oneLabelWidth, hzLabelWidth);
            }
            catch (Exception e)
            {
                // A label that throws is traced and left out, and the remaining labels are still
                // built.
                Tracer.WriteExceptionAsInfo(e, true);
            }
        }

        int drawStep = Width / oneLabelWidth < xAxisLabels.Count ? 2 : 1;

        for (int i = 0; i < xAxisLabels.Count; i += drawStep)
        {
            var l = xAxisLabels[i];
            g.DrawString(l.text, font, brush, l.location);
        }
    }

    public void ResetUserZoom()
    {
        IsZoomSelectionEnabled = false;
        zoomRectangle.X = zoomRectangle.Width = 0;
        zoomRectangle.Y = zoomRectangle.Height = 0;
        Cursor = Cursors.Default;
        SetUpdateAllowed(false);
        Invalidate();
    }

    public void Print(Graphics g, Rectangle area)
    {
        // The control is painted and captured into a bitmap, which is then scaled into `area` and
        // disposed after drawing.
        using var screen = DumpScreen(CreateGraphics());
        g.DrawImage(screen, area);
    }

    /// <summary>
    /// The control is painted onto `g`, copied with `DrawToBitmap` onto a bitmap cleared to the
    /// control colour, and drawn back onto `g` unscaled. The returned bitmap belongs to the caller,
    /// who must dispose it.
    /// </summary>
    public Bitmap DumpScreen(Graphics g)
    {
        Bitmap image = null!;
        PaintControl(g);
        image = new Bitmap(Width, Height);
        Graphics.FromImage(image).Clear(SystemColors.Control);
        DrawToBitmap(image, new Rectangle(0, 0, Width, Height));
        g.DrawImageUnscaled(image, 0, 0);
        return image;
    }

    public void SetData(SignalF data, ScopeChannelIndex channelIndex, SIUnitBase yAxisUnits)
    {
        EnsureChannel(channelIndex);
        var channel = channels[(int)channelIndex];
        // Read-only channels, such as reference waveforms, are skipped. The overload below has no
        // such check and also sets `XAxisDisplayUnit`.
        if (channel is null || channel.ReadOnly)
        {
            return;
        }

        channel.Data = data;
        // Cached line points are marked outdated so they are rebuilt from the new data.
        channel.MarkSignalLinePointsAsOutdated();
        channel.YAxisUnits = yAxisUnits;
        ResetDisplayRanges();
    }

    public void SetData(SignalF data, ScopeChannelIndex channelIndex, UnitBase xAxisUnits, SIUnitBase yAxisUnits)
    {
        EnsureChannel(channelIndex);
        var channel = channels[(int)channelIndex];
        if (channel is null)
        {
            return;
        }

        channel.Data = data;
        XAxisDisplayUnit = xAxisUnits;
        channel.MarkSignalLinePointsAsOutdated();
        channel.XAxisUnits = xAxisUnits;
        channel.YAxisUnits = yAxisUnits;
        ResetDisplayRanges();
    }

    public void ResetDisplayRanges()
    {
        // Property-changed handling runs before collection-changed handling.
        OnChannelPropertyChanged();
        OnChannelCollectionChanged();
    }

    public void CreateBoundBoxMarker(double frequency, string marker, Vibrations.Vibration id)
    {
        // ignore markers outside of range
        if (RangeX.High > frequency)
        {
            // Only the upper bound of `RangeX` is compared, so a frequency must be strictly below
            // `High` to be added.
            boundBoxes.Add(new MarkerBoundBox(frequency, marker, id));
        }
    }

    public ToolStripMenuItem CreateReferenceWaveformsMenuItem()
    {
        // The result is kept in `contextMenuItem`, which `CreateReferenceChannel` appends buttons
        // to. "Remove All" starts disabled, is enabled once a reference exists, and raises
        // `OnRedrawRequested`. "Add" is created disabled with no handler.
        contextMenuItem = new ToolStripMenuItem(Properties.Resources.FFTLineGraph_ReferenceWaveforms)
        {
            AutoSize = true,
        };
        ToolStripMenuItem toolStripMenuItem;
        ToolStripMenuItem toolStripMenuItem2;
        toolStripMenuItem2 = new ToolStripMenuItem(Properties.Resources.FFTLineGraph_Add)
        {
            AutoSize = true,
            Enabled = false,
        };
        toolStripMenuItem = new ToolStripMenuItem(Properties.Resources.FFTLineGraph_RemoveAll)
        {
            AutoSize = true,
            Enabled = false,
        };
        toolStripMenuItem.Click += OnRedrawRequested;
        contextMenuItem.DropDownItems.Add(toolStripMenuItem2);
        contextMenuItem.DropDownItems.Add(toolStripMenuItem);
        contextMenuItem.DropDown.AutoSize = true;
        return contextMenuItem;
    }

    public void CreateReferenceChannel(NoiseVibrationHarshness.AnalyserUnit.IVibrationAnalyserAllChannelResults channelAllChannelResult, string description, double voltageToGScale, ScopeChannelIndex sourceChannelIndex)
    {
        SignalScaling scaling;
        SignalF reference;
        ScopeChannelIndex scopeChannelIndex;
        string defaultValue;
        FftLineGraphChannel item;
        if (!AllowVirtualChannels)
        {
            return;
        }
        if (channelAllChannelResult is null)
        {
            return;
        }
        // The reference spectrum is scaled using the result's unit and `voltageToGScale`. If the
        // scaled signal has no data, the method returns before the user is prompted.
        scaling = new SignalScaling(channelAllChannelResult.UnitBase, new SoundPressureWeightings(), channelAllChannelResult.UnscaledSpectrum, voltageToGScale);
        reference = scaling.GetScaledSignal();
        if (reference.Data is null)
        {
            return;
        }
        // The default name is numbered one past the existing references; with two references it
        // gets number 3.
        defaultValue = string.Format(CultureInfo.CurrentCulture, channelNameFormat, channelStates.Count + 1, description);
        if (InputBox(Properties.Resources.FFTLineGraph_ReferenceWaveforms, Properties.Resources.FFTLineGraph_EnterName, ref defaultValue) == DialogResult.Cancel)
        {
            return;
        }
        // The slot is the lowest reference index plus the current reference count. When it would
        // pass the highest valid index, the method returns silently even though the user has
        // already entered a name.
        scopeChannelIndex = (ScopeChannelIndex)((int)ChannelIndexesNamesAndNumbers.LowestValidReferenceWaveformChannelIndex + channelStates.Count);
        if ((int)scopeChannelIndex > (int)ChannelIndexesNamesAndNumbers.HighestValidReferenceWaveformChannelIndex)
        {
            return;
        }
        item = new FftLineGraphChannel(GetChannelLineStyle(sourceChannelIndex, scopeChannelIndex), reference, defaultValue, readOnly: true)
        {
            YAxisUnits = channelAllChannelResult.UnitBase
        };
        channels[(int)scopeChannelIndex] = item;
        // Adding the channel here increases the count used for the next slot and default name.
        channelStates.Add(item, scaling);
        if (contextMenuItem is not null)
        {
            // The separator is added only once, while the two fixed items are the only entries.
            if (contextMenuItem.DropDownItems.Count == 2)
            {
                contextMenuItem.DropDownItems.Add(new ToolStripSeparator());
            }

            ToolStripButton toolStripButton = new ToolStripButton(item.Name)
            {
                AutoSize = true,
                Checked = true,
                Tag = item
            };
            toolStripButton.Click += OnChannelButtonClick;
            contextMenuItem.DropDownItems.Add(toolStripButton);
            int val = 0;
            // Only `ToolStripMenuItem` widths are compared, so the added `ToolStripButton`s do not
            // affect the drop-down width.
            foreach (object dropDownItem in contextMenuItem.DropDownItems)
            {
                if (dropDownItem is ToolStripMenuItem { Width: var width } && width > val)
                {
                    val = width;
                }
            }
            // Index 1 is the "Remove All" item created in `CreateReferenceWaveformsMenuItem`.
            contextMenuItem.DropDownItems[1].Enabled = true;
            contextMenuItem.DropDown.Width = val;
            contextMenuItem.DropDown.Invalidate();
            contextMenuItem.DropDown.Refresh();
        }
        Invalidate();
        ResetDisplayRanges();
    }

    public void InvalidateAllSignalDrawCache()
    {
        // Empty slots are skipped through the null-conditional call.
        channels.ForEachSparseValue(channel => channel?.MarkSignalLinePointsAsOutdated());
    }

    public void ClearBoundBoxMarkers()
    {
        boundBoxes.Clear();
    }
}
