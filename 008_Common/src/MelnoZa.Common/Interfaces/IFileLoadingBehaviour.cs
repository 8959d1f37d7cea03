namespace MelnoZa.Common.Interfaces
{
   /// <summary>
   /// Customization of file loading behaviour.
   /// </summary>
   public interface IFileLoadingBehaviour
   {
      /// <summary>
      /// Gets or sets whether a <c>Tach</c> channel can be freed up to have an additional
      /// measurement channel committed to connect to the tachometer probe.
      /// </summary>
      bool CanFreeUpTachChannel { get; set; }

      /// <summary>
      /// Gets or sets the analyser frequency limit used by SharedData.
      /// </summary>
      int? AnalyserFrequencyLimit { get; set; }

      /// <summary>
      /// What is to be checked in the file loading behaviour in this instance, if
      /// there are less than 3 channels.
      /// </summary>
      ILessThan3ChannelBehaviour LessThan3ChannelBehaviour { get; }
   }

   /// <summary>
   /// What to do if there are less than 3 channels.
   /// </summary>
   public interface ILessThan3ChannelBehaviour
   {
      /// <summary>
      /// Is to validate a 3 axis accelerometer?
      /// </summary>
      bool ValidateZAxis { get; }

      /// <summary>
      /// <c>true</c>, if less than 3 channels, should revert to a 4 channel device; otherwise, <c>false</c>.
      /// </summary>
      bool RevertToFourChannelDevice { get; }

   }
}
