using Velbebex.Automotive.Configuration.Iso15765;
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.OBD.Commands;
using Velbebex.Automotive.OBD.J2534.WwhObd;
using Velbebex.Collections;

/// <summary>
/// ObdII Mode 1 request for an arbitrary PID. The response data is not interpreted.
/// </summary>
/// <param name="pid">The requested PID.</param>
/// <param name="canAddress">The address the request is sent to.</param>
internal sealed class RawPidRequest(byte pid, CanAddress canAddress)
    : IObdiiPidLowerRequest, IObdiiModeLowerRequest, IDuplicateCheck
{
    private uint _timeout = 125U;
    private byte _pid = pid;
    private int _failedResponseCount;
    private CanAddress _canAddress = canAddress;
    public ObdiiMode TestMode => ObdiiMode.ShowCurrentData;

    public byte Pid
    {
        get => _pid;
        set => _pid = value;
    }

    public uint TimeoutInMilliseconds
    {
        get => _timeout;
        set => _timeout = value;
    }

    public int FailedResponseCount
    {
        get => _failedResponseCount;
        set => _failedResponseCount = value;
    }

    public CanAddress GetCanAddress() => _canAddress;

    public void SetCanAddress(CanAddress canAddress) => _canAddress = canAddress;

    /// <summary>
    /// Per the class contract, the response is not decoded, so there is no Result to fill.
    /// </summary>
    public void InterpretRawResponseData(ReadOnlySpan<byte> response)
    {
    }

    /// <param name="response">
    ///     Data sent from an ECU after the initial header byte.
    /// </param>
    public bool ValidateResponse(List<byte> response) => response.Count > 0;

    /// <summary>
    /// Duplicates are judged by PID alone. Two requests for the same PID at different CAN addresses
    /// or timeouts count as duplicates.
    /// </summary>
    public bool IsDuplicate(IObdiiPidLowerRequest pid) => pid is RawPidRequest other && other.Pid == Pid;

    /// <summary>
    /// The copy carries over the timeout and the failure count, so retry state is kept across
    /// copies.
    /// </summary>
    public IObdiiPidLowerRequest DeepCopy() => new RawPidRequest(Pid, GetCanAddress().DeepClone())
    {
        TimeoutInMilliseconds = this.TimeoutInMilliseconds,
        FailedResponseCount = this.FailedResponseCount,
    };
}
