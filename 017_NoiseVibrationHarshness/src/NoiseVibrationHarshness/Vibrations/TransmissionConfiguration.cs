/*
 * Converts TransmissionDriveType values to and from localized display strings through one shared
 * enum localization converter. It also translates between a selection index and a drive type.
 * Indexes 0 to 3 produce the drive types cast from ConstantProvider.GetInt(0), 1, 5 and 6. The
 * reverse switch maps the four named drive types to results from the same constant calls.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;

namespace NoiseVibrationHarshness.Vibrations;

public static class TransmissionConfiguration
{
    /// <summary>
    /// A single converter instance is shared by GetTransmissionConfigurations and FindKey, so
    /// display strings and their parsing use the same localization.
    /// </summary>
    private static readonly NvhEnumLocalizationConverter DriveTypeConverter = new NvhEnumLocalizationConverter(typeof(TransmissionDriveType));

    public static object[] GetTransmissionConfigurations()
    {
        TypeConverter typeConverter = DriveTypeConverter;
        // The array size and every slot index come from the constant provider. Each slot holds the
        // converter's string for the drive type cast from the same constant that picks the slot.
        object[] configurations = new object[ConstantProvider.GetInt(4)];
        configurations[ConstantProvider.GetInt(0)] = typeConverter.ConvertTo((TransmissionDriveType)ConstantProvider.GetInt(0), typeof(string));
        configurations[ConstantProvider.GetInt(1)] = typeConverter.ConvertTo((TransmissionDriveType)ConstantProvider.GetInt(1), typeof(string));
        configurations[ConstantProvider.GetInt(5)] = typeConverter.ConvertTo((TransmissionDriveType)ConstantProvider.GetInt(5), typeof(string));
        configurations[ConstantProvider.GetInt(6)] = typeConverter.ConvertTo((TransmissionDriveType)ConstantProvider.GetInt(6), typeof(string));
        return configurations;
    }

    public static TransmissionDriveType? FindKey(string resourceString)
    {
        // Parses a localized display string back through the converter and casts the result to a
        // nullable drive type.
        return (TransmissionDriveType?)DriveTypeConverter.ConvertFrom(resourceString);
    }

    public static TransmissionDriveType ConvertSelectedIndexToTransmission(int selectedIndex)
    {
        // Any index outside 0 to 3 throws ArgumentException, with the index appended to the
        // message.
        return selectedIndex switch
        {
            0 => (TransmissionDriveType)ConstantProvider.GetInt(0),
            1 => (TransmissionDriveType)ConstantProvider.GetInt(1),
            2 => (TransmissionDriveType)ConstantProvider.GetInt(5),
            3 => (TransmissionDriveType)ConstantProvider.GetInt(6),
            _ => throw new ArgumentException(StringLookup.GetString(14302) + selectedIndex, StringLookup.GetString(14226)),
        };
    }

    public static int ConvertTdtToSelectedIndex(TransmissionDriveType driveType)
    {
        // Drive types other than the four named ones throw ArgumentException, with the value
        // inserted into the message.
        return driveType switch
        {
            TransmissionDriveType.FrontWheelDrive => ConstantProvider.GetInt(0),
            TransmissionDriveType.RearWheelDrive => ConstantProvider.GetInt(1),
            TransmissionDriveType.FourWheelDrive => ConstantProvider.GetInt(5),
            TransmissionDriveType.AllWheelDrive => ConstantProvider.GetInt(6),
            _ => throw new ArgumentException(StringLookup.GetString(14236) + driveType + StringLookup.GetString(14204), StringLookup.GetString(14151)),
        };
    }
}
