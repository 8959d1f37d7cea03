using System;
using MelnoZa.Common;
using System.Drawing;
using System.Linq;

namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls.FFTLineGraph;

public partial class LegacyMouseMoveMarker
{
    /// <summary>The number of harmonic cursors the older file format holds.</summary>
    private const int LegacyHarmonicCount = 12;

    /// <summary>One cursor per harmonic of <paramref name="marker"/>, the first for the marker itself.</summary>
    private static LegacyMouseMoveMarker[] Create(RectangleF graphArea, Axis xAxis, HarmonicMarker marker)
    {
        var toScreen = xAxis.Range.MappingToRange(graphArea.XAxisRange().ToRangeD());
        var harmonics = Enumerable.Range(1, LegacyHarmonicCount)
            .Select(n => new LegacyMouseMoveMarker
            {
                X = (int)Math.Round(toScreen.Invoke(marker.Harmonic(n, xAxis))),
                Harmonic = n,
                Active = marker.Active,
            })
            .ToArray();
        harmonics[0] = Create(graphArea, xAxis, (Marker)marker);
        return harmonics;
    }
}
