/*
 * Request that sends an ignition status command and takes the last reply line as its result.
 */
using System;
using Velbebex.Automotive.OBD.ELM327;

internal sealed class ElmStringRequest : IElmOutputRequest<string>, IElmRequest
{
    public string Tx { get; private set; }
    public string Result { get; private set; }

    public ElmStringRequest()
    {
        Tx = ELM327Constants.IGNITION_STATUS1;
    }

    public bool ParseRx(string[] rx)
    {
        // A null reply fails without touching Result.
        if (rx == null) return false;
        Result = rx[rx.Length-1];

        return (!String.IsNullOrEmpty(Result));
    }
}
