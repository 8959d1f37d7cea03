/*
 * Wraps a MeasurementSystems value so it can be shown in a list, giving a localized display name
 * from resources and equality based only on the wrapped value.
 */
namespace MelnoZa.Common;

using System.Globalization;
using MelnoZa.Common.Properties;

public class MeasurementSystemItem
{
    public MeasurementSystemItem(MeasurementSystems value)
    {
        Value = value;
    }

    public MeasurementSystems Value { get; }

    /// <summary>
    /// For Default the text also names the current region's system, for example the Default text
    /// followed by " (Metric)" when RegionInfo.CurrentRegion.IsMetric is true; unlisted values fall
    /// back to the enum name.
    /// </summary>
    public override string ToString()
    {
        var retval = string.Empty;

        switch (Value)
        {
            case MeasurementSystems.UserDefined:
                retval = Properties.Resources.MeasurementSystems_UserDefined;
                break;
            case MeasurementSystems.Default:
                retval = Resources.MeasurementSystems_Default +
                    " (" + (RegionInfo.CurrentRegion.IsMetric ? Resources.MeasurementSystems_Metric : Resources.MeasurementSystems_Imperial) + ")";
                break;
            case MeasurementSystems.Metric:
                retval = Resources.MeasurementSystems_Metric;
                break;
            case MeasurementSystems.Imperial:
                retval = Resources.MeasurementSystems_Imperial;
                break;
            default:
                retval = Value.ToString();
                break;
        }

        return retval;
    }

    public override bool Equals(object? obj)
    {
        if (obj == null)
        {
            return false;
        }

        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        // Uses an exact type match, so an instance of a derived class never equals a base
        // instance.
        if (obj.GetType() != typeof(MeasurementSystemItem))
        {
            return false;
        }

        return Equals((MeasurementSystemItem)obj);
    }

    /// <summary>
    /// Hashes only Value, which matches the equality check.
    /// </summary>
    public override int GetHashCode() => Value.GetHashCode();

    private bool Equals(MeasurementSystemItem? other)
    {
        if (other == null)
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // With two arguments this resolves to the static object.Equals, which compares the boxed
        // enum values by value.
        return Equals(other.Value, Value);
    }
}
