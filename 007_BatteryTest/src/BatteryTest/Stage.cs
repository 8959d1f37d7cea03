internal enum Stage
{
    Idle = 0,
    Starting = 1,
    Running = 2,
    Pausing = 3,
    Stopping = 4,
    Finished = 5,
}
