/*
 * Supplies channel-setup behaviour for when a file is loaded. The tach-channel flag is read from
 * ConstantProvider once, at construction, and can be set afterwards; the frequency limit starts at
 * null.
 */
using MelnoZa.Common.Interfaces;

namespace NoiseVibrationHarshness.Gui.ChannelSetup
{
    /// <summary>
    /// Behaviour used when a data file has been loaded.
    /// </summary>
    public class FileLoadingBehaviour : IFileLoadingBehaviour
    {
        public FileLoadingBehaviour()
        {
            CanFreeUpTachChannel = ConstantProvider.ith(0) != 0;
        }

        public ILessThan3ChannelBehaviour LessThan3ChannelBehaviour => new StandardChannelBehaviour();

        public bool CanFreeUpTachChannel { get; set; }

        public int? AnalyserFrequencyLimit { get; set; } = null;
    }
}

internal sealed class StandardChannelBehaviour : ILessThan3ChannelBehaviour
{
    /// <summary>
    /// Uses index 0 here and index 1 for the revert flag. InvertedChannelBehaviour swaps the two.
    /// </summary>
    public bool ValidateZAxis => ConstantProvider.ith(0) != 0;

    public bool RevertToFourChannelDevice => ConstantProvider.ith(1) != 0;
}
