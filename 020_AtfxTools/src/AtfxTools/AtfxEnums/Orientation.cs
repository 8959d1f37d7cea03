/*
 * Directions, each with a lowercase AtfxName.
 */
namespace AtfxTools.AtfxEnums
{
    [AtfxName("Orientation")]
    public enum Orientation
    {
        /// <summary>
        /// Listed first, so Unspecified is 0 and the default value.
        /// </summary>
        [AtfxName("unspecified")]
        Unspecified,
        [AtfxName("foreaft")]
        ForeAft,
        [AtfxName("vertical")]
        Vertical,
        [AtfxName("lateral")]
        Lateral
    }
}
