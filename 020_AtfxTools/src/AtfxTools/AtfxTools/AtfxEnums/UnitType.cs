namespace AtfxTools.AtfxEnums
{
    public enum UnitType
    {
        Speed,
        SoundPressure,
        Acceleration,
        Time,
        Rpm,
        Gear,
        ObdiiPid
    }
}
