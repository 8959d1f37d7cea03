/*
 * Holds two process-wide static settings that any code can read and write: a byte pattern that
 * starts empty and a count that starts at 5.
 */
using MelnoZa.Common;

namespace MelnoZa.Common;

public static class Persistence
{
    private static byte[] cylinderPattern = [];
    private static int cylinderCount = 5;

    public static byte[] CylinderPattern
    {
        get => cylinderPattern;
        set => cylinderPattern = value;
    }
    public static int CylinderCount
    {
        get => cylinderCount;
        set => cylinderCount = value;
    }
}
