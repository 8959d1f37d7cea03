/*
 * Reads fields from a raw received J1939 message buffer at fixed offsets. The layout is a
 * four-byte timestamp, an echo flag byte only when echo mode is on, a three-byte group number, a
 * byte whose top bit marks a broadcast announcement, the source and destination addresses, and
 * then the payload. Echo mode shifts every field after the timestamp by one byte. The getters
 * return null when a field cannot be read, and GetCommonMessageFieldsAreValid calls them in turn,
 * so a message passes only if every field can be read.
 */
using System;

namespace Velbebex.VehicleCommunications.Rp1210.J1939Messages.Received
{
  public static class RawJ1939MessageTools
  {
    /// <summary>
    /// Returns false at the first getter that yields null. All of them must succeed, so the order
    /// only decides which check fails first.
    /// </summary>
    public static bool GetCommonMessageFieldsAreValid( byte[] rawMessageData, int numberOfBytesUsedInMessageData, bool echoModeOn )
    {
      // A used count larger than the buffer is rejected before any field is read.
      if( rawMessageData.Length < numberOfBytesUsedInMessageData )
      {
        return false;
      }

      if( GetIsEchoedMessage( rawMessageData, numberOfBytesUsedInMessageData, echoModeOn ) == null )
      {
        return false;
      }

      if( GetSentAsBroadcastAnnouncementMessage( rawMessageData, numberOfBytesUsedInMessageData, echoModeOn ) == null )
      {
        return false;
      }

      if( GetSourceAddress( rawMessageData, numberOfBytesUsedInMessageData, echoModeOn ) == null )
      {
        return false;
      }

      if( GetDestinationAddress( rawMessageData, numberOfBytesUsedInMessageData, echoModeOn ) == null )
      {
        return false;
      }

      // This check requires at least 11 used bytes, or 12 with echo. That also covers every offset
      // checked before it.
      if( GetMessageStartIndex( rawMessageData, numberOfBytesUsedInMessageData, echoModeOn ) == null )
      {
        return false;
      }

      if( GetMessageLength( rawMessageData, numberOfBytesUsedInMessageData, echoModeOn ) == null )
      {
        return false;
      }

      if( GetParameterGroupNumber( rawMessageData, numberOfBytesUsedInMessageData, echoModeOn ) == null )
      {
        return false;
      }

      if( GetTimestamp( rawMessageData, numberOfBytesUsedInMessageData ) == null )
      {
        return false;
      }

      return true;
    }

    public static byte[] GetTimestamp( byte[] rawMessageData, int numberOfBytesUsedInMessageData )
    {
      // Only the array length is checked, not the used byte count. The first four bytes are
      // returned even when fewer are marked used.
      if( rawMessageData.Length < 4 )
      {
        return null;
      }

      var returnValue = new byte[ 4 ];

      Array.Copy( rawMessageData, 0, returnValue, 0, 4 );

      return returnValue;
    }

    public static bool? GetIsEchoedMessage( byte[] rawMessageData, int numberOfBytesUsedInMessageData, bool echoModeOn )
    {
      if( echoModeOn )
      {
        if( numberOfBytesUsedInMessageData < 5 || rawMessageData.Length < 5 )
        {
          return null;
        }

        var echoByte = rawMessageData[ 4 ];

        // Only 0 and 1 are accepted, and any other echo byte makes the message invalid.
        if( echoByte == 1 )
        {
          return true;
        }

        if( echoByte == 0 )
        {
          return false;
        }

        return null;
      }

      // Without echo mode there is no echo byte, so every message counts as not echoed.
      return false;
    }

    public static int? GetParameterGroupNumber( byte[] rawMessageData, int numberOfBytesUsedInMessageData, bool echoModeOn )
    {
      // The group number's three bytes end at index 6, or at index 7 with echo.
      var lastParameterGroupNumberByteIndex = ( echoModeOn ? 5 : 4 ) + 2;

      if( lastParameterGroupNumberByteIndex >= numberOfBytesUsedInMessageData )
      {
        return null;
      }

      if( lastParameterGroupNumberByteIndex >= rawMessageData.Length )
      {
        return null;
      }

      // Assembles the value from the highest byte down, so bytes 4–6 holding F1, FE, 00 give
      // 0x00FEF1.
      var index = lastParameterGroupNumberByteIndex;
      var value = rawMessageData[ index ] << 8;
      index -= 1;
      var value2 = ( value | rawMessageData[ index ] ) << 8;
      index -= 1;
      return value2 | rawMessageData[ index ];
    }

    public static bool? GetSentAsBroadcastAnnouncementMessage( byte[] rawMessageData, int numberOfBytesUsedInMessageData, bool echoModeOn )
    {
      var howPriorityIndex = echoModeOn ? 8 : 7;

      if( howPriorityIndex >= rawMessageData.Length )
      {
        return null;
      }

      if( howPriorityIndex >= numberOfBytesUsedInMessageData )
      {
        return null;
      }

      // Only the top bit of this byte is tested, and its other bits are ignored here.
      return ( rawMessageData[ howPriorityIndex ] & 0x80 ) == 0x80;
    }

    public static int? GetSourceAddress( byte[] rawMessageData, int numberOfBytesUsedInMessageData, bool echoModeOn )
    {
      var sourceAddressIndex = echoModeOn ? 9 : 8;

      if( sourceAddressIndex >= numberOfBytesUsedInMessageData )
      {
        return null;
      }

      if( sourceAddressIndex >= rawMessageData.Length )
      {
        return null;
      }

      return rawMessageData[ sourceAddressIndex ];
    }

    public static int? GetDestinationAddress( byte[] rawMessageData, int numberOfBytesUsedInMessageData, bool echoModeOn )
    {
      var destinationAddressIndex = echoModeOn ? 10 : 9;

      if( destinationAddressIndex >= numberOfBytesUsedInMessageData )
      {
        return null;
      }

      if( destinationAddressIndex >= rawMessageData.Length )
      {
        return null;
      }

      return rawMessageData[ destinationAddressIndex ];
    }

    public static int? GetMessageLength( byte[] rawMessageData, int numberOfBytesUsedInMessageData, bool echoModeOn )
    {
      var nullable = GetMessageStartIndex( rawMessageData, numberOfBytesUsedInMessageData, echoModeOn );

      if( nullable != null )
      {
        var startIndex = (int)nullable;
        // The payload runs from the start index to the end of the used bytes. With 14 used bytes
        // and no echo, that is 4 bytes at indexes 10–13.
        var messageLength = numberOfBytesUsedInMessageData - startIndex;

        // The last payload byte must also lie inside the array.
        if( startIndex + messageLength - 1 >= rawMessageData.Length )
        {
          return null;
        }

        return messageLength;
      }

      return null;
    }

    public static int? GetMessageStartIndex( byte[] rawMessageData, int numberOfBytesUsedInMessageData, bool echoModeOn )
    {
      // The payload starts right after the destination address. The index must be below the used
      // count, so a message needs at least one payload byte.
      var startIndex = echoModeOn ? 11 : 10;

      if( startIndex >= numberOfBytesUsedInMessageData )
      {
        return null;
      }

      if( startIndex >= rawMessageData.Length )
      {
        return null;
      }

      return startIndex;
    }
  }
}
