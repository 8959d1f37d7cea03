/*
 * Classifies a numeric range into a ChannelRange by testing nested bounds, widest pair first. The
 * first pair the range's start or end falls outside decides the result, so reordering the checks
 * changes the answer.
 */
using Velbebex.Common.DalDefinitions;
using Velbebex.Numerics;

internal static class ChannelRangeMapper
{
    public static ChannelRange GetChannelRange(NumericRange<double> range)
    {
        if (range.Start < ConstantProvider.itk(41) || range.End > ConstantProvider.itk(42))
        {
            return (ChannelRange)ConstantProvider.ith(381);
        }
        if (range.Start < ConstantProvider.itk(39) || range.End > ConstantProvider.itk(40))
        {
            return (ChannelRange)ConstantProvider.ith(382);
        }
        if (range.Start < ConstantProvider.itk(37) || range.End > ConstantProvider.itk(38))
        {
            return (ChannelRange)ConstantProvider.ith(383);
        }
        if (range.Start < ConstantProvider.itk(35) || range.End > ConstantProvider.itk(36))
        {
            return (ChannelRange)ConstantProvider.ith(384);
        }
        // Reached only when the range lies inside every bound pair tested above.
        return (ChannelRange)ConstantProvider.ith(385);
    }
}
