/*
 * Drive train kinds; the enum and each member carry a camel-case AtfxName.
 */
namespace AtfxTools.AtfxEnums
{
    [AtfxName("DriveTrainType")]
    public enum DriveTrainType
    {
        /// <summary>
        /// Values are implicit, so reordering members renumbers them from 0 to 3.
        /// </summary>
        [AtfxName("allWheelDrive")]
        AllWheelDrive,
        [AtfxName("fourWheelDrive")]
        FourWheelDrive,
        [AtfxName("rearWheelDrive")]
        RearWheelDrive,
        [AtfxName("frontWheelDrive")]
        FrontWheelDrive
    }
}
