/*
 * Numeric setting that keeps a magnitude and a unit base and exposes them together as a Unit
 * value. Value accepts a Unit, a UnitBase (which resets the magnitude to 0), a double in the
 * current base, or a string the unit parser understands. Any other input throws
 * NotSupportedException. Text typed into the control is parsed when it loses focus, clamped to
 * Limits, and stored in the magnitude field.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using BrivaVik.Ranges;
using BrivaVik.Units;

namespace MelnoZa.Common.Options;

public class UnitOption : DoubleOption {
    private double unit;
    private UnitBase unitBase;

    public UnitOption(string name, Unit unit)
        : base(name) {
        unitBase = unit.Base;
        Value = DefaultValue = unit.Value;
    }

    /// <summary>
    /// This overload leaves the magnitude at 0 and assigns neither Value nor DefaultValue.
    /// </summary>
    public UnitOption(string name, UnitBase unit)
        : base(name) {
        unitBase = unit;
    }

    public UnitOption(string name, Unit unit, double min, double max)
        : base(name, unit.Value, min, max) {
        unitBase = unit.Base;
        Value = DefaultValue = unit.Value;
    }

    public override object? Value {
        get => unitBase.Create(unit);
        set {
            var oldValue = unitBase.Create(unit);

            if (value is Unit u) {
                unitBase = u.Base;
                unit = u.Value;
            } else if (value is UnitBase ub) {
                unitBase = ub;
                unit = 0;
            } else if (value is double d)
                unit = d;
            else if (value is string s && TorleLia.BrivaVik.Core.Units.UnitTools.FastParse(s, out var us)) {
                unitBase = us.Base;
                unit = us.Value;
            } else
                throw new NotSupportedException(
                    $"Unsupported value of type {value?.GetType().Name} for option type: {GetType().Name}");

            // Changed fires when the resulting unit value or its base differs from the old one.
            // The control is refreshed in every case.
            if (Value is Unit newValue && newValue != oldValue || unitBase != oldValue.Base)
                OnChanged();

            UpdateControl();
        }
    }

    public override void UpdateControl() {
        if (Control is not { } c)
            return;

        c.Text = unitBase.ToString(unit);
    }

    protected override void OnEnabledChanged() {
        var textBox = Control;
        if (textBox is not null)
            textBox.Enabled = Enabled;

        base.OnEnabledChanged();
    }

    protected override void ControlLostFocus(object? sender, EventArgs e) {
        // If parsing fails, a message is shown and the text is restored from the stored value.
        if (Control is null || !unitBase.TryParse(Control.Text, out var value)) {
            MessageBox.Show($"{Properties.Resources.MessagePart_CouldNotParse} '{Control?.Text}'.{Environment.NewLine}{Properties.Resources.MessagePart_SettingToPrevious}",
                Name);
            UpdateControl();
            return;
        }

        // When the magnitude is unchanged, the control only redraws the stored value and nothing
        // is traced.
        if (unit == value.Value) {
            UpdateControl();
            return;
        }

        // Out-of-range input is reported and then clamped to the nearest limit; with limits 0 to
        // 10, entering 12 stores 10.
        if (Limits.Excludes(value.Value)) {
            MessageBox.Show(
                $"{Properties.Resources.MessagePart_TheValue} '{value}'{Properties.Resources.MessagePart_ValueNotWithingRange}. Valid range is: {unitBase.ToString(Limits.Low)} to {unitBase.ToString(Limits.High)}.",
                Name);

            if (value.Value > Limits.High)
                value.Value = Limits.High;
            else if (value.Value < Limits.Low)
                value.Value = Limits.Low;
        }

        TraceValueChangedByUI(unitBase.ToString(unit), $"{value} ({unitBase.ToString(value.Value)}");

        // Writing the field directly, instead of going through Value, raises no Changed event and
        // ignores any unit base parsed from the text.
        unit = value.Value;
        UpdateControl();
    }
}
