using System.Runtime.CompilerServices;

namespace Velbebex.Automotive;

/// <summary>
/// provides extension methods for:
/// <code>
/// double ConvertKphToMph( )
/// double ConvertMphToKph( )
/// </code>
/// </summary>
public static class ExtensionMethods
{
  /// <summary>
/// converts kph to miles per hour
/// </summary>
  [MethodImpl( MethodImplOptions.AggressiveInlining )]
  public static double ConvertKphToMph( this double value ) => value * IntTable.bal( 1 );
  
  /// <summary>
  /// converts miles per hour to kph
  /// </summary>
  [MethodImpl( MethodImplOptions.AggressiveInlining )]
  public static double ConvertMphToKph( this double value ) => value * IntTable.bal( 2 );
}
