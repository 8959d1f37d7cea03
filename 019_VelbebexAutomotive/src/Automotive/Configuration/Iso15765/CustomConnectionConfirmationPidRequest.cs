/*
 * Adds an Enabled switch to PidRequestWithBroadcastAddress. Both copying constructors let the base
 * copy its own members from the source and then take Enabled. SetsRequiredMembers tells the
 * compiler that they set every required member, so callers need no object initializer.
 */
using System.Diagnostics.CodeAnalysis;
using Velbebex.Automotive.Configuration.Iso15765.JsonSerializable;

namespace Velbebex.Automotive.Configuration.Iso15765;

public class CustomConnectionConfirmationPidRequest : PidRequestWithBroadcastAddress
{
    private Boolean _enabled;

    public CustomConnectionConfirmationPidRequest()
    {
    }

    [SetsRequiredMembers]
    public CustomConnectionConfirmationPidRequest(CustomConnectionConfirmationPidRequest source) : base(source)
    {
        Enabled = source.Enabled;
    }


    [SetsRequiredMembers]
    public CustomConnectionConfirmationPidRequest(JsonSerializable.CustomConnectionConfirmationPidRequest source)
        : base(source)
    {
        Enabled = source.Enabled;
    }

    public Boolean Enabled
    {
        get { return _enabled; }
        set { _enabled = value; }
    }
}
