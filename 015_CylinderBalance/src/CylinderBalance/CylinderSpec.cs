/// <summary>
/// Holds one cylinder's counts, average and identity, copied from a CylinderHistory at a given
/// index. When the history is empty, the counts are zero, the cylinder is the default value and the
/// average falls back to ConstantTables.GetFloat(4).
/// </summary>
internal readonly struct CylinderSpec
{
	private readonly CylinderBalance.Cylinder cylinder;

	private readonly int misfireCount;

	private readonly int cumulativeCount;

	private readonly float average;

	internal CylinderSpec(CylinderBalanceTracker.CylinderHistory history, int index)
	{
		// The index is only used when the history is non-empty, so it must be in range then.
		cumulativeCount = ((history.Count() != 0) ? history.GetCumulativeCounts()[index] : 0);
		misfireCount = ((history.Count() != 0) ? history.GetMisfireCounts()[index] : 0);
		average = ((history.Count() != 0) ? history.GetAverage(index) : ConstantTables.GetFloat(4));
		cylinder = ((history.Count() != 0) ? history.GetCylinders()[index] : default(CylinderBalance.Cylinder));
	}

	public CylinderBalance.Cylinder GetCylinder()
	{
		return cylinder;
	}

	public int GetMisfireCount()
	{
		return misfireCount;
	}

	public int GetCumulativeCount()
	{
		return cumulativeCount;
	}

	public float GetAverage()
	{
		return average;
	}
}
