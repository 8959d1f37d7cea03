namespace Velbebex.Automotive
{
    /// <summary>
    /// The signal that marks the cycles of the engine for the cylinder balance analysis (none: the cycles
    /// are found from the signal itself).
    /// </summary>
    public enum TriggerTypes
    {
        None,
        InductiveIgnition,
        CapacitiveIgnition,
        CrankSignal,
        DieselInjectorCurrent,
        PetrolInjector,
        InjectorPulses,
        Falling
    }
}
