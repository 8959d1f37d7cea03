/*
 * Turns a flat byte buffer into RSAParameters. Empty or unrecognized buffers are rejected and
 * return default(RSAParameters). Otherwise fixed offsets are computed for each key component, and
 * each slice is copied with GetArray and then reversed into the byte order RSAParameters expects.
 * A 90-byte buffer stops after the exponent and modulus; other accepted buffers also get the
 * private components.
 */
using System.Security.Cryptography;

namespace MelnoZa.Common.Security;

internal sealed partial class AuthenticateStepUpdate
{
    /// <summary>
    /// The private constructor blocks instantiation, so callers use the static members only.
    /// </summary>
    private AuthenticateStepUpdate()
    { }

    // <summary>
    // Converts a byte array with the RSA parameters, stores all desired components of an RSA key pair.
    // </summary>
    // <param name="byteRrsaParametersW">
    // The value represents an RSA parameters informations.
    // </param>
    // <returns>
    // An instance of a <see cref="T:System.Security.Cryptography.RSAParameters">RSAParamters</see>class.
    // </returns>
    public static RSAParameters CreateRSAParams(byte[] byteRsaParametersW)
    {
        RSAParameters result = default(RSAParameters);
        if (byteRsaParametersW == null || byteRsaParametersW.Length < 1)
        {
            // Every rejection returns the default struct, whose component arrays are all null.
            return result;
        }
        bool highEndFormat = IsHighEndFormat(byteRsaParametersW);
        if (!highEndFormat && !IsLegacyFormat(byteRsaParametersW))
        {
            return result;
        }
        if (highEndFormat && !IsKeyPresent(byteRsaParametersW))
        {
            return result;
        }
        // For the non-90-byte form, the offsets work out to: start 25, exponent 34, modulus 43, P
        // 171, Q 235, DP 299, DQ 363, InverseQ 427 and D 491, ending at 619. A buffer needs at
        // least 619 bytes to fill every component; any slice past its end comes back as an empty
        // array.
        int offsetStart = (highEndFormat ? 128 : 16) + 9;
        int sizeStart = 9;
        int offsetExp = offsetStart + sizeStart;
        int sizeExp = 9;
        int offsetMod = offsetExp + sizeExp;
        int sizeMod = 128;
        int offsetP = offsetMod + sizeMod;
        int sizeP = 64;
        int offsetQ = offsetP + sizeP;
        int sizeQ = 64;
        int offsetDP = offsetQ + sizeQ;
        int sizeDP = 64;
        int offsetDQ = offsetDP + sizeDP;
        int sizeDQ = 64;
        int offsetInvQ = offsetDQ + sizeDQ;
        int sizeInvQ = 64;
        int offsetD = offsetInvQ + sizeInvQ;
        int sizeD = 128;

        result.Exponent = GetArray(byteRsaParametersW, offsetExp, sizeExp);
        result.Modulus = GetArray(byteRsaParametersW, offsetMod, sizeMod);
        // Reversal flips each stored slice end to end, so the first stored byte becomes the last
        // byte of the component.
        Array.Reverse(result.Exponent);
        Array.Reverse(result.Modulus);
        if (highEndFormat)
        {
            return result;
        }

        result.P = GetArray(byteRsaParametersW, offsetP, sizeP);
        result.Q = GetArray(byteRsaParametersW, offsetQ, sizeQ);
        result.DP = GetArray(byteRsaParametersW, offsetDP, sizeDP);
        result.DQ = GetArray(byteRsaParametersW, offsetDQ, sizeDQ);
        result.InverseQ = GetArray(byteRsaParametersW, offsetInvQ, sizeInvQ);
        result.D = GetArray(byteRsaParametersW, offsetD, sizeD);
        Array.Reverse(result.P);
        Array.Reverse(result.Q);
        Array.Reverse(result.DP);
        Array.Reverse(result.DQ);
        Array.Reverse(result.InverseQ);
        Array.Reverse(result.D);
        return result;
    }

    private static byte[] GetArray(byte[] byteRsaParametersW, int offsetInvQ, int sizeInvQ)
    {
        // A slice that would run past the buffer yields an empty array instead of throwing, so the
        // callers' Array.Reverse calls still work.
        if (byteRsaParametersW == null || byteRsaParametersW.Length < offsetInvQ + sizeInvQ)
        {
            return Array.Empty<byte>();
        }
        var invqByteArray = new byte[sizeInvQ];
        int index2 = 0;
        while (index2 < sizeInvQ)
        {
            invqByteArray[index2] = byteRsaParametersW[offsetInvQ + index2];
            ++index2;
        }
        return invqByteArray;
    }

    private static bool CompareBytes(byte[] byteDataD, byte[] byteArr, int structureOffset)
    {
        // Returns true only when the 9 bytes at structureOffset match the first 9 bytes of
        // byteArr.
        byte[] assembly = GetArray(byteDataD, structureOffset, 9);
        if (assembly == null)
        {
            return false;
        }
        for (int i = 0; i < 9; i++)
        {
            if (byteArr[i] != assembly[i])
            {
                return false;
            }
        }
        return true;
    }

    private static bool IsHighEndFormat(byte[] byteRsaParametersW)
    {
        if (byteRsaParametersW == null)
        {
            return false;
        }
        // Only an exact length of 90 counts as the high-end format.
        return byteRsaParametersW.Length == 90;
    }
}
