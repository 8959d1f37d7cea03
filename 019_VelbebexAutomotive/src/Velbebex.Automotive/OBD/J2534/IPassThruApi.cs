/*
 * Exposes the functions of a J2534 pass-thru library as delegate properties. Their types come from
 * PassThruDelegates, which is imported with using static so no prefix is needed. Load takes the
 * library path and returns a bool for success, and GetLastError returns text. The Ioctl call is
 * offered through five properties of different delegate types.
 */
using static Velbebex.Automotive.OBD.J2534.PassThruDelegates;
using System;

namespace Velbebex.Automotive.OBD.J2534;

public interface IPassThruApi : IDisposable
{
    string Name { get; }

    PassThruReadVersion GetVersion { get; }

    PassThruOpen Open { get; }

    PassThruClose Close { get; }

    PassThruConnect Connect { get; }

    PassThruDisconnect Disconnect { get; }

    PassThruStartMsgFilter StartMsgFilter { get; }

    PassThruStartMsgFilter_2 StartMsgFilter2 { get; }

    PassThruStopMsgFilter StopMsgFilter { get; }

    PassThruWriteMsgs WriteMsgs { get; }

    PassThruReadMsgs ReadMsgs { get; }

    PassThruIoctl Ioctl { get; }

    PassThruIoctl_uint IoctlUint { get; }

    PassThruIoctl_intPtr IoctlIntPtr { get; }

    PassThruIoctl_msg IoctlMsg { get; }

    PassThruIoctl_sconfig IoctlSCfg { get; }

    bool Load(
        string pathToLibrary);

    string GetLastError();
}
