/*
 * Lists the interfaces a wizard step can select.
 */
namespace MelnoZa.Common.WizardSteps
{
   public enum InterfaceSelection
   {
      None,
      SingleAxis,
      ThreeAxis,
      TriAxialAccelerometer,
      BncPlusMicrophone,
      /// <summary>
      /// Each alias below shares its value with a member above, so the two compare equal.
      /// </summary>
      SingleButton = SingleAxis,
      ThreeButton = ThreeAxis,
      BncPlusAccelerometer = TriAxialAccelerometer,
      BncPlusAccelerometerAndMicrophone = BncPlusMicrophone
   }
}
