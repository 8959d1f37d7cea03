/*
 * Yields one ChannelRange value when the range differs from a single fixed range, and another only
 * on an exact match.
 */
using Velbebex.Common.DalDefinitions;
using Velbebex.Numerics;

internal static class ExactChannelRangeMapper
{
    public static ChannelRange GetExactChannelRange(NumericRange<double> range)
    {
        if (range != new NumericRange<double>(ConstantProvider.itk(32), ConstantProvider.itk(33)))
        {
            return (ChannelRange)ConstantProvider.ith(386);
        }
        return (ChannelRange)ConstantProvider.ith(387);
    }
}
