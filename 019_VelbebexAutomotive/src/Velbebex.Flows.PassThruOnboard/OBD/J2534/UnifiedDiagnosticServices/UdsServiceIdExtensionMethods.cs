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
        UdsServiceId.EcuReset => true,
        UdsServiceId.ReadDtcInformation => true,
        UdsServiceId.CommunicationControl => true,
        UdsServiceId.TesterPresent => true,
        UdsServiceId.ControlDtcSetting => true,
        UdsServiceId.SecurityAccess => true,
        UdsServiceId.ReadDataByIdentifier => true,
        UdsServiceId.InputOutputControlByIdentifier => true,
        UdsServiceId.DynamicallyDefineDataIdentifier => true,
        UdsServiceId.WriteDataByIdentifier => true,
        UdsServiceId.ReadMemoryByAddress => true,
        UdsServiceId.RoutineControl => true,
        UdsServiceId.WriteMemoryByAddress => true,
        _ => false
      };
    }
  }
}
