namespace MelnoZa.Common.Interfaces
{
   /// <summary>
   /// The interface for the sensorinput.
   /// </summary>
   public interface ISensorInput
   {
      /// <summary>
      /// Returns whether it is a x, y and z axis sensor
      /// </summary>
      bool ThreeAxis { get; }

      /// <summary>
      /// Gets whether the sensor is triaxial or not.
      /// </summary>
      bool TriAxial { get; }

      /// <summary>
      /// The sensor input's three axis type
      /// </summary>
      ThreeAxisType ThreeAxisType { get; set; }

      /// <summary>
      /// Gets or sets a specific calibration related value for sensors with different calibration options.
      /// </summary>
      double CalibrationValue { get; set; }

      /// <summary>
      /// Connect a ICP IEPE sensor?
      /// </summary>
      bool IsIepe { get; set; }
   }
}
