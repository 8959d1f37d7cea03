/*
 * Tach input kinds, each tagged with an AtfxName string that differs from the member name.
 */
namespace AtfxTools.AtfxEnums
{
    [AtfxName("TachInputType")]
    public enum AtfxTachInputType
    {
        [AtfxName("scanTool")]
        STRONIC_FMergeOBD,
        [AtfxName("squareWave")]
        STRONIC_FMergeDTron,
        /// <summary>
        /// The enum value is written as "static" through AtfxName.
        /// </summary>
        [AtfxName("static")]
        STRONIC_TwoHardCodedRpmValues,
        [AtfxName("electricVehicle")]
        STRONIC_FMergeObdElectricVehicleTach
    }
}
