/*
 * Channel limits per variant: the maximum channel count, three-plus-one support, and whether the
 * tach channel is separate.
 */
namespace NoiseVibrationHarshness.Oem;

public interface IMaxChannelBehavior
{
    bool SupportThreePlusOne { get; }

    bool IsTachChannelSeparate { get; }

    int GetMaximumNumberOfAvailableChannels();
}
