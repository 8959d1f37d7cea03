/*
 * Builds a seven-byte J1939 filter frame. Byte 0 is a bit mask naming which of the optional fields
 * are set, and fields left unset stay zero.
 */
namespace Velbebex.VehicleCommunications.Rp1210
{
  public class J1939FilterParameters
  {
    public int? ParameterGroupNumber { get; set; }
    public int? SourceAddress { get; set; }
    public int? DestinationAddress { get; set; }

    public byte[] GetJ1939FilterFrame()
    {
      // Byte 4 is never written, so it is always zero.
      var returnValue = new byte[ 7 ];
      var frameLengthFieldContents = 0;

      if( ParameterGroupNumber != null )
      {
        frameLengthFieldContents |= 0x01;
        // The group number is stored low byte first, so 0xFEF1 gives bytes 1–3 of F1, FE, 00. Bits
        // above 23 are dropped.
        returnValue[ 1 ] = (byte)( ParameterGroupNumber & 0x000000FF );
        returnValue[ 2 ] = (byte)( ( ParameterGroupNumber & 0x0000FF00 ) >> 8 );
        returnValue[ 3 ] = (byte)( ( ParameterGroupNumber & 0x00FF0000 ) >> 16 );
      }

      if( SourceAddress != null )
      {
        frameLengthFieldContents |= 0x04;
        returnValue[ 5 ] = (byte)SourceAddress;
      }

      if( DestinationAddress != null )
      {
        frameLengthFieldContents |= 0x08;
        returnValue[ 6 ] = (byte)DestinationAddress;
      }

      returnValue[ 0 ] = (byte)frameLengthFieldContents;

      return returnValue;
    }
  }
}
