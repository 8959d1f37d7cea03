namespace Velbebex.Automotive.OBD.ELM327
{
    /// <summary>Settings of the serial ports ELM327 adapters are searched on.</summary>
    internal static class Constants
    {
        internal static class ELM327Ports
        {
            /// <summary>A port name ending with this character lets the search go on with the port named without it.</summary>
            internal const string SwitchToNextDiscoverableSerialPort = "+";
        }
    }

    /// <summary>Time limits of the requests to an ELM327 adapter.</summary>
    internal static class VehicleConstants
    {
        /// <summary>Milliseconds an adapter has to answer a request.</summary>
        internal const int InitialRequestTimeout = 2000;
    }
}

/// <summary>The AT commands of an ELM327 adapter.</summary>
internal static class ELM327Constants
{
    /// <summary>Identifies the adapter ("ELM327 v1.5").</summary>
    internal const string IGNITION_STATUS1 = "ATI";
}
