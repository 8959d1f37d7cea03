/*
 * Supplies channel-setup behaviour for when no file is loaded. Both properties ignore writes, the
 * frequency limit always reads null, and the flags read the ConstantProvider index opposite to the
 * loaded-file case.
 */
using MelnoZa.Common.Interfaces;

namespace NoiseVibrationHarshness.Gui.ChannelSetup
{
    /// <summary>
    /// Behaviour used when there is no file loaded.
    /// </summary>
    public class NoFileLoadingBehaviour : IFileLoadingBehaviour
    {
        public ILessThan3ChannelBehaviour LessThan3ChannelBehaviour => new InvertedChannelBehaviour();

        public bool CanFreeUpTachChannel
        {
            get => ConstantProvider.ith(1) != 0;
            // Writes are discarded, so each read reflects ConstantProvider.ith(1) at that moment.
            set { }
        }

        public int? AnalyserFrequencyLimit
        {
            get => default;
            set { }
        }
    }
}

internal sealed class InvertedChannelBehaviour : ILessThan3ChannelBehaviour
{
    public bool ValidateZAxis => ConstantProvider.ith(1) != 0;

    public bool RevertToFourChannelDevice => ConstantProvider.ith(0) != 0;
}
