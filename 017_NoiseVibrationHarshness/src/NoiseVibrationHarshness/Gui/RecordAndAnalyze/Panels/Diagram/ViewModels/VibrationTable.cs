/*
 * Builds the rows and tables that a diagram panel binds to for showing vibration amplitudes.
 * VibrationRow takes a vibration name and its sensor readings and turns them into display strings,
 * placing each reading in the accelerometer or microphone column by its unit. VibrationTable keeps
 * such rows for one vibration type in a BindingList and exposes an IsVisible flag that it reports
 * to bound views through PropertyChanged.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using MelnoZa.Common;
using NoiseVibrationHarshness.Vibrations;
using Velbebex.Automotive.DSP;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze.Panels.Diagram.ViewModels;

public record SensorValueRow(string Name, double Amplitude, UnitBase Unit);

public class VibrationRow
{
    private readonly string vibName;
    private readonly string accelerometerDisplayValue = string.Empty;
    private readonly string microphoneDisplayValue = string.Empty;

    internal VibrationRow(string Name, IEnumerable<SensorValueRow> Rows)
    {
        vibName = Name;

        // Each reading is formatted once. If several readings share a unit kind, the last one
        // wins, and a column with no matching reading keeps the empty string.
        foreach (SensorValueRow row in Rows)
        {
            UnitBase unit = row.Unit;
            string displayValue = NumericFormatter.FormatValue(unit.Create(row.Amplitude));

            if (unit.IsAcceleration())
            {
                accelerometerDisplayValue = displayValue;
            }

            if (unit.IsSoundPressure())
            {
                microphoneDisplayValue = displayValue;
            }
        }
    }

    public string VibrationName => vibName;

    public string AccelerometerDisplayValue => accelerometerDisplayValue;

    public string MicrophoneDisplayValue => microphoneDisplayValue;
}

public class VibrationTable : INotifyPropertyChanged
{
    private readonly VibrationType vibType;
    private readonly BindingList<VibrationRow> rows;
    private bool visible;

    public VibrationTable(VibrationType vibrationType)
    {
        vibType = vibrationType;
        rows = new BindingList<VibrationRow>();

        // Any add, remove or reset recomputes visibility, so the table shows once it holds a row
        // and hides when it is emptied.
        Rows.ListChanged += (_, _) => IsVisible = Rows.Any();
    }

    public VibrationTable(VibrationType vibrationType, IEnumerable<VibrationRow> rows)
    {
        vibType = vibrationType;
        var newRows = new BindingList<VibrationRow>();

        foreach (VibrationRow row in rows)
        {
            newRows.Add(row);
        }

        this.rows = newRows;
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public VibrationType VibrationType => vibType;

    public BindingList<VibrationRow> Rows => rows;

    public bool IsVisible
    {
        get => visible;
        set
        {
            // The early return raises PropertyChanged only on a real change, so list changes that
            // leave rows in place send no repeat notifications.
            if (value == visible)
            {
                return;
            }

            visible = value;
            OnPropertyChanged();
        }
    }

    private void OnPropertyChanged([CallerMemberName] string name = "")
    {
        // The handler is read once into a local, so a subscriber that detaches between the check
        // and the call cannot cause a null dereference.
        PropertyChangedEventHandler? handler = PropertyChanged;
        handler?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
