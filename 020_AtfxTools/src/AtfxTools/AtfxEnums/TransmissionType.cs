/*
 * Transmission kinds, each tagged with an AtfxName.
 */
namespace AtfxTools.AtfxEnums
{
    [AtfxName("TransmissionType")]
    public enum TransmissionType
    {
        [AtfxName("automatic")]
        Automatic,
        [AtfxName("manual")]
        Manual,
        /// <summary>
        /// CVT keeps upper case in its AtfxName, unlike the other members.
        /// </summary>
        [AtfxName("CVT")]
        CVT,
        [AtfxName("hybrid")]
        Hybrid
    }
}
