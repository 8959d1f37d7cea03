using System.Buffers.Binary;
using Velbebex.Numerics;
using Velbebex.Automotive.OBD.J2534.WwhObd;

namespace Velbebex.Automotive.OBD.Commands;

/// <summary>
/// <para>
///     A <see cref="ObdiiPidsSupportedRequest">ObdiiPidsSupportedRequest</see> is a <see cref="ObdiiBase{T}">ObdiiBase</see> object meant
/// to return a collection of valid PIDS from 1 to a variable upper bound
/// depending on the passed PID.
/// </para>
/// <para>
///     Specifically, it handles the case when an ECU is asked about all of its supported PIDS.
/// </para>
/// </summary>
/// <param name="pid">
/// <para>
///     Valid values are <see cref="ObdiiPid.Standard_PidSupportRange_00">Standard_PidSupportRange_00</see>,
/// <see cref="ObdiiPid.Standard_PidSupportRange_20">Standard_PidSupportRange_20</see>,
/// <see cref="ObdiiPid.Standard_PidSupportRange_40">Standard_PidSupportRange_40</see>,
/// <see cref="ObdiiPid.Standard_PidSupportRange_60">Standard_PidSupportRange_60</see>.
/// </para>
/// </param>
/// <exception cref="ArgumentException">
/// If an invalid <paramref name="pid"/> is passed.
/// </exception>
public class ObdiiPidsSupportedRequest : ObdiiBase<List<int>>
{
    public ObdiiPidsSupportedRequest(byte pid = (byte)ObdiiPid.Standard_PidSupportRange_00)
    {
        _pid = pid;

        // The PID is assigned before the check. Any PID other than the four support-range PIDs
        // throws ArgumentException.
        if (!PidIsASupportCheckingPid(pid))
        {
            throw new ArgumentException("Invalid PID.", nameof(pid));
        }
    }
    
    // Necessary to keep API consistent.
    public ObdiiPidsSupportedRequest(ObdiiPid pid) : this((byte)pid) { }
    
    private readonly byte _pid;
    public override uint TimeoutInMilliseconds { get; } = 125U;
    public override ObdiiMode TestMode => ObdiiMode.ShowCurrentData;
    public override byte Pid => _pid;
    public override string Name => "PIDs Supported Request";
    /// <summary>
    /// Support requests have no formula. Reading this property always throws, so callers must not
    /// display or compile it.
    /// </summary>
    public override string Formula => throw new NotSupportedException();
    
    public static bool PidIsASupportCheckingPid(byte pid)
        => pid is (byte)ObdiiPid.Standard_PidSupportRange_00
            or (byte)ObdiiPid.Standard_PidSupportRange_20
            or (byte)ObdiiPid.Standard_PidSupportRange_40
            or (byte)ObdiiPid.Standard_PidSupportRange_60;
    
    public static bool PidIsASupportCheckingPid(ObdiiPid pid) => PidIsASupportCheckingPid((byte)pid);

    /// <summary>
    ///     E.g. if <paramref name="supportCheckingPid"/> is <see cref="ObdiiPid.Standard_PidSupportRange_00"/>, 
    ///     this method returns 1.
    ///     If <paramref name="supportCheckingPid"/> is <see cref="ObdiiPid.Standard_PidSupportRange_20"/>,
    ///     this method returns 33.
    /// </summary>
    public static int GetPidSupportRangeLowerBound(byte supportCheckingPid)
        => supportCheckingPid + 1;

    /// <summary>
    ///     E.g. if <paramref name="supportCheckingPid"/> is <see cref="ObdiiPid.Standard_PidSupportRange_00"/>, 
    ///          <see cref="GetPidSupportRangeLowerBound(byte)"/> will be 1.
    ///          If <paramref name="supportCheckingPid"/> is <see cref="ObdiiPid.Standard_PidSupportRange_20"/>,
    ///          <see cref="GetPidSupportRangeLowerBound(byte)"/> will be 33.
    /// </summary>
    public static int GetPidSupportRangeLowerBound(ObdiiPid supportCheckingPid)
        => GetPidSupportRangeLowerBound((byte)supportCheckingPid);

    /// <summary>
    ///     E.g. if <paramref name="supportCheckingPid"/> is <see cref="ObdiiPid.Standard_PidSupportRange_00"/>, 
    ///          this method returns 32.
    ///          If <paramref name="supportCheckingPid"/> is <see cref="ObdiiPid.Standard_PidSupportRange_20"/>,
    ///          this method returns 64.
    /// </summary>
    public static int GetPidSupportRangeUpperBound(byte supportCheckingPid)
        => supportCheckingPid == (byte)ObdiiPid.Standard_PidSupportRange_A0
            ? GetPidSupportRangeLowerBound(supportCheckingPid) + 212
            : GetPidSupportRangeLowerBound(supportCheckingPid) + 0x20 /*32*/ - 1;

