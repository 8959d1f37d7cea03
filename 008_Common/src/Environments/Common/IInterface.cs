namespace MelnoZa.Common.Interfaces
{
   /// <summary>
   /// The interface for the interface.
   /// </summary>
   public interface IInterface
   {
      /// <summary>
      /// The number of outputs on the hardware device. This count by design includes
      /// the tachometer input.
      /// </summary>
      int HardwareOutputCount { get; set; }
   }
}
