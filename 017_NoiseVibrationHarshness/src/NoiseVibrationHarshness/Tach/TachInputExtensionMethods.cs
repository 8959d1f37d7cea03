/*
 * Classifies tach input types by whether their samples come through the vehicle communication
 * interface; only the OBDII and UDS wideband sample types do.
 */
namespace NoiseVibrationHarshness.Tach;

public static class TachInputExtensionMethods
{
   public static bool UsesVehicleCommunicationInterface( this TachInputType value ) =>
      value == TachInputType.OBDIIWidebandSamples ||
      value == TachInputType.UDSWidebandSamples;

   public static bool DoesNotUseVehicleCommunicationInterface( this TachInputType value ) =>
      value.UsesVehicleCommunicationInterface() == false;
}
