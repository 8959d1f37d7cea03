namespace NoiseVibrationHarshness.Settings
{
    /// <summary>
    /// Represents the state of the function generator.
    /// </summary>
    public readonly record struct FunctionGeneratorState
    {
        ///<summary>Gets whether the function generator is active.</summary>
        public bool Active { get; init; }

        ///<summary>Gets whether the function generator is muted (Supression mode on).</summary>
        public bool Muted { get; init; }
    }
}
