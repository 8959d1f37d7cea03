namespace Velbebex.Automotive.DSP;

/// <summary>
/// Defines the <see cref="FrequencySpike" />
/// </summary>
public class FrequencySpike : IComparable<FrequencySpike>
{
    /// <summary>
    /// Defines the Index
    /// </summary>
    private readonly int Index;

    /// <summary>
    /// Defines the frequency
    /// </summary>
    private readonly float frequency;

    /// <summary>
    /// Defines the magnitude
    /// </summary>
    private readonly float magnitude;

    /// <summary>
    /// Initializes a new instance of the <see cref="FrequencySpike"/> class.
    /// </summary>
    /// <param name="frequency">The frequency<see cref="float"/>.</param>
    /// <param name="magnitude">The magnitude<see cref="float"/>.</param>
    public FrequencySpike(float frequency, float magnitude)
    {
        // This form fixes Index at 0; only the three-argument form records a bin position.
        Index = 0;

        // CompareTo and the < and > operators look at Magnitude alone. Frequency and Index never
        // take part, so two spikes at different frequencies with equal magnitude compare as 0.
        this.frequency = frequency;
        this.magnitude = magnitude;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="FrequencySpike"/> class.
    /// </summary>
    /// <param name="index">The index<see cref="int"/>.</param>
    /// <param name="frequency">The frequency<see cref="float"/>.</param>
    /// <param name="magnitude">The magnitude<see cref="float"/>.</param>
    public FrequencySpike(int index, float frequency, float magnitude)
    {
        // The detector passes the bin of the peak here, and Frequency is that bin times the
        // signal's ScaleX.
        Index = index;

        this.frequency = frequency;
        this.magnitude = magnitude;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="FrequencySpike"/> class.
    /// </summary>
    /// <param name="frequencySpikeEx">The frequencySpikeEx<see cref="FrequencySpike"/>.</param>
    public FrequencySpike(FrequencySpike frequencySpikeEx)
    {
        // Copies all three values. A null argument throws NullReferenceException on the first
        // read, and the < and > operators likewise need non-null operands. CompareTo instead ranks
        // any instance above null.
        Index = frequencySpikeEx.Index;

        frequency = frequencySpikeEx.Frequency;
        magnitude = frequencySpikeEx.Magnitude;
    }

    /// <summary>
    /// Gets the Frequency.
    /// </summary>
    public float Frequency => frequency;

    /// <summary>
    /// Gets the Magnitude.
    /// </summary>
    public float Magnitude => magnitude;

    /// <summary>
    /// The operator >.
    /// </summary>
    /// <param name="left">The left<see cref="FrequencySpike"/>.</param>
    /// <param name="right">The right<see cref="FrequencySpike"/>.</param>
    /// <returns>The <see cref="bool"/>.</returns>
    public static bool operator >(FrequencySpike left, FrequencySpike right) => left.Magnitude > right.Magnitude;

    /// <summary>
    /// The operator <.
    /// </summary>
    /// <param name="left">The left<see cref="FrequencySpike"/>.</param>
    /// <param name="right">The right<see cref="FrequencySpike"/>.</param>
    /// <returns>The <see cref="bool"/>.</returns>
    public static bool operator <(FrequencySpike left, FrequencySpike right) => left.Magnitude < right.Magnitude;

    /// <summary>
    /// The ToString.
    /// </summary>
    /// <returns>The <see cref="string"/>.</returns>
    public override string ToString() => $"{Frequency}, {Magnitude}";

    /// <summary>
    /// The CompareTo.
    /// </summary>
    /// <param name="other">The other<see cref="FrequencySpike"/>.</param>
    /// <returns>The <see cref="int"/>.</returns>
    public int CompareTo(FrequencySpike? other) => other == null ? 1 : Magnitude.CompareTo(other.Magnitude);
}
