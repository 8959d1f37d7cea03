/*
 * Defines the base for vibration sources that each compute a value from engine rpm, road speed in
 * mph and gear. Vibrations sort by Type, then Order, and two custom pulley vibrations that tie on
 * both are split by their value index. Equality and hashing use only Type and Order. Changing
 * Enabled notifies the shared controller, and a vibration reads as enabled only while it can also
 * calculate.
 */
#nullable enable

using System;

namespace NoiseVibrationHarshness.Vibrations;

public abstract class Vibration : IComparable<Vibration>
{
    private bool _isEnabled;
    private int _indexPosition;

    private readonly float _order;
    private readonly VibrationController _vibrationController;

    protected Vibration(float order, VibrationController vibrationController)
    {
        _order = order;
        _vibrationController = vibrationController;
    }

    public abstract string Tag { get; }

    public abstract string DisplayName { get; }

    public abstract string ToolTipHeader { get; }

    public abstract VibrationType Type { get; }

    public abstract bool CanCalculate { get; }

    public virtual bool Enabled
    {
        // Returns false whenever CanCalculate is false, even if the flag was set, so a vibration
        // that cannot be computed never counts as on.
        get => _isEnabled && CanCalculate;
        set
        {
            // Only a real change reaches the controller, so setting the same value twice raises
            // nothing; the null-conditional call skips notification when no controller was given.
            if (_isEnabled != value)
            {
                _isEnabled = value;
                VibrationController?.OnChanged();
            }
        }
    }

    public int IndexPosition
    {
        get => _indexPosition;
        set => _indexPosition = value;
    }

    protected abstract string ToolTipTextUndecorated { get; }

    public string ToolTipText => ToolTipTextUndecorated;

    public float Order => _order;

    public bool Known
    {
        get { return this is not UnknownVibration; }
    }

    protected VibrationController VibrationController
    {
        get { return _vibrationController; }
    }

    public static bool operator ==(Vibration left, Vibration right)
    {
        return left is not null ? left.Equals(right) : right is null;
    }

    public static bool operator !=(Vibration left, Vibration right)
    {
        return !(left == right);
    }

    public static bool operator <(Vibration left, Vibration right)
    {
        return left is not null ? left.CompareTo(right) < 0 : right is not null;
    }

    public static bool operator <=(Vibration left, Vibration right)
    {
        return left is not null ? left.CompareTo(right) <= 0 : true;
    }

    public static bool operator >(Vibration left, Vibration right)
    {
        return left is not null ? left.CompareTo(right) > 0 : false;
    }

    public static bool operator >=(Vibration left, Vibration right)
    {
        return left is not null ? left.CompareTo(right) >= 0 : right is null;
    }

    public virtual bool Equals(Vibration? other)
    {
        if (other is null)
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // Tag, display name and enabled state play no part in equality.
        return Equals(other.Type, Type) && other.Order.Equals(Order);
    }

    public int CompareTo(Vibration? other)
    {
        if (other is null)
        {
            // A non-null vibration sorts before null.
            return -1;
        }

        // For example, with equal types, an Order of 2.0 against 1.5 makes Order.CompareTo
        // positive, so this one sorts after.
        int result = Type.CompareTo(other.Type);

        if (result == 0)
        {
            result = Order.CompareTo(other.Order);
        }
        if (result == 0 &&
            this is CustomPulleyVibration me &&
            other is CustomPulleyVibration otherPulley)
        {
            result = me.CustomPulleyValueIndex.CompareTo(otherPulley.CustomPulleyValueIndex);
        }

        return result;
    }

    public override bool Equals(object? obj)
    {
        if (obj is null)
        {
            return false;
        }

        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        // A CustomVibration argument decides through its own Equals, so the exact runtime-type
        // check below is not applied to it.
        if (obj is CustomVibration cust)
        {
            return cust.Equals(this);
        }

        return obj.GetType() == GetType() && Equals((Vibration)obj);
    }

    public override int GetHashCode()
    {
        // Uses the same two fields as Equals(Vibration), so vibrations that are equal by that
        // method hash alike.
        return (Type.GetHashCode() * 342) ^ Order.GetHashCode();
    }

    public abstract double Calculate(double engineRpm, double roadSpeedInMph, int gear);

    public abstract string GetHelpLink();
}
