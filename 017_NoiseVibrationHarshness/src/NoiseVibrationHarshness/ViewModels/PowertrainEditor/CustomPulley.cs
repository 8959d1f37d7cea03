using CommunityToolkit.Mvvm.ComponentModel;

using NoiseVibrationHarshness.VehicleDetails;

using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace NoiseVibrationHarshness.ViewModels.PowertrainEditor;

/// <summary>
/// Represents a custom pulley with a name, abbreviated name, and a diameter.
/// </summary>
public class CustomPulley : ObservableObject, IEquatable<ReadOnlyCustomPulley>
{
    private readonly int index;
    private string name;
    private string shortName;
    private double value;

    /// <summary>
    /// Initializes a new instance of the <see cref="CustomPulley"/> class.
    /// </summary>
    /// <remarks>
    /// The <paramref name="name"/> and <paramref name="shortName"/> parameter defaults to an empty string.
    /// The <paramref name="value"/> parameter defaults to zero.
    /// </remarks>
    /// <param name="index">The index of the pulley.</param>
    /// <param name="name">The name of the pulley. This parameter is optional.</param>
    /// <param name="shortName">An abridged name for the pulley. Intended for labels and combobox. This parameter is optional.</param>
    /// <param name="value">The diameter of the pulley.</param>
    public CustomPulley(int index, string name = "", string shortName = "", double value = 0d)
    {
        this.index = index;
        this.name = name;
        this.shortName = shortName;
        this.value = value;
    }

    /// <summary>
    /// Gets the index of the pulley.
    /// </summary>
    public int Index => index;

    /// <summary>
    /// Gets or sets the name of the pulley. Setting it also updates <see cref="ShortName"/>.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public string Name
    {
        get => name;
        set
        {
            if (!global::System.Collections.Generic.EqualityComparer<string>.Default.Equals(name, value))
            {
                OnPropertyChanging(nameof(Name));
                name = value;
                // This runs before Name's changed notification, so ShortName raises its own events
                // first, and any hand-set ShortName is overwritten.
                UpdateShortName(value);
                OnPropertyChanged(nameof(Name));
            }
        }
    }

    /// <summary>
    /// Gets or sets the abridged name for the pulley. Intended for labels and combobox.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public string ShortName
    {
        get => shortName;
        set
        {
            if (!global::System.Collections.Generic.EqualityComparer<string>.Default.Equals(shortName, value))
            {
                OnPropertyChanging(nameof(ShortName));
                shortName = value;
                OnPropertyChanged(nameof(ShortName));
            }
        }
    }

    /// <summary>
    /// Gets or sets the diameter of the pulley.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public double Value
    {
        get => value;
        set
        {
            // NaN compares equal to NaN here, so assigning NaN twice raises no change.
            if (!global::System.Collections.Generic.EqualityComparer<double>.Default.Equals(this.value, value))
            {
                OnPropertyChanging(nameof(Value));
                this.value = value;
                OnPropertyChanged(nameof(Value));
            }
        }
    }

    /// <summary>
    /// Creates a read-only copy of this pulley.
    /// </summary>
    /// <returns>A ReadOnlyCustomPulley.</returns>
    public ReadOnlyCustomPulley AsReadOnly()
    {
        // The copy leaves out Index.
        return new ReadOnlyCustomPulley(Name, ShortName, Value);
    }

    /// <summary>
    /// Returns a value indicating whether this pulley holds no data.
    /// </summary>
    /// <returns><see langword="true" /> if the name and short name are empty and the value is zero.</returns>
    public bool IsEmpty()
    {
        // A null Name or ShortName counts as empty here.
        return string.IsNullOrEmpty(Name)
            && string.IsNullOrEmpty(ShortName)
            && Value == 0;
    }

    /// <summary>
    /// Returns a value indicating whether this instance is equal to a specified <see cref="ReadOnlyCustomPulley"/>.
    /// </summary>
    /// <param name="other">The pulley to compare with.</param>
    /// <returns><see langword="true" /> if this pulley has the same shortName, name, and value.</returns>
    public bool Equals(ReadOnlyCustomPulley? other)
    {
        // Index is not compared, because the read-only copy does not carry it.
        return !(other is null
            || other.Name != Name
            || other.ShortName != ShortName
            || other.Value != Value);
    }

    private void UpdateShortName(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            // An empty or null name clears ShortName through its setter, so the change is still
            // notified.
            ShortName = string.Empty;
            return;
        }

        // The first character keeps its original case; only letters that follow a dot are
        // uppercased.
        char firstChar = value[0];
        StringBuilder result = new StringBuilder(firstChar.ToString());

        // The bound stops one short of the end so value[i + 1] stays in range, and a trailing dot
        // adds nothing. For example, "front.crank.pulley" gives "fCP".
        for (int i = 0; i < value.Length - 1; i++)
        {
            if (value[i] == '.')
            {
                char letter = value[i + 1];

                // The result is capped at five characters, and the scan stops once the cap is
                // reached.
                if (result.Length < 5)
                {
                    // A doubled dot adds nothing at the first dot, so "a..b" gives "aB".
                    if (letter != '.')
                    {
                        result.Append(char.ToUpper(letter));
                    }
                }
                else
                {
                    break;
                }
            }
        }

        ShortName = result.ToString();
    }
}
