using System;

namespace Velbebex.Automotive.Configuration.Iso15765
{
    /// <summary>Size of the CAN identifiers a connection, filter or address uses.</summary>
    [Flags]
    public enum CanIdSize
    {
        None = 0,
        CanIdWith11Bits = 1,
        CanIdWith29Bits = 2,
        Mixed = CanIdWith11Bits | CanIdWith29Bits,
        Unknown = 4
    }

    /// <summary>What the value of a WWH-OBD data identifier is.</summary>
    public enum WwhObdDidType
    {
        Unknown,
        Custom,
        Vin,
        RoadSpeed,
        EngineSpeed
    }
}

namespace Velbebex.Automotive.DSP
{
    /// <summary>Frequency weighting of a sound pressure level.</summary>
    public enum SPLWeighting
    {
        None,
        A,
        B,
        C
    }
}

namespace Velbebex.Automotive
{
    /// <summary>Where settings XML that is being loaded comes from.</summary>
    public enum LoadedXmlFileSource
    {
        File,
        Archive,
        Settings,
        VelbebexLog,
        GmseFile
    }
}
