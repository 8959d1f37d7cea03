namespace MelnoZa.Common.Interfaces
{
   /// <summary>
   /// The interface for the calibrationcalculation.
   /// </summary>
   public interface ICalibrationCalculation
   {
      /// <summary>
      /// Gets the calibration value.
      /// </summary>
      /// <param name="interface">The interface.</param>
      /// <param name="sensorInput">The sensor input.</param>
      double GetCalibrationValue(IInterface @interface, ISensorInput sensorInput);
   }
}
