namespace Velbebex.Automotive.CrankSensor;

/// <summary>
/// Class to get access to crank read only properties
/// </summary>
public class CrankSignalInfo
{
    /// <summary>
    /// Count of the number of teeth
    /// </summary>
    private int _toothCount;

    /// <summary>
    /// Count of the number of missing teeth
    /// </summary>
    private int _missingToothCount;

    /// <summary>
    /// Time at which the tooth is detected
    /// </summary>
    private double[] _crossingTime;

    /// <summary>
    /// Tooth Index
    /// </summary>
    private int[] _toothIndex;

    /// <summary>
    /// Revolutions per minute
    /// </summary>
    private double _rpm;

    /// <summary>
    /// Gets the tooth count.
    /// </summary>
    /// <value>
    /// Tooth count.
    /// </value>
    public int ToothCount
    {
        get => _toothCount;
        set => _toothCount = value;
    }
    /// <summary>
    /// The number of teeth absent in the gap. ToothCount includes these, so the physical count is
    /// ToothCount - MissingToothCount.
    /// </summary>
    public int MissingToothCount
    {
        get => _missingToothCount;
        set => _missingToothCount = value;
    }

    /// <summary>
    /// Gets the crossing time.
    /// </summary>
    /// <value>
    /// Array of CrossingTime
    /// </value>
    public double[] CrossingTime
    {
        // Seconds, computed from the signal's OffsetX and ScaleX, with one entry per detected
        // crossing.
        get => _crossingTime;
        set => _crossingTime = value;
    }

    /// <summary>
    /// Gets the tooth index.
    /// </summary>
    /// <value>
    /// Array of tooth index.
    /// </value>
    public int[] ToothIndex
    {
        // One entry per crossing, running from 0 to the physical tooth count - 1. Entries before
        // the first gap can be negative.
        get => _toothIndex;
        set => _toothIndex = value;
    }

    /// <summary>
    /// Gets the revolutions per minute.
    /// </summary>
    /// <value>
    /// Revolutions per minute.
    /// </value>
    public double Rpm
    {
        get => _rpm;
        set => _rpm = value;
    }
}
