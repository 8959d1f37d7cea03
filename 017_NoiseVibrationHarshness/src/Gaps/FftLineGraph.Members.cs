using System.Drawing;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls.FFTLineGraph;

// The channel tests and menu states the other parts of the FFT graph call.
public partial class FftLineGraph
{
    /// <summary>The number of labels on the frequency axis (<see cref="SetHorizontalSpacing"/>).</summary>
    private int horizontalLabelCount = 10;

    /// <summary>
    /// Never below 2; a label count of 0 or 1 still gives 2.
    /// </summary>
    private int _dataLength => System.Math.Max(2, horizontalLabelCount);

    /// <summary>The filter that ends the file dialogs' filter lists.</summary>
    private static class AtfLoaderConstants
    {
        public const string AllFilesFilter = "All files (*.*)|*.*";
    }

    /// <summary>Enables the frequency mask menu items that the current mask allows.</summary>
    private void UpdateFrequencyMaskMenuState()
    {
        bool hasMask = FrequencyMask != null;
        clearMaskMenuItem.Enabled = hasMask;
        enableMaskMenuItem.Enabled = hasMask;
        if (hasMask)
        {
            enableMaskMenuItem.Checked = FrequencyMask!.Visible;
        }
    }

    /// <summary>A new mask (or none) was set: the menu follows it and the mask is shown or hidden as the menu says.</summary>
    private void ResetFrequencyMask()
    {
        // The menu is updated first so that the mask's visibility below follows the checked state
        // set for the new mask, not the one left from the previous mask.
        UpdateFrequencyMaskMenuState();
        if (FrequencyMask != null)
        {
            FrequencyMask.Visible = enableMaskMenuItem.Checked;
        }
    }

    /// <summary>The tests the graph applies to its channels.</summary>
    private sealed class DelegateCache
    {
        public static readonly DelegateCache Instance = new();

        public bool IsPresent(FftLineGraphChannel? channel) => channel is not null;

        public bool IsPresentChannel(FftLineGraphChannel? channel) => channel is not null && channel.Active;

        public bool IsAccelerometer(FftLineGraphChannel channel) => channel.IsAccelerometerChannel();

        /// <summary>
        /// True for channels that are not accelerometer channels.
        /// </summary>
        public bool IsAccelerometerEquals(FftLineGraphChannel channel) => !channel.IsAccelerometerChannel();

        public bool IsAccelerationUnitsOf(FftLineGraphChannel channel) => channel.IsAccelerometerChannel();

        public bool IsAccelerationUnitsEquals(FftLineGraphChannel channel) => !channel.IsAccelerometerChannel();
    }

    /// <summary>The units the reference waveforms change to: acceleration ones to the target, sound ones to the fallback.</summary>
    private sealed class ReferenceWaveformState
    {
        public SIUnitBase targetUnits = null!;
        public SIUnitBase fallbackUnits = null!;

        /// <summary>
        /// Only accelerometer channels whose units still differ from the target are picked.
        /// </summary>
        public bool IsTargetUnits(FftLineGraphChannel channel) => channel.IsAccelerometerChannel() && channel.YAxisUnits != targetUnits;

        public bool IsFallbackUnits(FftLineGraphChannel channel) => !channel.IsAccelerometerChannel() && channel.YAxisUnits != fallbackUnits;
    }

    /// <summary>
    /// Draws each active channel's spectrum, and its key: a short line in the channel's colour and dash beside the
    /// acceleration axis label or the sound axis label, one below the other.
    /// </summary>
    private sealed class MarkerPainter
    {
        public FftLineGraph owner = null!;
        public Graphics graphics = null!;
        public RectangleF accelerometerBounds;
        public RectangleF micBounds;
        private int accelerometerCount;
        private int micCount;

        public void DrawMarker(FftLineGraphChannel? channel)
        {
            // Missing or inactive channels are neither drawn nor counted, so they leave no gap in
            // the key.
            if (channel is null || !channel.Active)
            {
                return;
            }

            owner.DrawChannel(graphics, channel);
            bool accelerometer = channel.IsAccelerometerChannel();
            RectangleF bounds = accelerometer ? accelerometerBounds : micBounds;
            // Each axis label counts its own rows, so the first accelerometer key and the first
            // microphone key both take row 0.
            int row = accelerometer ? accelerometerCount++ : micCount++;
            // Rows are 6 pixels apart and start 4 below the top: row 2 sits at Top + 16.
            float y = bounds.Top + 4 + (row * 6);
            // Keys that would fall below their label's bounds are skipped, but the channel's
            // spectrum was already drawn above.
            if (y > bounds.Bottom)
            {
                return;
            }

            using var pen = new Pen(channel.GraphLineStyle.Color, 2f) { DashStyle = channel.GraphLineStyle.DashStyle };
            graphics.DrawLine(pen, bounds.Left, y, bounds.Right, y);
        }
    }
}
