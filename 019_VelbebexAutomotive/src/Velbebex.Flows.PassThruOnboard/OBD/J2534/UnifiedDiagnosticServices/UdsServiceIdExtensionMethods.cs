/*
 * Extension method that tells whether a UDS request for a given service id carries a sub-function
 * byte. It gives callers one lookup instead of per-service checks when they build or read
 * requests.
 */
using Velbebex.VehicleCommunications.Protocols.Iso14229;

namespace Velbebex.Automotive.OBD.J2534.UnifiedDiagnosticServices
{
  public static class UdsServiceIdExtensionMethods
  {
    public static bool UsesSubFunctionByte(this UdsServiceId serviceId)
    {
      // Any service id not listed here, including values later added to UdsServiceId, falls to the
      // default arm and yields false. The explicit false arms give the same result as that
      // default.
      return serviceId switch
      {
        UdsServiceId.DiagnosticSessionControl => true,
        UdsServiceId.EcuReset => true,
        UdsServiceId.ReadDtcInformation => true,
        UdsServiceId.CommunicationControl => true,
        UdsServiceId.TesterPresent => true,
        UdsServiceId.ControlDtcSetting => true,
        UdsServiceId.SecurityAccess => true,
        UdsServiceId.ReadDataByIdentifier => false,
        UdsServiceId.InputOutputControlByIdentifier => false,
        UdsServiceId.DynamicallyDefineDataIdentifier => true,
        UdsServiceId.WriteDataByIdentifier => false,
        UdsServiceId.ReadMemoryByAddress => false,
        UdsServiceId.RoutineControl => true,
        UdsServiceId.WriteMemoryByAddress => false,
        _ => false
      };
    }
  }
}
