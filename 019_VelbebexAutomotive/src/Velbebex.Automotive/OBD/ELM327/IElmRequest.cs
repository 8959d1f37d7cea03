/*
 * ELM327 request that holds the text to send in Tx and has ParseRx, which takes the received
 * strings and returns a bool.
 */
namespace Velbebex.Automotive.OBD.ELM327;

public interface IElmRequest
{
    string Tx { get; }

    bool ParseRx(string[] rx);
}
