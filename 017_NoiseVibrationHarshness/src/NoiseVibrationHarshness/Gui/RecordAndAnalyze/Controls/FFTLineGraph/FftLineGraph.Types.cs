/*
 * Adds private helper types and small helpers to the FftLineGraph control. A channel counts as
 * displayed when it has data and no entry in channelStates. ApplyDisplayRange chooses between the
 * accelerometer and microphone display ranges from the channel's y units. The range comparer
 * orders ranges by their High value and places null first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using MelnoZa.Common.Loading;
using MelnoZa.Common.Saving;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Vibrations;
using BrivaVik;
using BrivaVik.Ranges;

namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls.FFTLineGraph;

public partial class FftLineGraph : Control, IPrintable, ISavable, ILoadable
{
    /// <summary>
    /// Parsed once when the type loads, so each later format call reuses the parsed template.
    /// </summary>
    private static readonly CompositeFormat channelNameFormat = CompositeFormat.Parse(Resources.FFTLineGraph_Spectrum);

    private static readonly CompositeFormat frequencyMaskUnitsFormat =
        CompositeFormat.Parse(Resources.FftLineGraphFrequencyMaskImportYLimitUnitsNotCurrentlyPresentOnGraph);

    private void OnRedrawRequested(object sender, EventArgs eventArgs) => 
        RebuildChannelsMenu();

    /// <summary>
    /// Any entry for the channel in channelStates hides it, whatever value is stored.
    /// </summary>
    private bool IsChannelDisplayed(FftLineGraphChannel channel) =>
        channel.Data is not null
        && !channelStates.ContainsKey(channel);

    /// <summary>
    /// Sets only the base range; a zoom already pushed on the channel still takes precedence in
    /// RangeY.
    /// </summary>
    private void ApplyDisplayRange(FftLineGraphChannel fftLineGraphChannel) =>
        fftLineGraphChannel.RangeY = fftLineGraphChannel.IsAccelerometerChannel() ? CurrentAccelDisplayRange : CurrentMicDisplayRange;

    private readonly struct AxisLabel
    {
        public readonly Point location;
        public readonly string text;

        public AxisLabel(Point a, string b)
        {
            location = a;
            text = b;
        }
    }

    private class RangeComparerFactory : IComparer<RangeD>
    {
        /// <summary>
        /// Stateless single instance that GetInstance hands out.
        /// </summary>
        private static readonly RangeComparerFactory instance = new RangeComparerFactory();

        public static RangeComparerFactory GetInstance() { return instance; }

        /// <summary>
        /// Only High is compared. For example, a range with High 10 sorts after one with High 8,
        /// and two ranges with equal High compare as 0 whatever their Low. Null sorts before any
        /// range, and two nulls are equal.
        /// </summary>
        public int Compare(RangeD a, RangeD b)
        {
            return a is null
                ? b is null ? 0 : -1
                : b is null
                    ? 1
                    : a.High.CompareTo(b.High);
        }
    }

    private struct PlotLayout
    {
        public RectangleF outerBounds;
        public RectangleF plotArea;
    }

    public delegate void OnHelpClickedPoint(Control sender, Vibration id);
}
