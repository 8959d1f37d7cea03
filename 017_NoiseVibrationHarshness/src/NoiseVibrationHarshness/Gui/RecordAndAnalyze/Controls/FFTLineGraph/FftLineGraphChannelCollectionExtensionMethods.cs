/*
 * Finds the first active channel whose y-axis units have exactly a given runtime type, and tests
 * whether such a channel exists. The overloads that take a unit instance reduce to the Type
 * overloads through GetType, so subclasses of the requested type do not match.
 */
using System;
using System.Collections.Generic;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls.FFTLineGraph;

public static class FftLineGraphChannelCollectionExtensionMethods
{
    public static FftLineGraphChannel FirstOrDefaultActiveChannelUsingYUnits(this IEnumerable<FftLineGraphChannel> channels, UnitBase units) =>
        channels.FirstOrDefaultActiveChannelUsingYUnits(units.GetType());

    public static FftLineGraphChannel FirstOrDefaultActiveChannelUsingYUnits(this IEnumerable<FftLineGraphChannel> channels, Type units)
    {
        // Scans in enumeration order and skips inactive channels; returns null when nothing
        // matches, including for an empty sequence.
        foreach (var channel in channels)
            if (channel.Active && channel.YAxisUnits.GetType() == units)
                return channel;

        return null;
    }

    public static bool ActiveChannelExistsUsingYUnits(this IEnumerable<FftLineGraphChannel> channels, Type units) =>
        channels.FirstOrDefaultActiveChannelUsingYUnits(units) != null;

    public static bool ActiveChannelExistsUsingYUnits(this IEnumerable<FftLineGraphChannel> channels, UnitBase units) =>
        channels.ActiveChannelExistsUsingYUnits(units.GetType());
}
