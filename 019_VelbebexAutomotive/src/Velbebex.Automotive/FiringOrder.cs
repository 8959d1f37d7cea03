using System;
using System.Globalization;
using System.IO;
using System.Text;
using Velbebex.Automotive.Properties;

namespace Velbebex.Automotive;

/// <summary>
/// constructs the order by which cylinders are fired
/// </summary>
public class FiringOrder
{
  private static readonly FiringOrder? inlineThreeCylinderOrder;
  
  private static readonly FiringOrder? threeCylinderAltOrder;

  private static readonly FiringOrder? inlineFourCylinderOrder;

  private static readonly FiringOrder? flatFourCylinderOrder;

  private static readonly FiringOrder? inlineFiveCylinderOrder;

  private static readonly FiringOrder? inlineSixCylinderOrder;

  private static readonly FiringOrder? vSixCylinderOrder;

  private static readonly FiringOrder? inlineEightCylinderOrder;

  private static readonly FiringOrder? vEightCylinderOrder;

  private static readonly FiringOrder? vTenCylinderOrderA;

  private static readonly FiringOrder? vTenCylinderOrderB;

  private static readonly FiringOrder? v12CylinderOrder;

  private readonly int[] cylinders;

  private int[]? positions;

  /// <summary>
  /// The tables are stored zero-based after the array constructor shifts them. The count
  /// constructor clones from them, so they are always set once the type is initialised.
  /// </summary>
  static FiringOrder( )
  {
    inlineThreeCylinderOrder = new FiringOrder( new[] { 1, 2, 3 } );
    threeCylinderAltOrder = new FiringOrder( new[] { 1, 3, 2 } );
    inlineFourCylinderOrder = new FiringOrder( new[] { 1, 3, 4, 2 } );
    flatFourCylinderOrder = new FiringOrder( new[] { 1, 4, 3, 2 } );
    inlineFiveCylinderOrder = new FiringOrder( new[] { 1, 2, 4, 5, 3 } );
    inlineSixCylinderOrder = new FiringOrder( new[] { 1, 5, 3, 6, 2, 4 } );
    vSixCylinderOrder = new FiringOrder( new[] { 1, 6, 3, 5, 2, 4 } );
    inlineEightCylinderOrder = new FiringOrder( new[] { 1, 6, 2, 5, 8, 3, 7, 4 } );
    vEightCylinderOrder = new FiringOrder( new[] { 1, 5, 4, 8, 7, 2, 6, 3 } );
    vTenCylinderOrderA = new FiringOrder( new[] { 1, 10, 9, 4, 3, 6, 5, 8, 7, 2 } );
    vTenCylinderOrderB = new FiringOrder( new[] { 1, 6, 5, 10, 2, 7, 3, 8, 4, 9 } );
    v12CylinderOrder = new FiringOrder( new[] { 1, 7, 5, 11, 3, 9, 6, 12, 2, 8, 4, 10 } );
  }

  /// <summary>
/// constructs the firing order for the engine
/// </summary>
/// <param name="order">the cylinders in the order in which they are fired, numbered from 0 or from 1</param>
public FiringOrder( int[] order )
  {
    // A clone is taken, so later changes to the caller's array do not affect this order.
    cylinders = ( int[] )order.Clone( );
    
    var sorted = new int[cylinders.Length];
    
    Array.Copy( cylinders, sorted, cylinders.Length );
    
    Array.Sort( sorted );
    
    // -1 means 0 would sort to the front, so every value is above 0 and the order is taken as
    // one-based. For example, {1,3,4,2} becomes {0,2,3,1}. A value below 0 gives another negative
    // result, so nothing is shifted and Validate rejects it.
    if ( Array.BinarySearch( sorted, 0 ) == -1 )
    {
      for ( int i = 0; i < cylinders.Length; i += 1 )
      {
        cylinders[i]--;
      }
    }
    
    // Validate must run before BuildPositions, because BuildPositions uses each value as an index
    // into positions.
    Validate( );
    BuildPositions( );
  }
  
