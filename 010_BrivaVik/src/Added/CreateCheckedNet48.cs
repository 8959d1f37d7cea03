// On net48 the number types have no static CreateChecked (.NET 7 generic math). NumericRangeExtensions only
// converts a number to its own type with it, which is the number itself.
namespace TorleLia;

internal static class CreateCheckedNet48
{
    extension(byte) { public static byte CreateChecked(byte value) => value; }
    extension(sbyte) { public static sbyte CreateChecked(sbyte value) => value; }
    extension(short) { public static short CreateChecked(short value) => value; }
    extension(ushort) { public static ushort CreateChecked(ushort value) => value; }
    extension(int) { public static int CreateChecked(int value) => value; }
    extension(long) { public static long CreateChecked(long value) => value; }
    extension(float) { public static float CreateChecked(float value) => value; }
    extension(double) { public static double CreateChecked(double value) => value; }
}
