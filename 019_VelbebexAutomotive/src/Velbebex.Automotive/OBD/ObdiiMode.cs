/*
 * OBD-II modes as bytes numbered from 1, so VehicleInformation is 0x09 and ModeA is 0x0A. No
 * member is 0, so a default value has no name.
 */
namespace Velbebex.Automotive.OBD;

public enum ObdiiMode : byte
{
    ShowCurrentData = 0x01,
    Mode2,
    Mode3,
    Mode4,
    Mode5,
    Mode6,
    Mode7,
    Mode8,
    VehicleInformation,
    ModeA
}
