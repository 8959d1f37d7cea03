using BrivaVik.Units;

namespace MelnoZa.Common
{
   /// <summary>
   /// Formats unit values for display.
   /// </summary>
   public interface IUnitFormat
   {
      /// <summary>
      /// Gets the value of a unit.
      /// </summary>
      double Value(Unit unit);

      /// <summary>
      /// Gets the unit formatted as a string.
      /// </summary>
      string FormattedString(Unit unit);

      /// <summary>
      /// Formats the difference between two unit values.
      /// </summary>
      string FormatDifference(Unit value1, Unit value2);

      /// <summary>
      /// Formats a multiple of a unit value.
      /// </summary>
      string FormatMultiple(Unit value, int multiple);
   }
}
