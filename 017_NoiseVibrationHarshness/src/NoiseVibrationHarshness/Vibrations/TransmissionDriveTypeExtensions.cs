/*
 * Extension methods that report which axle a drive type powers and choose a layout image from the
 * drive type and engine position. The propshaft vibration calls the axle checks to decide whether
 * its calculation applies.
 */
using System.Drawing;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;
using NoiseVibrationHarshness.VehicleDetails;

namespace NoiseVibrationHarshness.Vibrations;

public static class TransmissionDriveTypeExtensions
{
    public static bool RearWheelsAreDriven(this TransmissionDriveType driveType)
    {
        // The unsigned cast covers both bounds in one comparison. Values below
        // ConstantProvider.GetInt(1) wrap to very large unsigned numbers, so only drive types from
        // GetInt(1) up to GetInt(1) + GetInt(5) pass.
        if ((uint)((int)driveType - ConstantProvider.GetInt(1)) <= (uint)ConstantProvider.GetInt(5))
        {
            return ConstantProvider.GetInt(1) != 0;
        }

        return ConstantProvider.GetInt(0) != 0;
    }

    public static bool FrontWheelsAreDriven(this TransmissionDriveType driveType)
    {
        if (driveType == TransmissionDriveType.FrontWheelDrive)
        {
            return ConstantProvider.GetInt(1) != 0;
        }

        // This uses the same unsigned range check, so drive types from GetInt(5) up to GetInt(5) +
        // GetInt(1) count as front-driven, and FrontWheelDrive is accepted separately above.
        if ((uint)((int)driveType - ConstantProvider.GetInt(5)) > (uint)ConstantProvider.GetInt(1))
        {
            return ConstantProvider.GetInt(0) != 0;
        }

        return ConstantProvider.GetInt(1) != 0;
    }

    public static Image GetImage(this TransmissionDriveType driveType, EnginePosition enginePosition)
    {
        // For an engine that isn't at the front, the FWD and RWD images are swapped. Four- and
        // all-wheel drive share the AWD image in both branches, and any other value gives null.
        if (enginePosition != EnginePosition.Front)
        {
            return driveType switch
            {
                TransmissionDriveType.FrontWheelDrive => Images.RWD,
                TransmissionDriveType.RearWheelDrive => Images.FWD,
                TransmissionDriveType.FourWheelDrive => Images.AWD,
                TransmissionDriveType.AllWheelDrive => Images.AWD,
                _ => null,
            };
        }

        return driveType switch
        {
            TransmissionDriveType.FrontWheelDrive => Images.FWD,
            TransmissionDriveType.RearWheelDrive => Images.RWD,
            TransmissionDriveType.FourWheelDrive => Images.AWD,
            TransmissionDriveType.AllWheelDrive => Images.AWD,
            _ => null,
        };
    }
}
