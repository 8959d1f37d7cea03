using System;

namespace Velbebex.Automotive.VehicleTypeDefinitions.UnifiedDiagnosticServices;

[Flags]
public enum WhenToSendDidRequest
{
    Never = 0,
    Periodically = 1 << 0,
    ToConfirmVehicleConnection = 1 << 1,
    WhenRequired = 1 << 2
}
