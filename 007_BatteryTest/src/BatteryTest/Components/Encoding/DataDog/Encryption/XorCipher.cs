using System;
using System.Security.Cryptography;

/// <summary>
/// XOR-based symmetric transform.
/// </summary>
sealed class XorCipher : SymmetricAlgorithm, ICryptoTransform
{
    /// <summary>
    /// Initializes a new instance of the <see cref="XorCipher"/> class.
    /// </summary>
    public XorCipher()
    {
        // Key and block sizes are fixed at 128 bits, so the Key and IV setters accept only 16-byte
        // arrays.
        LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 128, 0) };
        KeySize = 128;
        LegalBlockSizesValue = new KeySizes[] { new KeySizes(128, 128, 0) };
        BlockSize = 128;
    }

    /// <summary>
    /// Creates the encryptor.
    /// </summary>
    /// <returns>The encryptor.</returns>
    /// <param name="rgbKey">RGB key.</param>
    /// <param name="rgbIV">RGB iv.</param>
    public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
    {
        rgbKey.CopyTo(Key, 0);
        rgbIV.CopyTo(IV, 0);
        return this;
    }

    /// <summary>
    /// Creates the decryptor.
    /// </summary>
    /// <returns>The decryptor.</returns>
    /// <param name="rgbKey">RGB key.</param>
    /// <param name="rgbIV">RGB iv.</param>
    public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
    {
        rgbKey.CopyTo(Key, 0);
        rgbIV.CopyTo(IV, 0);
        return this;
    }

    /// <summary>
    /// Sets the IV value with random numbers.
    /// </summary>
    public override void GenerateIV()
    {
        var iv = new byte[16];
        RandomNumberGenerator.Fill(iv); IV = iv;
    }

    /// <summary>
    /// Sets the Key value with random numbers.
    /// </summary>
    public override void GenerateKey()
    {
        var key = new byte[16];
        RandomNumberGenerator.Fill(key); Key = key;
    }

    /// <summary>
    /// Transform the data in <c>inputBuffer</c> by using XOR between <c>inputBuffer</c> and the <c>key</c> byte selected by the IV into <c>outputBuffer</c>.
    /// </summary>
    /// <returns>The block.</returns>
    /// <param name="inputBuffer">Input buffer.</param>
    /// <param name="inputOffset">Input offset.</param>
    /// <param name="inputCount">Input count.</param>
    /// <param name="outputBuffer">Output buffer.</param>
    /// <param name="outputOffset">Output offset</param>
    public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
    {
        int lenIv = IV.Length, lenKey = Key.Length;
        for (int i = 0; i < inputCount; i++)
        {
            // Each IV byte picks the key byte. For example, an IV byte of 37 with a 16-byte key
            // uses key index 5. The index restarts at zero on every call, so output depends on the
            // position within the call.
            byte feedback = IV[i % lenIv];
            outputBuffer[i + outputOffset] = (byte)(inputBuffer[i + inputOffset] ^ Key[feedback % lenKey]);
        }

        // Applying the same XOR again restores the input, which is why one transform serves both
        // directions. The output is exactly as long as the input and has no padding.
        return inputCount;
    }

    /// <summary>
    /// Does the same as <see cref="TransformBlock(byte[], int, int, byte[], int)"/> but returns
    /// a value.
    /// </summary>
    /// <returns>The final block.</returns>
    /// <param name="inputBuffer">Input buffer.</param>
    /// <param name="inputOffset">Input offset.</param>
    /// <param name="inputCount">Input count.</param>
    public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
    {
        // Output length equals inputCount, and an empty final block gives an empty array.
        var ret = new byte[inputCount];
        TransformBlock(inputBuffer, inputOffset, inputCount, ret, 0);
        return ret;
    }

    /// <summary>
    /// Gets a value indicating whether this instance can reuse transform.
    /// </summary>
    /// <value><c>true</c> if this instance can reuse transform; otherwise, <c>false</c>.</value>
    public bool CanReuseTransform { get { return true; } }

    /// <summary>
    /// Gets a value indicating whether this instance can transform multiple blocks.
    /// </summary>
    /// <value><c>true</c> if this instance can transform multiple blocks; otherwise, <c>false</c>.</value>
    public bool CanTransformMultipleBlocks { get { return true; } }

    /// <summary>
    /// Gets the input block size.
    /// </summary>
    /// <value>The input block size.</value>
    public int InputBlockSize { get { return 16; } }

    /// <summary>
    /// Gets the output block size.
    /// </summary>
    /// <value>The output block size.</value>
    public int OutputBlockSize { get { return 16; } }
}