    /// <summary>
    ///     E.g. if <paramref name="supportCheckingPid"/> is <see cref="ObdiiPid.Standard_PidSupportRange_00"/>, 
    ///          <see cref="GetPidSupportRangeUpperBound(byte)"/> will be 32.
    ///          If <paramref name="supportCheckingPid"/> is <see cref="ObdiiPid.Standard_PidSupportRange_20"/>,
    ///          <see cref="GetPidSupportRangeUpperBound(byte)"/> will be 64.
    ///          <remarks>
    ///            A call to this method is equivalent to a call to
    ///            <see cref="GetPidSupportRangeUpperBound(byte)"/>.
    ///          </remarks>
    /// </summary>
    public static int GetPidSupportRangeUpperBound(ObdiiPid supportCheckingPid)
        => GetPidSupportRangeUpperBound((byte)supportCheckingPid);

    #region Bit hack
    public override void InterpretRawResponseData(ReadOnlySpan<byte> response) 
    {
        // The response needs two leading bytes plus four bitmap bytes at indices 2 to 5. A shorter
        // response leaves Result unchanged, keeping any earlier value.
        if (response.Length < 6) // Validate minimum required size. Result header + 4.
        {
            // No valid response
            return;
        }
            
        // The first reported PID is one past the range PID: Standard_PidSupportRange_00 maps to 1
        // and Standard_PidSupportRange_20 maps to 33.
        int supportedPidRangeLowerbound = GetPidSupportRangeLowerBound(Pid);

        List<int> supportedPids = new List<int>();
        // Bits are read MSB first: bit 7 maps to pidLowerBound and bit 0 maps to pidLowerBound +
        // 7. For example, 0xBE with bound 1 yields PIDs 1, 3, 4, 5, 6 and 7.
        void AddIterativelyIfBitMatch(byte systemResponse, int pidLowerBound)
        {
            if ((systemResponse & 0b10000000) != 0)
            {
                supportedPids.Add(pidLowerBound + 0b0000_0000);
            }

            if ((systemResponse & 0b01000000) != 0)
            {
                supportedPids.Add(pidLowerBound + 0b0000_0001);
            }

            if ((systemResponse & 0b00100000) != 0)
            {
                supportedPids.Add(pidLowerBound + 0b0000_0010);
            }

            if ((systemResponse & 0b00010000) != 0)
            {
                supportedPids.Add(pidLowerBound + 0b0000_0011);
            }

            if ((systemResponse & 0b00001000) != 0)
            {
                supportedPids.Add(pidLowerBound + 0b0000_0100);
            }

            if ((systemResponse & 0b00000100) != 0)
            {
                supportedPids.Add(pidLowerBound + 0b0000_0101);
            }

            if ((systemResponse & 0b00000010) != 0)
            {
                supportedPids.Add(pidLowerBound + 0b0000_0110);
            }

            if ((systemResponse & 0b00000001) != 0)
            {
                supportedPids.Add(pidLowerBound + 0b0000_0111);
            }
        }

        // Each byte covers eight consecutive PIDs, so the four bytes cover lowerBound through
        // lowerBound + 31, e.g. 1 to 32. Because they are added in this order, the list is
        // ascending.
        AddIterativelyIfBitMatch(response[2], supportedPidRangeLowerbound + 0x00);
        AddIterativelyIfBitMatch(response[3], supportedPidRangeLowerbound + 0x08);
        AddIterativelyIfBitMatch(response[4], supportedPidRangeLowerbound + 0x10);
        AddIterativelyIfBitMatch(response[5], supportedPidRangeLowerbound + 0x18);

        // The cap is the numeric value of Standard_PidSupportRange_A0. Any decoded PID at or above
        // it is dropped.
        const int SupportedPidsBufferSize = (int)ObdiiPid.Standard_PidSupportRange_A0;
        
        // Iterating backwards keeps RemoveAt from shifting the indices that have not yet been
        // visited.
        for (int pidIndex = supportedPids.Count - 1; pidIndex >= 0; --pidIndex)
        {
            int currentPid = supportedPids[pidIndex];
                    
            if (currentPid < 0 || currentPid >= SupportedPidsBufferSize)
            {
                supportedPids.RemoveAt(pidIndex);
            }
        }

        // Result is replaced with a new list rather than appended to, so each response stands
        // alone.
        Result = supportedPids;
    }

    #endregion
    
    
    protected override void PerformManualCloningOperations(IObdiiPidLowerRequest newClone)
    {
        base.PerformManualCloningOperations(newClone);

        if (newClone is ObdiiPidsSupportedRequest castClone)
        {
            // The clone gets its own list, so changing one request's result does not affect the
            // other. A null result stays null.
            castClone.Result = Result == null ? null : Result.ToList();
        }
    }
}
