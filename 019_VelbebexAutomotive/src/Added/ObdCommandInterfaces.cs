using System.Collections.Generic;

namespace Velbebex.Automotive.OBD.Commands
{
    /// <summary>An OBD command that takes parameters of the connection (such as the protocol) before it is sent.</summary>
    public interface IObdCommand
    {
        void SetParameters(object[] objects);
    }

    /// <summary>A request whose raw response an interface rewrites before the command interprets it.</summary>
    public interface IVinReadable
    {
        List<byte> ModifyResponse(List<byte> response);
    }
}