  /// <summary>
/// constructs the firing order for the engine
/// </summary>
/// <param name="cylinderCount">the number of cylinders on the engine. Three to six cylinders use the common inline order; otherwise the cylinders are fired in numerical order.</param>
public FiringOrder( int cylinderCount )
  {
    // Counts 3 to 6 copy the inline tables. Every other count fires 0 to n−1 in turn. A count of 0
    // fails Validate, and a negative count fails the array allocation.
    switch ( cylinderCount - 3 )
    {
      case 0:
        cylinders = ( int[] )InlineThreeCylinderOrder!.cylinders.Clone( );
        break;
      case 1:
        cylinders = ( int[] )InlineFourCylinderOrder!.cylinders.Clone( );
        break;
      case 2:
        cylinders = ( int[] )InlineFiveCylinderOrder!.cylinders.Clone( );
        break;
      case 3:
        cylinders = ( int[] )InlineSixCylinderOrder!.cylinders.Clone( );
        break;
      default:
        cylinders = new int[cylinderCount];
        for ( int i = 0; i < cylinders.Length; i += 1 )
          cylinders[i] = i;
        break;
    }
    
    Validate( );
    BuildPositions( );
  }
  
  /// <summary>
/// 1-2-3 firing order of an inline three cylinder engine
/// </summary>
public static FiringOrder? InlineThreeCylinderOrder => inlineThreeCylinderOrder;

/// <summary>
/// 1-3-2 firing order of a three cylinder engine
/// </summary>
public static FiringOrder? ThreeCylinderAltOrder => threeCylinderAltOrder;

/// <summary>
/// 1-3-4-2 firing order of an inline four cylinder engine
/// </summary>
public static FiringOrder? InlineFourCylinderOrder => inlineFourCylinderOrder;

/// <summary>
/// 1-4-3-2 firing order of a flat four cylinder engine
/// </summary>
public static FiringOrder? FlatFourCylinderOrder => flatFourCylinderOrder;

/// <summary>
///  1-2-4-5-3 firing order of an inline five cylinder engine
/// </summary>
public static FiringOrder? InlineFiveCylinderOrder => inlineFiveCylinderOrder;

/// <summary>
/// 1-5-3-6-2-4 firing order of an inline six cylinder engine
/// </summary>
public static FiringOrder? InlineSixCylinderOrder => inlineSixCylinderOrder;

/// <summary>
/// 1-6-3-5-2-4 firing order of a V6 engine
/// </summary>
public static FiringOrder? VSixCylinderOrder => vSixCylinderOrder;

/// <summary>
/// 1-6-2-5-8-3-7-4 firing order of an inline eight cylinder engine
/// </summary>
public static FiringOrder? InlineEightCylinderOrder => inlineEightCylinderOrder;

/// <summary>
/// 1-5-4-8-7-2-6-3 firing order of a V8 engine
/// </summary>
public static FiringOrder? VEightCylinderOrder => vEightCylinderOrder;

/// <summary>
/// 1-10-9-4-3-6-5-8-7-2 firing order of a V10 engine
/// </summary>
public static FiringOrder? VTenCylinderOrderA => vTenCylinderOrderA;

/// <summary>
/// 1-6-5-10-2-7-3-8-4-9 firing order of a V10 engine
/// </summary>
public static FiringOrder? VTenCylinderOrderB => vTenCylinderOrderB;

/// <summary>
/// 1-7-5-11-3-9-6-12-2-8-4-10 firing order of a V12 engine
/// </summary>
public static FiringOrder? V12CylinderOrder => v12CylinderOrder;

/// <summary>
/// gets the zero based cylinder fired at a position in the firing order
/// </summary>
public int this[ int i ] => cylinders[i];

/// <summary>
/// loads a saved firing order
/// </summary>
/// <exception cref="FormatException"></exception>
public static FiringOrder Load( BinaryReader reader )
  {
    // The layout is a marker, a count, and then that many zero-based indices, matching Save. A
    // saved order always contains 0, so the constructor does not shift it again.
    if ( reader.ReadInt32( ) != IntTable.bai( 25 ) )
      throw new FormatException( StringTable.Lookup( 4319 ) + IntTable.bai( 25 ).ToString( StringTable.Lookup( 4389 ) ) );
    
    var order = new int[reader.ReadInt32( )];
    
    for ( int i = 0; i < order.Length; i += 1 )
    {
      order[i] = reader.ReadInt32( );
    }
    
    return new FiringOrder( order );
}

/// <summary>
/// parses a firing order written as cylinder numbers separated by '-'
/// </summary>
public static FiringOrder Parse( string strOrder )
  {
    // "1-3-4-2" becomes {0,2,3,1}. An empty part, such as in "1--2", makes int.Parse throw
    // FormatException. ToString prints one-based numbers, so its output parses back to the same
    // order.
    var parts = strOrder.Split( '-', StringSplitOptions.None );
    
    var order = new int[parts.Length];
    
    for ( int i = 0; i < order.Length; i += 1 )
    {
      order[i] = int.Parse( parts[i], CultureInfo.InvariantCulture );
    }
    
    return new FiringOrder( order );
}

/// <summary>
/// gets the position in the firing order at which a cylinder is fired
/// </summary>
public int GetPositionInFiringOrderForCylinder( int cylinderIndex )
  {
    // This is the inverse of the indexer. For 1-3-4-2, cylinder index 2 (cylinder 3) returns
    // position 1.
    return positions![cylinderIndex];
  }

