/*
 * Lists locations within a vehicle.
 */
namespace MelnoZa.Common
{
   public enum LocationWithinVehicle
   {
      EngineCompartment,
      PassengerCompartment,
      AdvancedLocationsStart,
      /// <summary>
      /// Explicit 1000 here makes Body, Chassis and Suspension 1001, 1002 and 1003.
      /// </summary>
      Drivetrain = 1000,
      Body,
      Chassis,
      Suspension
   }
}
