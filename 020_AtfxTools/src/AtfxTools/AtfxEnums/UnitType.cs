/*
 * Unit categories with seven distinct values, 0 to 6; every later member is an alias.
 */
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
        ObdiiPid,
        /// <summary>
        /// An alias shares its target's number, so Enum.GetName or ToString may return either name.
        /// </summary>
        KilometerPerHour = Speed,
        Pressure = SoundPressure,
        sound_pressure = SoundPressure,
        acceleration = Acceleration,
        SecondTime = Time,
        AngularSpeed = Rpm,
        Obdii = ObdiiPid,
        UNIT = ObdiiPid,
        /// <summary>
        /// Obdii, UNIT and Undefined all equal ObdiiPid (6) and cannot be told apart.
        /// </summary>
        Undefined = ObdiiPid
    }
}
