using System;
using System.Globalization;
using System.Linq;
using QuavoRix;
using Velbebex.Automotive.OBD.J2534;
using Velbebex.Common;
using Velbebex.VehicleCommunications.Rp1210.J1939Messages.Received;

/// <summary>
/// writes the data of pass-thru and J1939 messages to the trace
/// </summary>
internal static class MessageTracing
{
  private const ByteLogPrefix PassThruDataPrefix = ( ByteLogPrefix )3;

  private const ByteLogPrefix J1939DataPrefix = ( ByteLogPrefix )1;

  /// <summary>
  /// writes the data of the messages to the trace.
  /// </summary>
  public static void TraceMessageData( PassThruMessage[] value, PassThruError error )
  {
    // An empty array also passes this check, so the error description is traced instead of any
    // bytes.
    if ( value.All( item => item.DataSize == 0 ) )
    {
      Tracer.WriteVerbose( StringTable.Lookup( 4364 ) + EnumTools.GetDescription( error ), "", true, false );
      return;
    }

    foreach ( var message in value.Where( item => item.DataSize > 0 ) )
    {
      // Only the first DataSize bytes of each message's buffer are written.
      Tracer.WriteBytes( message.Data.AsSpan( ).Slice( 0, ( int )message.DataSize ), PassThruDataPrefix, null );
    }
  }
  
  
  /// <summary>
  /// writes a J1939 message's data
  /// </summary>
  public static void TraceJ1939Message( ReceivedJ1939Message? value )
  {
    // A null message writes nothing to the trace.
    if ( value is null )
      return;
    
    Tracer.WriteBytes( ( ReadOnlySpan<byte> )value.RawMessageData, J1939DataPrefix, string.Format( CultureInfo.InvariantCulture, StringTable.Lookup( 5095 ), value.FullName ) );
  }
}
