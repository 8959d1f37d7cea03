using System;

namespace Velbebex.Automotive.Configuration.Iso15765
{
    /// <summary>
    /// Size of the CAN identifiers a connection, filter or address uses. 11 bit is the default: a message is
    /// flagged 29 bit when its size is not the default (Iso15765Base.CreatePassThruMessage).
    /// </summary>
    public enum CanIdSize
    {
        CanIdWith11Bits = 0,
        CanIdWith29Bits = 1,
        Mixed = 2,
        None = 3,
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
