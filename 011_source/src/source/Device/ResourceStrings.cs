/*
 * Loads a string table from a manifest resource on first use and returns its strings by integer
 * key. The resource name comes from DecodeString with seed 0, so each char is XOR-ed with 153
 * alone. An unknown key throws KeyNotFoundException.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;

internal sealed class ResourceStrings
{
	private delegate string StringResolver(int strID);

	private sealed class StringTable
	{
		private static readonly StringResolver resolver;

		public static readonly StringTable Instance;

		private Dictionary<int, string> strings;

		private StringTable()
		{
			Stream stream = am.sp(Assembly.GetExecutingAssembly().GetManifestResourceStream(resolver(0)));
			long length = stream.Length;
			BinaryReader binaryReader = new BinaryReader(stream);
			strings = new Dictionary<int, string>();
			while (stream.Position < length)
			{
				// The key is the string's stream position before reading, plus 68, XOR 19502. The
				// string at position 0 therefore gets key (0 + 68) ^ 19502 = 19562, and callers
				// must pass that derived number rather than a sequence index.
				strings.Add(((int)stream.Position + 68) ^ 19502, binaryReader.ReadString());
			}
		}

		static StringTable()
		{
			resolver = DecodeString;
			Instance = new StringTable();
		}

		public string Get(int strID)
		{
			return strings[strID];
		}
	}

	public static string Lookup(int k)
	{
		return StringTable.Instance.Get(k);
	}

	public static string DecodeString(int seed)
	{
		char[] array = "ÝÕêà".ToCharArray();
		int num = array.Length;
		while ((num -= 1) >= 0)
		{
			array[num] = (char)(array[num] ^ 153 ^ seed);
		}
		return new string(array);
	}
}
