/*
 * Contract for an OBD-II mode request that names its test mode, checks a response list and
 * interprets raw response bytes.
 */
using System;
using System.Collections.Generic;

namespace Velbebex.Automotive.OBD.Commands;

public interface IObdiiModeLowerRequest
{
    ObdiiMode TestMode { get; }

    void InterpretRawResponseData(
        ReadOnlySpan<byte> response);

    bool ValidateResponse(
        List<byte> response);
}
