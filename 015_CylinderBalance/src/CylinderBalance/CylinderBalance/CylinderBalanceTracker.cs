using System;
using System.Collections.Generic;
using System.IO;
using CylinderBalance;

/// <summary>
/// A history of measurements for each Engine Cylinder (including misfires & amplitudes).
/// </summary>
internal sealed class CylinderBalanceTracker
{
    #region Fields
    /// <summary>
    /// Guards the results, the histories and the analysis fields. Analyze calls TryBuildResults
    /// while already holding it.
    /// </summary>
    private readonly System.Threading.Lock syncRoot = new();
    private readonly CylinderHistory[] cylinderHistory;
    #endregion
    #region Fields - Set After Construction
    private int cylinderMaxMisfireCount;
    /// <summary>
    /// Starts at -1 so the first TryBuildResults builds cycle 0.
    /// </summary>
    private int cycleCount = -1;
    private Velbebex.Automotive.TriggerTypes triggerType;
    /// <summary>
    /// After construction only Analyze changes this, and only to false.
    /// </summary>
    private bool noiseDetected = true;
    private CylinderSpec[]? results;
    private string? warning;
    private int rpm;
    private double level;
    #endregion
    #region Constructor
    /// <summary>
    /// Creates an empty history for each engine Cylinder
    /// </summary>
    /// <param name="cylinderCount">The number of engine Cylinders involved</param>
    internal CylinderBalanceTracker(int cylinderCount)
    {
        cylinderHistory = initialize(cylinderCount);
    }
    /// <summary>
    /// Initializes the Misfire Histories for each engine Cylinder
    /// </summary>
    /// <param name="count">The number of engine Cylinders involved</param>
    /// <returns>Initialized Misfire Histories</returns>
    private static CylinderHistory[] initialize(int count)
    {
        CylinderHistory[] cylinders = new CylinderHistory[count];
        int i = 0;

        while (i < count)
        {
            cylinders[i] = new CylinderHistory();
            i += 1;
        }

        return cylinders;
    }
    #endregion
    #region Constructors (Deserialization)
    /// <summary>
    /// Constructor only used for deserialization
    /// </summary>
    /// <param name="cylinderHistory">The <see cref="CylinderHistory"/>(s) for each Cylinder</param>
    /// <param name="noiseDetected">Whether the measurements are considered noise</param>
    /// <param name="triggerType">The type of analysis ran, either Time or Event</param>
    /// <param name="rpm">The RPM for these results</param>
    /// <param name="level">The balance score of these results</param>
    /// <param name="cylinderMaxMisfireCount">The highest misfire count found</param>
    private CylinderBalanceTracker(CylinderHistory[] cylinderHistory, bool noiseDetected, Velbebex.Automotive.TriggerTypes triggerType, int rpm, double level, int cylinderMaxMisfireCount)
    {
        this.cylinderHistory = cylinderHistory;

        // Set values after construction
        SetNoiseDetected(noiseDetected);
        SetTriggerType(triggerType);
        SetRpm(rpm);
        SetLevel(level);
        this.cylinderMaxMisfireCount = cylinderMaxMisfireCount;

        // Step back so that the results of the last cycle are built again
        SetCycleCount(cylinderHistory[0].Count() - 2);
        TryBuildResults();
    }
    #endregion
    #region Methods
    /// <returns>The index of the cycle whose results are built</returns>
    public int GetCycleCount()
    {
        return cycleCount;
    }
    /// <param name="value"><see cref="GetCycleCount"/> Setter</param>
    public void SetCycleCount(int value)
    {
        cycleCount = value;
    }
    /// <returns>Whether this is a <see cref="Velbebex.Automotive.TriggerTypes.Time"/> or <see cref="Velbebex.Automotive.TriggerTypes.Event"/> analysis.</returns>
    public Velbebex.Automotive.TriggerTypes GetTriggerType() => triggerType;
    /// <param name="value"><see cref="GetTriggerType"/> Setter</param>
    private void SetTriggerType(Velbebex.Automotive.TriggerTypes value)
    {
        triggerType = value;
    }
    /// <returns>Whether the measurements are considered noise</returns>
    public bool IsNoiseDetected() => noiseDetected;
    /// <param name="value"><see cref="IsNoiseDetected"/> Setter</param>
    private void SetNoiseDetected(bool value)
    {
        noiseDetected = value;
    }
    /// <returns>The results of each Cylinder for the current cycle</returns>
    public CylinderSpec[]? GetResults()
    {
        // Returns the array built by the last successful TryBuildResults, or null if none has
        // succeeded yet.
        lock (syncRoot)
            return results;
    }
    /// <param name="value"><see cref="GetResults"/> Setter</param>
    private void SetResults(CylinderSpec[] value)
    {
        results = value;
    }
    /// <summary>
    /// A user readable string representing no successful <see cref="CylinderBalanceAnalyzeResult"/>(s)
    /// </summary>
    /// <remarks>If there is no RPM or the balance score is too low, a warning is returned
    /// even though the analysis gave none.</remarks>
    public string? GetWarning()
    {
        if (string.IsNullOrEmpty(warning) is false)
        {
            return warning;
        }
        else if (GetRpm() == 0 || GetLevel() < ConstantTables.GetDouble(7))
        {
            return StringResources.LookupString(24922);
        }
        else
        {
            return null;
        }
    }
    /// <param name="warning">Why the operation was unable to fulfill the requirements of the successful <see cref="CylinderBalanceAnalyzeResult"/></param>
    private void SetWarning(string? warning)
    {
        this.warning = warning;
    }
    /// <summary>
    /// Gets the average RPM over the <see cref="CylinderBalanceAnalyzeResult.CycleCount"/>.
    /// </summary>
    /// <returns>The RPM</returns>
    internal int GetRpm()
    {
        return rpm;
    }
    internal void SetRpm(int value)
    {
        rpm = value;
    }
    /// <summary>
    /// Gets the balance score of the last analysis.
    /// </summary>
    /// <returns>The balance score</returns>
    internal double GetLevel()
    {
        return level;
    }
    internal void SetLevel(double value)
    {
        level = value;
    }
    /// <summary>
    /// Steps to the next cycle and builds the results of each Cylinder for it
    /// </summary>
    /// <returns>Whether there was a cycle to build the results for</returns>
    public bool TryBuildResults()
    {
        bool ready;
        lock (syncRoot)
        {
            // cycleCount is clamped to the last cycle index, so a call past the end returns false
            // and keeps the previous results. With 3 cycles and cycleCount 2, next is 3 and
            // cycleCount stays 2.
            int next = GetCycleCount() + 1;
            SetCycleCount(Math.Min(next, cylinderHistory[0].Count() - 1));

            // Every history is taken to hold as many cycles as cylinder 0. An
            // IndexOutOfRangeException while building a spec is rethrown with the cylinder count.
            if (next < cylinderHistory[0].Count())
            {
                var list = new List<CylinderSpec>(cylinderHistory.Length);
                for (int i = 0; i < cylinderHistory.Length; i++)
                {
                    try
                    {
                        list.Add(new CylinderSpec(cylinderHistory[i], GetCycleCount()));
                    }
                    catch (IndexOutOfRangeException ex)
                    {
                        throw new InvalidOperationException(string.Format(StringResources.LookupString(24880), cylinderHistory.Length), ex);
                    }
                }
                SetResults(list.ToArray());
                ready = true;
            }
            else
            {
                ready = false;
            }
        }
        return ready;
    }
    /// <summary>
    /// Update the values of this result using a new <see cref="CylinderBalanceAnalyzeResult"/>.
    /// </summary>
    /// <param name="result">A new set of <see cref="CylinderBalanceAnalyzeResult"/>(s)</param>
    /// <param name="anyway">Add the Cylinders even when there is a warning</param>
    public void Analyze(CylinderBalanceAnalyzeResult result, bool anyway)
    {
        lock (syncRoot)
        {
            // These fields are set before the early return below. So trigger type, RPM, level and
            // warning reflect the latest analysis even when its cylinders are not recorded,
            // including when it gives no cylinder array.
            SetTriggerType(result.TriggerType);

            // Current results
            SetRpm((int)result.Rpm);
            cylinderMaxMisfireCount = result.CylinderMaxMisfireIndex;
            SetWarning(result.Warning);
            SetLevel(CylinderBalanceAnalysis.ComputeBalanceScore(result));

            if (result.Cylinder is null || (!anyway && !string.IsNullOrEmpty(GetWarning())))
            {
                return;
            }

            // The loop goes by result.CylinderCount. An index past either array becomes an
            // InvalidOperationException.
            for (int i = 0; i < result.CylinderCount; i++)
            {
                try
                {
                    Cylinder cylinder = result.Cylinder[i];
                    CylinderHistory history = cylinderHistory[i];
                    // A single cylinder with both misfire factor and average under the threshold
                    // marks the whole tracker as not noise.
                    if (cylinder.MisfireFactor <= ConstantTables.GetDouble(14) && cylinder.Average < ConstantTables.GetDouble(14))
                        SetNoiseDetected(false);

                    history.Add2(result.CycleCount, cylinder);
                }
                catch (IndexOutOfRangeException ex)
                {
                    throw new InvalidOperationException(string.Format(StringResources.LookupString(25020), cylinderHistory.Length), ex);
                }
            }

            // Advances one cycle, so each recorded analysis moves the built results forward by
            // one.
            _ = TryBuildResults();
        }
    }
    /// <summary>
    /// Deserializes a <see cref="CylinderBalanceTracker"/>, using <paramref name="reader"/>.
    /// </summary>
    /// <remarks>Inverse operation of <see cref="Write(BinaryWriter)"/></remarks>
    /// <param name="reader">The input buffer</param>
    /// <param name="version"><paramref name="reader"/>'s version</param>
    /// <returns>The deserialized <see cref="CylinderBalanceTracker"/></returns>
    internal static CylinderBalanceTracker Read(BinaryReader reader, Version version)
    {
        bool noiseDetected = reader.ReadBoolean();
        Velbebex.Automotive.TriggerTypes triggerType = (Velbebex.Automotive.TriggerTypes)reader.ReadInt32();
        int rpm = reader.ReadInt32();
        // Streams before version 3.1 carry no level, so a default from the constant table is used.
        // Field order must match Write, which always writes the 3.1 layout including level.
        double level = version >= new Version(3, 1) ? reader.ReadDouble() : ConstantTables.GetDouble(10);
        int cylinderMaxMisfireCount = reader.ReadInt32();
        // Number of cylinder histories, as written by Write.
        int count = reader.ReadInt32();

        CylinderHistory[] cylinders = new CylinderHistory[count];
        for (int index = 0; index < count; index++)
        {
            cylinders[index] = CylinderHistory.Read(reader);
        }

        return new CylinderBalanceTracker(cylinders, noiseDetected, triggerType, rpm, level, cylinderMaxMisfireCount);
    }
    /// <summary>
    /// Serializes the parameter, using the <paramref name="binaryWriter"/>.
    /// </summary>
    /// <remarks>Inverse operation of <see cref="Read(BinaryReader, Version)"/></remarks>
    /// <param name="binaryWriter">The output buffer</param>
    internal void Write(BinaryWriter binaryWriter)
    {
        lock (syncRoot)
        {
            binaryWriter.Write(IsNoiseDetected());
            binaryWriter.Write((int)GetTriggerType());
            binaryWriter.Write(GetRpm());
            binaryWriter.Write(GetLevel());
            binaryWriter.Write(cylinderMaxMisfireCount);

            // For deserialization
            binaryWriter.Write(cylinderHistory.Length);
            for (int index = 0; index < cylinderHistory.Length; index++)
            {
                cylinderHistory[index].Write(binaryWriter);
            }
        }
    }
    #endregion

