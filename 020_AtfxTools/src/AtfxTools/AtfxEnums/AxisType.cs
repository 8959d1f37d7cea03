/*
 * Axis choice; the enum and each member carry an AtfxName string.
 */
namespace AtfxTools.AtfxEnums
{
    [AtfxName("AxisType")]
    public enum AxisType
    {
        [AtfxName("xaxis")]
        XAxis,
        [AtfxName("yaxis")]
        YAxis,
        [AtfxName("both")]
        Both
    }
}
