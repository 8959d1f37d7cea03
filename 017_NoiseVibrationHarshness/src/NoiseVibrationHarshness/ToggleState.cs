internal enum ToggleState
{
    /// <summary>
    /// Off is zero, so a new toggle starts off.
    /// </summary>
    Off,

    On,

    // the other names the callers give the same values
    Stopped = Off,
    Started = On
}
