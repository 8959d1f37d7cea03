namespace Velbebex.Interfaces.DalDefinitions
{
    /// <summary>
    /// Scope series (USB product families).
    /// </summary>
    public enum DeviceSeries
    {
        UNKNOWN = 0,
        ADC3K,
        PS2K,
        PS2KA,
        PS3KA,
        PS3KB,
        PS4K,
        PS3000,
        PS4000,
        PS4000A,
    }

    /// <summary>
    /// Intelligent probes and test leads a ps4000a unit recognises on its connectors (driver probe numbers).
    /// </summary>
    public enum VelbebexConnectProbe
    {
        NoProbe = 0,
        Standard = 1,
        BncPlus = 2,
        BncPlusMicrophone = 3,
        IsolatedTestLead = 4,
        IsolatedTestLead2 = 5,
        MilitaryTestLead = 6,
        HighVoltageTestLead = 7,
        PP911TestLead = 8,
        P702X2P = 9,
        P702X20P = 10,
        P702X200P = 11,
        P702X2A = 12,
        P702X20A = 13,
        P702X200A = 14,
        P438i5A = 15,
        P438i50A = 16,
        P438i500A = 17,
        TA036Plus300mATransformer = 18,
        TA041Hv15kVInductiveCoupling = 19,
        VC800mV = 20,
        VC4V = 21,
        VhmPlus = 22,
        Hs4Plus = 23,
        M4PropShaftP156OptiPlusProbe = 24,
        VelbebexBNC2TachProbe = 25,
        qdIepeBnc = 26,
        Microphone = 27,
        VelbebexMems = 28,
        NvhProbe = 29,
        Alternate = 30,
        ColourScreen = 31,
        AVADescriptionWindow = 32,
        Accelerometer = 33,
    }
}

namespace Velbebex.Interfaces.DalDefinitions.Probes
{
    /// <summary>
    /// Outcome of calibrating an intelligent probe; the host reads CalibrationCompleted and the values after it as failed.
    /// </summary>
    public enum CalibrationProcessResult
    {
        InvalidInput = 0,
        CalibrationNotRequired,
        CalibrationSucceeded,
        CalibrationCompleted,
        CalibrationFailed,
        CalibrationProcessResultCount,
    }
}
