/*
 * Tracks which PIDs the vehicle reports as supported, finding them step by step with "PIDs
 * supported" requests. Every status starts Unknown except PID 0x00, which is marked Supports so
 * that the first request is sent. _iFailedResponseThreshold holds the support-checking PID to
 * query next. Each successful reply marks that PID's whole range DoesntSupport and then sets the
 * declared PIDs to Supports, and the checking PID advances. Repeated failures make it jump ahead
 * instead.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Velbebex.Automotive.OBD.Commands;

namespace Velbebex.Automotive.OBD;

public class PidSupport
{
    private readonly PidSupportStatus[] _pidSupportList = new PidSupportStatus[IntTable.bai(10)];
    private int _iFailedResponseCount;
    private int _iFailedResponseThreshold;

    public PidSupport() => Reset();

    /// <summary>
    /// Checks are complete when the next checking PID is past IntTable.bai(81), or when the
    /// previous reply did not mark it Supports. After Reset it is 0x00 and marked Supports, so
    /// checks are not complete.
    /// </summary>
    public bool AllPidSupportChecksAreComplete => _iFailedResponseThreshold > IntTable.bai(81) || 
        GetPidSupportStatus(pid: _iFailedResponseThreshold) != PidSupportStatus.Supports;

    public void Reset()
    {
        // Only indices 0 through IntTable.bai(51) inclusive are reset. Reset also returns the
        // checking PID and failure count to zero.
        for (int count = 0; count <= IntTable.bai(51); count++)
        {
            _pidSupportList[count] = PidSupportStatus.Unknown;
        }

        // Without this, TryCheckSupportForPid would never send the first request.
        _pidSupportList[0x00] = PidSupportStatus.Supports;

        _iFailedResponseThreshold = 0x00;
        _iFailedResponseCount = 0x00;
    }

    public bool CheckSupportForMorePids(ObdiiVehicleCommunicationInterface vci)
    {
        if (AllPidSupportChecksAreComplete)
        {
            return false;
        }

        // The cast through byte keeps only the low 8 bits of the current checking PID.
        if (TryCheckSupportForPid(vci: vci, pid: (ObdiiPid)(byte)_iFailedResponseThreshold))
        {
            _iFailedResponseThreshold += IntTable.bai(54);
            _iFailedResponseCount = 0x00;

            // When the new checking PID is unsupported or out of range, every PID still Unknown
            // becomes DoesntSupport.
            if (AllPidSupportChecksAreComplete)
            {
                SetUndefinedPidsRangeToDoesntSupport();
            }

            return true;
        }

        // After IntTable.bai(14) consecutive failures, the checking PID is moved to
        // IntTable.bai(82), so discovery moves on instead of retrying the same PID.
        _iFailedResponseCount++;

        if (_iFailedResponseCount >= IntTable.bai(14))
        {
            IncrementRangeOfPidsToCheck();
            _iFailedResponseCount = 0x00;
        }

        return false;
    }

    /// <summary>
    /// Once discovery is complete, a connection test re-sends the 0x00 check. Until then, the test
    /// doubles as the next discovery step.
    /// </summary>
    public bool TestVehicleConnectionViaPidSupportRequest(ObdiiVehicleCommunicationInterface vci) => AllPidSupportChecksAreComplete
        ? TryCheckSupportForPid(vci: vci, pid: 0x00)
        : CheckSupportForMorePids(vci: vci);

    public PidSupportStatus GetPidSupportStatus(int pid)
    {
        // PIDs outside 0 to IntTable.bai(51) are reported as DoesntSupport rather than throwing.
        return pid < 0 || pid > IntTable.bai(51) ? PidSupportStatus.DoesntSupport : _pidSupportList[pid];
    }

    public PidSupportStatus GetPidSupportStatus(ObdiiPid pid) => GetPidSupportStatus(pid: (int)(byte)pid);

    public List<int> GetSupportedPids()
    {
        var supportedPids = new List<int>();

        // Scans the whole array, including any indices beyond the range that Reset sets.
        for (int index = 0; index < _pidSupportList.Length; index++)
        {
            if (_pidSupportList[index] == PidSupportStatus.Supports)
            {
                supportedPids.Add(item: index);
            }
        }

        return supportedPids;
    }

    public List<string> GetSupportedPidsAsHex()
    {
        var supportedPids = new List<string>();

        foreach (int pid in this.GetSupportedPids())
        {
            // "X2" gives two uppercase hex digits; for example, 12 becomes "0C".
            supportedPids.Add(item: pid.ToString(format: "X2", provider: CultureInfo.InvariantCulture));
        }

        return supportedPids;
    }

    public string GetSupportedPidsAsString()
    {
        List<string> pidsAsHexValues = this.GetSupportedPidsAsHex();
        StringBuilder builder;
        string pidAsHexValue;

        builder = new StringBuilder();

        for (int currentIndex = 0; currentIndex < pidsAsHexValues.Count; currentIndex++)
        {
            // The separator character from IntTable.bai(54) goes between entries only, never
            // before the first.
            if (currentIndex != 0)
            {
                builder.Append(value: (char)IntTable.bai(54));
            }

            pidAsHexValue = pidsAsHexValues[currentIndex];

            builder.Append(value: pidAsHexValue);
        }

        return builder.ToString();
    }

    private void SetUndefinedPidsRangeToDoesntSupport()
    {
        for (int count = 00; count <= IntTable.bai(51); count++)
        {
            if (_pidSupportList[count] == PidSupportStatus.Unknown)
            {
                _pidSupportList[count] = PidSupportStatus.DoesntSupport;
            }
        }
    }

    private void IncrementRangeOfPidsToCheck()
    {
        _iFailedResponseThreshold = IntTable.bai(82);
    }

    private bool TryCheckSupportForPid(ObdiiVehicleCommunicationInterface vci, ObdiiPid pid)
    {
        if (!ObdiiPidsSupportedRequest.PidIsASupportCheckingPid(pid: pid))
        {
            // Only PIDs that ObdiiPidsSupportedRequest accepts as support-checking PIDs are
            // allowed here.
            throw new System.ArgumentException(message: "Pid value is improper.", paramName: nameof(pid));
        }

        // A request is sent only when the checking PID itself is marked Supports. Otherwise the
        // method returns false without contacting the vehicle.
        if (GetPidSupportStatus(pid: pid) == PidSupportStatus.Supports)
        {
            var request = new ObdiiPidsSupportedRequest(pid: pid);
            
            // Calls SendPidRequest directly, so PidRequest's failure counting does not apply to
            // discovery.
            var response = vci.SendPidRequest(request: request);

            // A response shorter than IntTable.bai(15) bytes is treated the same as no response.
            if (response is not null && response.Length >= IntTable.bai(15))
            {
                request.InterpretRawResponseData(response: response);

                int pidSupportRangeLowerBound = ObdiiPidsSupportedRequest.GetPidSupportRangeLowerBound(supportCheckingPid: pid);
                int pidSupportRangeUpperBound = ObdiiPidsSupportedRequest.GetPidSupportRangeUpperBound(supportCheckingPid: pid);

                // Because the range is cleared first, any PID the reply does not declare ends up
                // as DoesntSupport. If the next checking PID is not declared, discovery ends
                // there.
                for (int count = pidSupportRangeLowerBound; 
                    count <= pidSupportRangeUpperBound; 
                    count++)
                {
                    _pidSupportList[count] = PidSupportStatus.DoesntSupport;
                }

                if (request.Result is not null)
                {
                    foreach (int declaredSupportedPid in request.Result)
                    {
                        _pidSupportList[declaredSupportedPid] = PidSupportStatus.Supports;
                    }
                }

                return true;
            }
        }

        return false;
    }
}