    /// <summary>
    /// A history of measurements for a single engine Cylinder (including misfires & amplitudes).
    /// </summary>
    internal class CylinderHistory
    {
        #region Fields
        /// <summary>
        /// misfireCounts holds the running total of the cycleCount passed to Add2, and
        /// cumulativeCounts the running total of Cylinder.MisfireCount. All three lists grow by one
        /// per Add2.
        /// </summary>
        private readonly List<int> misfireCounts;
        private readonly List<int> cumulativeCounts;
        private readonly List<Cylinder> cylinders;
        #endregion
        #region Constructor
        /// <summary>
        /// Empty constructor.
        /// </summary>
        public CylinderHistory()
        {
            misfireCounts = new List<int>();
            cumulativeCounts = new List<int>();
            cylinders = new List<Cylinder>();
        }
        #endregion
        #region Constructor (Deserialization)
        /// <summary>
        /// Constructor only used for deserialization
        /// </summary>
        private CylinderHistory(List<int> misfireCounts, List<int> cumulativeCounts, List<Cylinder> cylinders)
        {
            // Set constructor values
            this.misfireCounts = misfireCounts;
            this.cylinders = cylinders;
            this.cumulativeCounts = cumulativeCounts;
        }
        #endregion
        #region Methods
        /// <returns>The number of cycles that have been added</returns>
        public int Count()
        {
            // The cycle count is the length of misfireCounts; the other two lists always have the
            // same length.
            return GetMisfireCounts().Count;
        }
        /// <returns>The running total of the cycle counts</returns>
        internal List<int> GetMisfireCounts()
        {
            return misfireCounts;
        }
        /// <returns>The running total of the <see cref="Cylinder.MisfireCount"/></returns>
        internal List<int> GetCumulativeCounts()
        {
            return cumulativeCounts;
        }
        /// <returns>Each added <see cref="Cylinder"/></returns>
        internal List<Cylinder> GetCylinders()
        {
            return cylinders;
        }
        /// <summary>
        /// Deserializes a <see cref="CylinderHistory"/>, using <paramref name="reader"/>.
        /// </summary>
        /// <remarks>Inverse operation of <see cref="Write(BinaryWriter)"/></remarks>
        /// <param name="reader">The input buffer</param>
        /// <returns>The deserialized <see cref="CylinderHistory"/></returns>
        internal static CylinderHistory Read(BinaryReader reader)
        {
            List<int> misfireCounts = new();
            List<int> cumulativeCounts = new();
            List<Cylinder> cylinders = new();
            // One count precedes three blocks of that length: cycle totals, misfire totals, then
            // cylinders, in Write's order.
            int count = reader.ReadInt32();

            for (int index = 0; index < count; index++)
            {
                misfireCounts.Add(reader.ReadInt32());
            }

            for (int index = 0; index < count; index++)
            {
                cumulativeCounts.Add(reader.ReadInt32());
            }

            for (int index = 0; index < count; index++)
            {
                cylinders.Add(Cylinder.Deserialize(reader));
            }

            return new CylinderHistory(misfireCounts, cumulativeCounts, cylinders);
        }
        /// <summary>
        /// Adds the <paramref name="cycleCount"/> & the <paramref name="cylinder"/> <see cref="Cylinder.MisfireCount"/> to the running totals
        /// </summary>
        /// <param name="cycleCount">The cycle count of the associated <see cref="Cylinder.MisfireCount"/></param>
        /// <param name="cylinder">The <see cref="Cylinder"/> for the call.</param>
        internal void Add2(int cycleCount, Cylinder cylinder)
        {
            // cumulativeCounts must be appended before misfireCounts. Count() reads misfireCounts,
            // so both lines see the old count and the previous totals. With misfireCounts ending 5
            // and cumulativeCounts ending 2, Add2(3, a cylinder with MisfireCount 1) appends 8 and
            // 3.
            GetCumulativeCounts().Add((Count() == 0 ? 0 : GetCumulativeCounts()[Count() - 1]) + cylinder.MisfireCount);
            GetMisfireCounts().Add((Count() == 0 ? 0 : GetMisfireCounts()[Count() - 1]) + cycleCount);
            GetCylinders().Add(cylinder);
        }
        /// <summary>
        /// Gets the <see cref="Cylinder.Average"/>, from the provided <paramref name="index"/>
        /// </summary>
        /// <param name="index">The index of the <see cref="Cylinder"/></param>
        /// <returns>The value mentioned in the summary</returns>
        internal float GetAverage(int index)
        {
            return GetCylinders()[index].Average;
        }
        /// <summary>
        /// Serializes the parameter, using the <paramref name="binaryWriter"/>.
        /// </summary>
        /// <remarks>Inverse operation of <see cref="Read(BinaryReader)"/></remarks>
        /// <param name="binaryWriter">The output buffer</param>
        internal void Write(BinaryWriter binaryWriter)
        {
            // For deserialization
            binaryWriter.Write(Count());

            // Block order must match Read: cycle totals, misfire totals, then cylinders.
            foreach (var amount in GetMisfireCounts())
            {
                binaryWriter.Write(amount);
            }

            foreach (var total in GetCumulativeCounts())
            {
                binaryWriter.Write(total);
            }

            foreach (var cylinder in GetCylinders())
            {
                cylinder.Serialize(binaryWriter);
            }
        }
        #endregion
    }
}
