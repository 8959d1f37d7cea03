/*
 * Turns a resource stream into a rewound MemoryStream of its content. DecodeResource reads a
 * length-prefixed header and an IV, then unmasks the header by XOR with the IV. From the header it
 * takes a flag byte, an algorithm code and the key source, and CreateAlgorithm maps the code to a
 * cipher. The flag then selects decrypt-then-inflate, decrypt only, inflate only or a plain copy,
 * with CopyStreamTo and InflaterUtil.CopyStream moving the bytes.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

sealed class ResourceDecoder
{
    private const byte FlgSizeCompres = 1;
    private const byte FlgSizeCrypted = 2;

    public static Stream DecodeResource(Stream inStream)
    {
        var reader = new BinaryReader(inStream);
        int headerLength = reader.ReadUInt16();
        byte[] header = new byte[headerLength];
        reader.Read(header, 0, headerLength);
        int ivLength = reader.ReadByte();
        byte[] iv = new byte[ivLength];
        reader.Read(iv, 0, iv.Length);
        // The IV is applied cyclically; for example, header byte 5 is XORed with iv[5 % ivLength].
        for (int i = 0; i < headerLength; i++)
            header[i] = (byte)(header[i] ^ iv[i % ivLength]);

        byte flag = 0;
        SymmetricAlgorithm alg = null;
        var headerReader = new BinaryReader(new MemoryStream(header, false));
        // The header is parsed in full before the flag is checked, so every resource needs a valid
        // algorithm code, or CreateAlgorithm throws NotSupportedException.
        try
        {
            headerReader.ReadString();
            flag = headerReader.ReadByte();
            byte algorithmCode = headerReader.ReadByte();
            byte pubKeyVersion = headerReader.ReadByte();
            byte pubKeyLength = headerReader.ReadByte();
            byte[] pubKey = new byte[pubKeyLength];
            headerReader.Read(pubKey, 0, pubKeyLength);
            if (pubKeyVersion < 64)
            {
                headerReader.Read(pubKey, 0, pubKeyLength);
            }
            else
            {
                // Versions 64 and up take the key from the executing assembly's public key,
                // starting at byte pubKeyVersion + 12.
                byte[] buf = Assembly.GetExecutingAssembly().GetName().GetPublicKey();
                if (buf == null)
                    throw new InvalidOperationException();
                Buffer.BlockCopy(buf, pubKeyVersion + 12, pubKey, 0, pubKeyLength);
            }
            alg = CreateAlgorithm(algorithmCode);
            alg.IV = iv;
            alg.Key = pubKey;
        }
        finally
        {
            if (headerReader != null)
                headerReader.Dispose();
        }

        var output = new MemoryStream();
        // Decryption runs first, and inflation works on the decrypted buffer. The compress check
        // here is a bit test, but the unencrypted branch below needs the flag to equal 1 exactly,
        // so other set bits fall through to a plain copy.
        if ((flag & FlgSizeCrypted) == FlgSizeCrypted)
        {
            var decStream = new CryptoStream(reader.BaseStream, alg.CreateDecryptor(), CryptoStreamMode.Read);
            try
            {
                CopyStreamTo(decStream, output);
            }
            finally
            {
                if (decStream != null)
                    decStream.Dispose();
            }

            if ((flag & FlgSizeCompres) == FlgSizeCompres)
            {
                output.Position = 0;
                var inflated = new MemoryStream();
                InflaterUtil.CopyStream(output, inflated);
                output = inflated;
            }
        }
        else if (flag == FlgSizeCompres)
        {
            InflaterUtil.CopyStream(reader.BaseStream, output);
        }
        else
        {
            CopyStreamTo(reader.BaseStream, output);
        }
        output.Position = 0;
        return output;
    }

    public static SymmetricAlgorithm CreateAlgorithm(byte mVersion)
    {
        switch (mVersion)
        {
            case 1:
                return DES.Create();
            case 2:
                return Aes.Create();
            case 3:
                return TripleDES.Create();
            case 4:
                return Rijndael.Create();
            case 5:
                return RC2.Create();
            case 6:
                return new XorCipher();
            default:
                throw new NotSupportedException(string.Format("Not supported encryption code {0}", mVersion));
        }
    }

    public static void CopyStreamTo(Stream src, Stream dest)
    {
        var buffer = new byte[4096];
        int lenRead;
        do
        {
            lenRead = src.Read(buffer, 0, buffer.Length);
            if (lenRead <= 0)
                break;
            dest.Write(buffer, 0, lenRead);
        } while (true);
    }
}
