namespace PropshaftBalancing.Config.Interfaces
{
    /// <summary>
    /// Direction the balance weight positions are numbered when mounting weights.
    /// </summary>
    public enum NumberingDirection
    {
        /// <summary>
        /// Clockwise is the zero member, so it is the default value.
        /// </summary>
        Clockwise,
        CounterClockwise
    }
}
