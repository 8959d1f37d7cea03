namespace MelnoZa.Common.WizardSteps
{
   public enum InterfaceSelection
   {
      None,
      SingleAxis,
      ThreeAxis,
      TriAxialAccelerometer,
      BncPlusMicrophone
   }
}
