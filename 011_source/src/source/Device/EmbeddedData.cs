/*
 * Serves typed constants by index from a manifest resource. On first use, the static constructor
 * of the nested Tables singleton resolves the resource name and passes the stream through am.sp.
 * It then reads four counted sections of Int32, Int64, Single and Double values. The Get methods
 * index straight into those arrays. Deserialize reads one tagged array from a byte buffer through
 * the same am.sp step.
 */
using System;
using System.IO;
using System.Reflection;

internal sealed class EmbeddedData
{
	private delegate string ResourceNameGetter();

	private sealed class Tables
	{
		private static readonly ResourceNameGetter nameGetter;

		public static readonly Tables Instance;

		internal int[] Int32Values;

		internal long[] Int64Values;

		internal float[] SingleValues;

		internal double[] DoubleValues;

		private Tables()
		{
			Stream stream = am.sp(Assembly.GetExecutingAssembly().GetManifestResourceStream(nameGetter()));
			ReadTables(stream);
		}

		private void ReadTables(Stream input)
		{
			BinaryReader binaryReader = new BinaryReader(input);
			// Each section begins with a count stored XOR a fixed key. Values fill the array from
			// the last index down, so with a count of 3 the entries land at indexes 2, 1 and then
			// 0. Int32 and Int64 values are also XOR-masked, while Single and Double values are
			// read as stored. A count of 0 or less leaves that array null.
			int num = binaryReader.ReadInt32() ^ 383435034;
			if (num > 0)
			{
				Int32Values = new int[num];
				while ((num -= 1) >= 0)
				{
					Int32Values[num] = binaryReader.ReadInt32() ^ 0x7F473C78;
				}
			}
			num = binaryReader.ReadInt32() ^ 0x59AC456A;
			if (num > 0)
			{
				Int64Values = new long[num];
				while ((num -= 1) >= 0)
				{
					Int64Values[num] = binaryReader.ReadInt64() ^ 1683384359L;
				}
			}
			num = binaryReader.ReadInt32() ^ 108978938;
			if (num > 0)
			{
				SingleValues = new float[num];
				while ((num -= 1) >= 0)
				{
					SingleValues[num] = binaryReader.ReadSingle();
				}
			}
			num = binaryReader.ReadInt32() ^ 255704751;
			// The inner loop leaves num at -1, so this outer loop runs its body at most once.
			while (num > 0)
			{
				DoubleValues = new double[num];
				while ((num -= 1) >= 0)
				{
					DoubleValues[num] = binaryReader.ReadDouble();
				}
			}
		}

		/// <summary>
		/// nameGetter must be assigned before Instance is created, because the instance constructor
		/// invokes it; in the other order it would still be null.
		/// </summary>
		static Tables()
		{
			nameGetter = GetResourceName;
			Instance = new Tables();
		}

		/// <summary>
		/// The layout is a masked element count, a type name and a one-byte code. Code 1 returns a
		/// byte array and code 2 returns a char array. Any other code builds an array of the named
		/// type and fills it element by element.
		/// </summary>
		internal static Array ReadArray(Stream input)
		{
			BinaryReader binaryReader = new BinaryReader(input);
			int num = binaryReader.ReadInt32() ^ 112722333;
			string type = binaryReader.ReadString();
			byte b = binaryReader.ReadByte();
			if (b == 1)
			{
				byte[] array = new byte[num];
				binaryReader.Read(array, 0, num);
				return array;
			}
			if (b == 2)
			{
				return binaryReader.ReadChars(num);
			}
			// With throwOnError set to true, Type.GetType throws if the name does not resolve.
			Array array2 = Array.CreateInstance(Type.GetType(type, true), num);
			ReadElements(b, array2, num, binaryReader);
			return array2;
		}

		/// <summary>
		/// Codes outside 3 to 13 throw InvalidOperationException. Each value is boxed and stored
		/// with SetValue, which throws if the value cannot be stored in the array's element type.
		/// </summary>
		private static void ReadElements(byte typeCode, Array target, int count, BinaryReader reader)
		{
			int i = 0;
			while (i < count)
			{
				object val;
				switch (typeCode)
				{
				case 3:
					val = reader.ReadBoolean();
					break;
				case 4:
					val = reader.ReadDouble();
					break;
				case 5:
					val = reader.ReadInt16();
					break;
				case 6:
					val = reader.ReadInt32();
					break;
				case 7:
					val = reader.ReadInt64();
					break;
				case 8:
					val = reader.ReadSByte();
					break;
				case 9:
					val = reader.ReadSingle();
					break;
				case 10:
					val = reader.ReadUInt16();
					break;
				case 11:
					val = reader.ReadUInt32();
					break;
				case 12:
					val = reader.ReadUInt64();
					break;
				case 13:
					val = reader.ReadDecimal();
					break;
				default:
					throw new InvalidOperationException();
				}
				target.SetValue(val, i);
				i++;
			}
		}
	}

	/// <summary>
	/// The first call to any getter triggers the resource load. An index outside the table throws,
	/// and so does a lookup on a section whose count was 0 or less.
	/// </summary>
	public static int GetInt32(int k)
	{
		return Tables.Instance.Int32Values[k];
	}

	public static long GetInt64(int k)
	{
		return Tables.Instance.Int64Values[k];
	}

	public static float GetSingle(int k)
	{
		return Tables.Instance.SingleValues[k];
	}

	public static double GetDouble(int k)
	{
		return Tables.Instance.DoubleValues[k];
	}

	public static Array Deserialize(byte[] data)
	{
		using Stream stream = am.sp(new MemoryStream(data));
		return Tables.ReadArray(stream);
	}

	/// <summary>
	/// Rebuilds the name by XOR-ing each char of the literal with one fixed key, working from the
	/// last char to the first.
	/// </summary>
	public static string GetResourceName()
	{
		char[] array = "óøëÚ".ToCharArray();
		int num = array.Length;
		while ((num -= 1) >= 0)
		{
			array[num] = (char)(array[num] ^ 0x91u);
		}
		return new string(array);
	}
}
