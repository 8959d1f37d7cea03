/*
 * Reads numbers and arrays that are stored as binary data, XORing some of the counts and values
 * with fixed keys as they are read. On first use, the nested Tables singleton reads four tables of
 * ints, longs, floats and doubles from a manifest resource, and the Read methods then index into
 * them. LoadArray reads one typed array from a caller's byte buffer. Both paths pass their stream
 * through j.y before reading it.
 */
using System;
using System.IO;
using System.Reflection;

internal class ArrayLoader
{
    /// <summary>
    /// An index outside the table throws IndexOutOfRangeException. If the stored count was zero or
    /// less, the table is null and any read throws NullReferenceException.
    /// </summary>
    public static int ReadInt(int index)
    {
        return Tables.Instance.Ints[index];
    }

    public static long ReadLong(int index)
    {
        return Tables.Instance.Longs[index];
    }

    public static float ReadFloat(int index)
    {
        return Tables.Instance.Floats[index];
    }

    public static double ReadDouble(int index)
    {
        return Tables.Instance.Doubles[index];
    }

    public static Array LoadArray(byte[] data)
    {
        // The using block disposes the stream that j.y returns once ReadArray has finished with
        // it.
        using (Stream stream = j.y(new MemoryStream(data)))
        {
            return Tables.ReadArray(stream);
        }
    }

    public static string GetResourceName()
    {
        // Each of the four characters of the resource name is the XOR of two character constants.
        return ((char)('4' ^ 'l')).ToString() + (char)('\x0001' ^ 'l') + (char)('\x0016' ^ 'l') + (char)('=' ^ 'l');
    }

    private sealed class Tables
    {
        /// <summary>
        /// The delegate field is set in the static constructor before Instance, so the constructor
        /// can call it.
        /// </summary>
        private static readonly ResourceNameGetter nameGetter;
        public static readonly Tables Instance;
        internal int[] Ints;
        internal long[] Longs;
        internal float[] Floats;
        internal double[] Doubles;

        /// <summary>
        /// The static constructor runs on the first access to Instance. Any exception while reading
        /// reaches callers wrapped in a TypeInitializationException.
        /// </summary>
        static Tables()
        {
            nameGetter = GetResourceName;
            Instance = new Tables();
        }

        private Tables()
        {
            Stream stream = j.y(Assembly.GetExecutingAssembly().GetManifestResourceStream(nameGetter()));

            ReadTables(stream);
        }

        /// <summary>
        /// The tables are read in a fixed order: ints, longs, floats, doubles. Each count is XORed
        /// with its own key.
        /// </summary>
        private void ReadTables(Stream stream)
        {
            int count;
            BinaryReader reader = new BinaryReader(stream);

            count = reader.ReadInt32() ^ 1585871825;

            // The inner loop leaves count at -1, so this outer while runs at most once. It only
            // keeps a count of zero or less from allocating an array.
            while (count > 0)
            {
                Ints = new int[count];

                // Elements are filled from the last index down to zero. A stored count of 3, for
                // example, writes Ints[2], Ints[1] and Ints[0] in that order.
                while ((count -= 1) >= 0)
                {
                    Ints[count] = reader.ReadInt32() ^ 2111840744;
                }
            }

            count = reader.ReadInt32() ^ 1832060062;

            while (count > 0)
            {
                Longs = new long[count];

                while ((count -= 1) >= 0)
                {
                    Longs[count] = reader.ReadInt64() ^ 1429982422L;
                }
            }

            count = reader.ReadInt32() ^ 253543803;

            while (count > 0)
            {
                Floats = new float[count];

                while ((count -= 1) >= 0)
                {
                    // Unlike ints and longs, floats and doubles are stored as plain values with no
                    // XOR.
                    Floats[count] = reader.ReadSingle();
                }
            }

            count = reader.ReadInt32() ^ 1366185428;

            while (count > 0)
            {
                Doubles = new double[count];

                while ((count -= 1) >= 0)
                {
                    Doubles[count] = reader.ReadDouble();
                }
            }
        }

        /// <summary>
        /// The record holds an XORed length, a type name and a kind byte. The type name is read for
        /// every kind but is used only for kinds 3 to 13.
        /// </summary>
        internal static Array ReadArray(Stream stream)
        {
            int length;
            string typeName;
            byte kind;
            byte[] bytes;
            BinaryReader reader = new BinaryReader(stream);

            length = reader.ReadInt32() ^ 133826307;
            typeName = reader.ReadString();
            kind = reader.ReadByte();

            if (kind == 1)
            {
                bytes = new byte[length];
                reader.Read(bytes, 0, length);
                return bytes;
            }

            if (kind == 2)
            {
                return reader.ReadChars(length);
            }

            // Passing true makes Type.GetType throw when the name does not resolve.
            Array array = Array.CreateInstance(Type.GetType(typeName, true), length);

            FillArray(kind, array, length, reader);

            return array;
        }

        /// <summary>
        /// Kinds 3 to 13 each map to one BinaryReader primitive. SetValue throws if the boxed value
        /// does not match the array's element type, so the kind must agree with typeName.
        /// </summary>
        private static void FillArray(byte kind, Array array, int length, BinaryReader reader)
        {
            int index = 0;

            while (index < length)
            {
                object value;

                switch (kind)
                {
                    case 3:
                        value = reader.ReadBoolean();
                        break;
                    case 4:
                        value = reader.ReadDouble();
                        break;
                    case 5:
                        value = reader.ReadInt16();
                        break;
                    case 6:
                        value = reader.ReadInt32();
                        break;
                    case 7:
                        value = reader.ReadInt64();
                        break;
                    case 8:
                        value = reader.ReadSByte();
                        break;
                    case 9:
                        value = reader.ReadSingle();
                        break;
                    case 10:
                        value = reader.ReadUInt16();
                        break;
                    case 11:
                        value = reader.ReadUInt32();
                        break;
                    case 12:
                        value = reader.ReadUInt64();
                        break;
                    case 13:
                        value = reader.ReadDecimal();
                        break;
                    default:
                        throw new InvalidOperationException();
                }

                array.SetValue(value, index);

                index += 1;
            }
        }
    }

    private delegate string ResourceNameGetter();
}
