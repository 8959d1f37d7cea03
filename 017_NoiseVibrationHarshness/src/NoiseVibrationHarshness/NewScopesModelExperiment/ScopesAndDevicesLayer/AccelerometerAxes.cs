/*
 * Bit flags: axes combine with |, so X | Y | Z is 7.
 */
using System;

namespace NoiseVibrationHarshness.NewScopesModelExperiment.ScopesAndDevicesLayer;

[Flags]
public enum AccelerometerAxes
{
    None = 0,
    X = 1,
    Y = 2,
    Z = 4,
    Unspecified = 8
}