  /// <summary>
/// converts firing order to array of cylinders based at 0
/// </summary>
public int[] ToArray( ) => ( int[] )cylinders.Clone( );

/// <summary>
/// saves the firing order for later recall
/// </summary>
  public void Save( BinaryWriter writer )
  {
    writer.Write( IntTable.bai( 25 ) );
    
    writer.Write( cylinders.Length );
    
    for ( int i = 0; i < cylinders.Length; i += 1 )
    {
      writer.Write( cylinders[i] );
    }
}

/// <summary>
/// prints the firing order with cylinders numbered from 1
/// </summary>
public override string ToString( )
  {
    if ( cylinders is not null && cylinders.Length != 0 )
    {
      var builder = new StringBuilder( );
      
      builder.Append( cylinders[0] + 1 );
      
      for ( int i = 1; i < cylinders.Length; i += 1 )
      {
        builder.Append( '-' );
        builder.Append( cylinders[i] + 1 );
      }
      
      return builder.ToString( );
    }
    
    return base.ToString( );
  }

  private void Validate( )
  {
    if ( cylinders == null )
      throw new InvalidOperationException( Properties.Resources.GetLocalizedString57( ) );
    
    if ( cylinders.Length == 0 )
      throw new InvalidOperationException( Properties.Resources.GetLocalizedString56( ) );
    
    // With n values all in 0..n−1, a duplicate leaves some slot unused, so the check below also
    // rejects repeated cylinders.
    var used = new bool[cylinders.Length];
    
    for ( int i = 0; i < cylinders.Length; i += 1 )
    {
      if ( cylinders[i] < 0 )
        throw new InvalidOperationException( StringTable.Lookup( 4983 ) + i + StringTable.Lookup( 5046 ) );
      
      if ( cylinders[i] >= cylinders.Length )
        throw new InvalidOperationException( StringTable.Lookup( 4983 ) + i + StringTable.Lookup( 4877 ) + cylinders.Length );
      
      used[cylinders[i]] = true;
    }
    
    for ( int cylinder = 0; cylinder < used.Length; cylinder += 1 )
    {
      if ( !used[cylinder] )
        throw new InvalidOperationException( StringTable.Lookup( 4852 ) + Properties.Resources.GetLocalizedString52( ) + StringTable.Lookup( 4908 ) + cylinder + StringTable.Lookup( 4906 ) + ( cylinder + 1 ) + StringTable.Lookup( 4898 ) );
    }
  }

  private void BuildPositions( )
  {
    positions = new int[cylinders.Length];
    
    for ( int i = 0; i < cylinders.Length; i += 1 )
    {
      int cylinder = cylinders[i];
      
      // For stored {0,2,3,1}, this fills positions as {0,3,1,2}.
      positions[cylinder] = i;
    }
  }
}
