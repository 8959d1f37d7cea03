using System.Collections.Generic;
using System.Linq;
using MelnoZa.Common;
using Velbebex.Devices;
using Velbebex.Interfaces.DalDefinitions;

namespace PropshaftBalancing.Wizard;

public partial class BalanceSetupWizard
{
    /// <summary>True when the scope reports the BNC+ accelerometer adaptor on one of <paramref name="channels"/>.</summary>
    private bool IsAccelerometerAdaptorConnected(IEnumerable<ScopeChannelIndex> channels)
    {
        var statuses = _controller?.Converter?.GetChannelProbeStatuses();
        return statuses is not null && channels.Any(channel => (int)channel >= 0 && (int)channel < statuses.Length
            && statuses[(int)channel] is { IsConnected: true } status && status.ProbeName == VelbebexConnectProbe.qdIepeBnc);
    }
}
