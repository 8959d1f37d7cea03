/*
 * Two ways to give a pulley ratio, each with a lowercase AtfxName.
 */
namespace AtfxTools.AtfxEnums
{
    [AtfxName("PulleyRatioType")]
    public enum PulleyRatioType
    {
        [AtfxName("diameter")]
        Diameter,
        [AtfxName("speed")]
        Speed
    }
}
