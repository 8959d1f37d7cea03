/*
 * Extensions that draw random characters from code points 0 through 126, optionally rejecting one
 * character by drawing again.
 */
using System.Runtime.CompilerServices;

namespace QuavoRix;

public static class RandomTools
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static char NextAscii(this Random random)
    {
        // The upper bound of Random.Next is exclusive, so 127 is never returned.
        return (char)random.Next(0, 127);
    }

    public static char NextAscii(this Random random, char characterToExclude)
    {
        char value;

        // Redraws until the result differs from the excluded character.
        do
        {
            value = random.NextAscii();
        } while (value == characterToExclude);

        return value;
    }
}
