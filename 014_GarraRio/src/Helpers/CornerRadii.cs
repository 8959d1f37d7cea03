/*
 * Holds shared corner radius sizes as integers; each value is read from ValueTable by its index
 * once, when the class is first used.
 */
#nullable enable
namespace Converters
{
  internal static class CornerRadii
  {
    public static int CornerRadiusCircle = ValueTable.GetInt(24);
    public static int CornerRadiusLarge = ValueTable.GetInt(20);
    public static int CornerRadiusNormal = ValueTable.GetInt(13);
    public static int CornerRadiusSmall = ValueTable.GetInt(3);
    public static int CornerRadiusNone = ValueTable.GetInt(1);
  }
}
