/*
 * Carries one received J1939 message as event data, fixed when the arguments are constructed.
 */
using Velbebex.VehicleCommunications.Rp1210.J1939Messages.Received;
using System;

namespace Velbebex.Automotive.RP1210;

public class J1939MessageUpdateEventArgs : EventArgs
{
    private readonly ReceivedJ1939Message m_message;

    public J1939MessageUpdateEventArgs(ReceivedJ1939Message message)
    {
        m_message = message;
    }

    public ReceivedJ1939Message Message => m_message;
}
