/*
 * PID request that joins mode handling and duplicate checking with a PID byte, a timeout, a
 * settable failure counter and a copy method.
 */
namespace Velbebex.Automotive.OBD.Commands;

public interface IObdiiPidLowerRequest
    : IObdiiModeLowerRequest, IDuplicateCheck
{
    byte Pid { get; }

    uint TimeoutInMilliseconds { get; }

    int FailedResponseCount { get; set; }

    IObdiiPidLowerRequest DeepCopy();
}
