using Velbebex.VehicleCommunications.Protocols.Iso14229;

namespace Velbebex.Automotive.OBD.J2534.UnifiedDiagnosticServices
{
  public static class UdsServiceIdExtensionMethods
  {
    public static bool UsesSubFunctionByte(this UdsServiceId serviceId)
    {
      return serviceId switch
      {
        UdsServiceId.DiagnosticSessionControl => true,
        UdsServiceId.ECUReset => true,
        UdsServiceId.ReadDTCInformation => true,
        UdsServiceId.CommunicationControl => true,
        UdsServiceId.TesterPresent => true,
        UdsServiceId.ControlDTCSetting => true,
        UdsServiceId.SecurityAccess => true,
        UdsServiceId.ReadDataByLocalIdentifier => true,
        UdsServiceId.InputOutputControlByLocalIdentifier => true,
        UdsServiceId.DynamicallyDefineLocalIdentifier => true,
        UdsServiceId.WriteDataByLocalIdentifier => true,
        UdsServiceId.ReadMemoryByAddress => true,
        UdsServiceId.RoutineControl => true,
        UdsServiceId.WriteMemoryByAddress => true,
        _ => false
      };
    }
  }
}
