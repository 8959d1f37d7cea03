namespace StarterTest
{
	/// <summary>The strings the starter test looks up by number.</summary>
	internal static class StringResolver
	{
		public static string GetString(int id)
		{
			switch (id)
			{
				case 19772:
					return "Result: ";  // event log line before the result of an analysis
				default:
					throw new System.ArgumentOutOfRangeException(nameof(id), id, null);
			}
		}
	}

	/// <summary>The numbers the starter test looks up by index.</summary>
	internal static class DataTables
	{
		public static double GetDouble(int index)
		{
			switch (index)
			{
				case 0:
					return 10.0;  // the battery current probe: amperes per volt at the scope input (a 100 mV/A clamp)
				default:
					throw new System.ArgumentOutOfRangeException(nameof(index), index, null);
			}
		}
	}
}
