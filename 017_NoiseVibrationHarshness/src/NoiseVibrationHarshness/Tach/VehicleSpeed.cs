/*
 * Holds an immutable speed number with its road speed units and converts between kilometers and
 * miles per hour. Each conversion getter returns the same value when the units already match,
 * builds a new value when they are the opposite unit, and throws otherwise. Equality compares the
 * number exactly and the units by runtime type.
 */
using BrivaVik.Units;
namespace NoiseVibrationHarshness.Tach;

public readonly struct VehicleSpeed
{
   public VehicleSpeed( double value, UnitBase units )
   {
      Value = value;
      Units = units;
   }

   public double Value { get; }
   public UnitBase Units { get; }

   public bool UnitsAreKilometersPerHour => Units.AreKilometersPerHour();

   public bool UnitsAreMilesPerHour => Units.AreMilesPerHour();

   public VehicleSpeed AsKilometersPerHour
   {
      get
      {
         if ( UnitsAreKilometersPerHour )
         {
            return this;
         }

         if ( UnitsAreMilesPerHour )
         {
            return new VehicleSpeed(
               Value.ConvertMilesPerHourToKilometersPerHour(),
               TorleLia.BrivaVik.Core.Units.RoadSpeedUnits.Kph );
         }

         // Units that are neither km/h nor mph end here, so callers converting arbitrary units
         // must expect this exception.
         throw new VehicleSpeedConversionException(
              $"Tried to convert vehicle speed to kilometers per hour from {Units}." );
      }
   }

   public VehicleSpeed AsMilesPerHour
   {
      get
      {
         if ( UnitsAreMilesPerHour )
         {
            return this;
         }

         if ( UnitsAreKilometersPerHour )
         {
            return new VehicleSpeed( Value.ConvertKilometersPerHourToMilesPerHour(),
                                     TorleLia.BrivaVik.Core.Units.RoadSpeedUnits.Mph );
         }

         throw new VehicleSpeedConversionException( $"Cannot convert This VehicleSpeed object to miles per hour if it represents {Units}." );
      }
   }

   /// <summary>
   /// Units match by runtime type rather than by instance, so separately created unit objects of
   /// one class compare equal; values need exact equality, with no tolerance.
   /// </summary>
   public static bool operator ==( VehicleSpeed left, VehicleSpeed right ) =>
      left.Value == right.Value && left.Units.GetType() == right.Units.GetType();

   /// <summary>
   /// Parses as (left == right) == false, negating the equality operator.
   /// </summary>
   public static bool operator !=( VehicleSpeed left, VehicleSpeed right ) => left == right == false;

   public bool Equals( VehicleSpeed other ) => this == other;

   public override bool Equals( object? obj )
   {
      if ( obj == null )
      {
         return false;
      }

      if ( obj is VehicleSpeed )
      {
         VehicleSpeed other = (VehicleSpeed)obj;

         return Equals( other );
      }
      else
      {
         return false;
      }
   }

   /// <summary>
   /// Multiplication binds tighter than XOR, so this is (value hash * 17) XOR units hash, with null
   /// units contributing zero.
   /// </summary>
   public override int GetHashCode() => Value.GetHashCode() * 17 ^ ( Units != null ? Units.GetHashCode() : 0 );

   public override string ToString() => $"{Value} {Units.Name}";
}

[Serializable]
public class VehicleSpeedConversionException : Exception
{
   public VehicleSpeedConversionException() : base() { }

   public VehicleSpeedConversionException( string message ) : base( message ) { }

   public VehicleSpeedConversionException( string message, Exception inner ) : base( message, inner ) { }
}
