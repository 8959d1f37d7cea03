namespace CylinderBalance
{
	/// <summary>
	/// MinMaxRecorder keeps a MinMax range data separately for each injector
	/// </summary>
	public class MinMaxRecorder
	{
		/// <summary>
		/// There is one entry per cylinder index, and the count comes from constant table entry 39
		/// and is fixed at construction. CheckAndUpdate needs an index in 0..count-1.
		/// </summary>
		private readonly MinMaxEntry[] entries;

		public MinMaxRecorder()
			: this(ConstantTables.GetInt(39))
		{
			// Entries are default structs until this fills each one with the -999.999 range.
			ResetMemory();
		}

		private MinMaxRecorder(int count)
		{
			entries = new MinMaxEntry[count];
		}

		/// <summary>
		/// Gets the highest recorded value over all cylinders
		/// </summary>
		public double MaxValue
		{
			get
			{
				// This starts from the same -999.999 that ResetMemory stores, so that value comes
				// back when nothing has been recorded or when there are no entries.
				double max = -999.999;
				for (int i = 0; i < entries.Length; i++)
				{
					MinMaxEntry entry = entries[i];
					max = ((entry.GetRange().High <= max) ? max : entry.GetRange().High);
				}
				return max;
			}
		}

		/// <summary>
		/// This method clears memory for all cylinders
		/// </summary>
		public void ResetMemory()
		{
			Velbebex.Common.Tracer.WriteInfo("Reset MinMax memory", "", true, false, "MinMaxRecorderSingle", "ResetMemory", 8);
			for (int i = 0; i < entries.Length; i++)
			{
				entries[i] = new MinMaxEntry(-999.999, -999.999);
			}
		}

		/// <summary>
		/// This method sets new MinMax range for particullar string
		/// </summary>
		/// <param name="index">Cylinder index</param>
		/// <param name="range">New value</param>
		/// <returns>New MinMax range</returns>
		public BrivaVik.Ranges.RangeD CheckAndUpdate(int index, double range)
		{
			return entries[index].Update(range);
		}

		private readonly struct MinMaxEntry
		{
			private readonly BrivaVik.Ranges.RangeD range;

			public MinMaxEntry(double low, double high)
			{
				range = new BrivaVik.Ranges.RangeD(low, high);
			}

			internal BrivaVik.Ranges.RangeD GetRange()
			{
				return range;
			}

			public BrivaVik.Ranges.RangeD Update(double value)
			{
				GetRange().High = value > GetRange().High ? value : GetRange().High;
				GetRange().Low = GetRange().Low == 999.999 ? value : value < GetRange().Low ? value : GetRange().Low;
				return GetRange();
			}
		}
	}
}
