/*
 * Event data pairing a created signal with its sample rate, both set at creation.
 */
using System;

using BrivaVik.Signals;

namespace NoiseVibrationHarshness.ViewModels.Dialogs;

public class SignalCreatedEventArgs : EventArgs
{
    public required Signal Signal { get; init; }

    public required int SampleRate { get; init; }
}
