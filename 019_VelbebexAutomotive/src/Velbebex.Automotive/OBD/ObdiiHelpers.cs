/*
 * Builds byte arrays of a requested length, either filled with random bytes or with one repeated
 * value.
 */
using System;

namespace Velbebex.Automotive.OBD;

public static class ObdiiHelpers
{
    public static byte[] GenerateRandomlyFilledByteArray(int requiredArrayLength)
    {
        var array = new byte[requiredArrayLength];
        // Creates a new Random instance on every call.
        new Random().NextBytes(array);
        return array;
    }
    
    public static byte[] GenerateByteArrayFilledWithValue(int requiredArrayLength, byte value)
    {
        byte[] array = new byte[requiredArrayLength];

        for (int count = 0; count < array.Length; count++)
        {
            array[count] = value;
        }

        return array;
    }
}
