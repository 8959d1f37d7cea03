using MelnoZa.Common;
using Velbebex.Devices;

namespace NoiseVibrationHarshness.Settings;

public partial class NvhChannelsConfigurationBehaviour
{
  /// <summary>
  /// The scope channel a square wave tachometer is connected to: the last input of the scope, or -1 when the
  /// scope has no input to spare for it.
  /// </summary>
  public ScopeChannelIndex GetSquareWaveTachChannelIndex()
  {
    return Converter is null || Converter.ChannelCount() < 2 ? -1 : Converter.ChannelCount() - 1;
  }

  /// <summary>
  /// Gets whether the scope has an input left for a square wave tachometer beside the vibration channels.
  /// </summary>
  public bool IsTachChannelAvailable =>
    GetSquareWaveTachChannelIndex() >= 0
    && GetValidVibrationChannels(AlwaysValidChannelValidator.Instance).Count < Converter.ChannelCount();
}
