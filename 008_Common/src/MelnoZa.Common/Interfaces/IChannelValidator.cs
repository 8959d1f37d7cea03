namespace MelnoZa.Common.Interfaces
{
   /// <summary>
   /// Validates whether a channel is a valid channel or not.
   /// </summary>
   public interface IChannelValidator
   {
      /// <summary>
      /// Determines whether channel tag represents a valid channel.
      /// </summary>
      /// <param name="channelTag">The channel tag to check.</param>
      /// <returns>true if the specified channel tag is a valid channel; otherwise, false.</returns>
      bool IsValidChannel(ChannelTag channelTag);
   }
}
