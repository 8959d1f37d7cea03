/// <summary>
/// Values are distinct across both groups, so one field can hold either kind of stage.
/// </summary>
internal enum Stage
{
    Idle = 0,
    Starting = 1,
    Running = 2,
    Pausing = 3,
    Stopping = 4,
    Finished = 5,

    // stages of a realtime capture (RealtimeCaptureController)
    WaitForLevel = 6,
    WaitForDrop = 7,
    WaitForSpan = 8,
    WaitForPeak = 9,
    WaitForEnd = 10,
    Complete = 11,
}
