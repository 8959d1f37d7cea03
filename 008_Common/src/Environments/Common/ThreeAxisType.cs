namespace MelnoZa.Common.Interfaces
{
   /// <summary>
   /// How a three axis sensor is connected to the scope.
   /// </summary>
   public enum ThreeAxisType
   {
      /// <summary>
      /// Not a three axis sensor.
      /// </summary>
      NotApplicable,
      /// <summary>
      /// Each axis uses its own scope channel.
      /// </summary>
      OneScopeChannelPerAxis,
      /// <summary>
      /// All axes share a single multiplexed scope channel.
      /// </summary>
      SingleMultiplexedScopeChannel
   }
}
