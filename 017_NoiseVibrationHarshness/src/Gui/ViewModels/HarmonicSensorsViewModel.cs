/*
 * Builds display tables of vibration amplitudes per sensor kind. Each SensorValueRow carries a
 * name, an amplitude and a unit. VibrationRow formats a set of these into text, putting
 * acceleration units under the accelerometer column and sound-pressure units under the microphone
 * column. VibrationTable holds the rows for one vibration type in a BindingList and keeps
 * IsVisible true exactly while that list has rows, raising PropertyChanged when the value flips.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using MelnoZa.Common;
using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.Vibrations;
using Velbebex.Automotive.DSP;
using BrivaVik.Units;



namespace NoiseVibrationHarshness.Gui.Diagram.ViewModels;

    public class SensorValueRow
    {
        public string Name { get; set; }
        public double Amplitude { get; set; }
        public UnitBase Unit { get; set; }

        public SensorValueRow(string name, double amplitude, UnitBase unit)
        {
            Name = name;
            Amplitude = amplitude;
            Unit = unit;
        }
    }

    public class VibrationRow
    {
        public string VibrationName { get; }
        public string AccelerometerDisplayValue { get; }
        public string MicrophoneDisplayValue { get; }

        internal VibrationRow(string vibrationName, IEnumerable<SensorValueRow> sensorValues)
        {
            VibrationName = vibrationName;
            // If several values fall in the same column kind, the last one wins; a value whose
            // unit is neither kind fills no column, and an unfilled display property stays null.
            foreach (var sensorValue in sensorValues)
            {
                UnitBase unit = sensorValue.Unit;
                string displayValue = NumericFormatter.FormatValue(unit.Create(sensorValue.Amplitude));

                if (AccelerationUnitConverter.IsAcceleration(unit))
                {
                    AccelerometerDisplayValue = displayValue;
                }
                if (unit.IsSoundPressure())
                {
                    MicrophoneDisplayValue = displayValue;
                }
            }
        }

    }
    public class VibrationTable : INotifyPropertyChanged
    {
        public VibrationTable(VibrationType vibrationType)
        {
            VibrationType = vibrationType;
            // Starts empty, so IsVisible keeps its default false until a row is added.
            Rows = [];
            Rows.ListChanged += RowsOnListChanged;
        }

        public VibrationTable(VibrationType vibrationType, IEnumerable<VibrationRow> rows)
        {
            VibrationType = vibrationType;
            BindingList<VibrationRow> tableRows = [];
            foreach (var row in rows)
            {
                tableRows.Add(row);
            }
            Rows = tableRows;
            Rows.ListChanged += RowsOnListChanged;
            // Set directly because the handler was attached after the rows were added, so those
            // additions raised no ListChanged event it could see.
            IsVisible = Rows.Any();
        }

        public VibrationType VibrationType { get; }

        public BindingList<VibrationRow> Rows { get; }

    private bool isVisible;

    public bool IsVisible
    {
        get => isVisible;
        set
        {
            // The comparison stops PropertyChanged from firing when nothing changes, for example
            // on every row added after the first.
            if (value != isVisible)
            {
                isVisible = value;
                OnPropertyChanged();
            }
        }
    }

    private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private void RowsOnListChanged(object sender, ListChangedEventArgs e)
        {
            if (Rows.Any())
            {
                IsVisible = true;
            }
            else
            {
                IsVisible = false;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
