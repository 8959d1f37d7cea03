/*
 * A Windows Forms user control that shows one NVHBox per box configuration, stacked in a
 * single-column table layout, and keeps that stack in step with a list of configurations. Callers
 * register handlers through SubscribeToChangedEvents, and each box is built with private callbacks
 * that pass its edits, with their int argument, on to those handlers. Methods that read or change
 * the box list hold _lock, so resizing and per-box updates don't interleave. SetVibrationSettings
 * should run before voltage ranges or channel-count flags are resolved: while it is null, boxes
 * get null available ranges and the channel-count update does nothing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using MelnoZa.Common.Interfaces;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;
using NoiseVibrationHarshness.Settings.HardwareConfiguration.Axes;
using NoiseVibrationHarshness.Settings.HardwareConfiguration.Sensor;
using Velbebex.Collections.Generic;

namespace NoiseVibrationHarshness.Gui.ChannelSetup;

public partial class NVHBoxContainer : UserControl
{
    /// <summary>
    /// Kept index-aligned with the layout panel's Controls, because boxes are added to and removed
    /// from the end of both together, so index i names the same box in each.
    /// </summary>
    private readonly List<NVHBox> _boxes;
    private readonly Lock _lock = new();
    private VibrationSettings? _vibrationSettings;
    /// <summary>
    /// These are multicast delegates, so each call to SubscribeToChangedEvents adds handlers and a
    /// repeated subscription makes a handler run more than once.
    /// </summary>
    private Action<Axis, bool, int>? _axisChanged;
    private Action<Interface, int>? _interfaceChanged;
    private Action<SensorInput, int>? _sensorChanged;
    private Action<IVoltageRange, int>? _voltageRangeChanged;
    private Action<string, int>? _sensorNotesChanged;
    private Action<SensorOrientation, int>? _sensorOrientationChanged;
    private System.ComponentModel.IContainer? components;
    private TableLayoutPanel _vibrationBoxTableLayoutPanel;
    
    public NVHBoxContainer()
    {
        InitializeComponent();
        _boxes = [];
    }
    
    public static bool NvhBoxConfigurationsMatchSettingsInNvhBoxControls(
        //the list containing the NVHBoxConfigurations as represented in the settings file 
        IEnumerable<NvhBoxConfiguration> nvhBoxConfigurations,
        //the list containing the NVHBoxes the user sees on screen
        IEnumerable<NVHBox> nvhBoxes)
    {
        // Pairs configurations and boxes by position and compares mode, interface, sensor and
        // voltage range bundled as a Quadruple; notes, orientation and axes are not compared, and
        // lists of different length give false.
        return nvhBoxConfigurations.Select(nvhBoxConfiguration =>
                new Quadruple<NvhBoxMode, Interface, SensorInput, IVoltageRange>(nvhBoxConfiguration.NvhBoxMode,
                    nvhBoxConfiguration.Interface, nvhBoxConfiguration.Sensor, nvhBoxConfiguration.VoltageRange))
            .SequenceEqual(nvhBoxes.Select(nvhBox
                => new Quadruple<NvhBoxMode, Interface, SensorInput, IVoltageRange>(nvhBox.NvhMode,
                    nvhBox.Interface, nvhBox.Sensor, nvhBox.VoltageRange)));
    }

    public void SetEnabledStateForNvhBoxControls(bool enabled)
    {
        using (_lock.EnterScope())
            _boxes.ForEach(nvhBox => nvhBox.Enabled = enabled);
    }

    public void ResetOnScreenSignalQualityIndicators()
    {
        using (_lock.EnterScope())
            _boxes.ForEach(nvhBox => nvhBox.ResetOnScreenSignalQualityIndicator());
    }

    public void SetVibrationSignalQuality(double maxAmplitude, int boxIndex)
    {
        using (_lock.EnterScope())
            if (_boxes.Count > boxIndex)
                _boxes[boxIndex].SetSignalQuality(maxAmplitude);
    }

    public void SubscribeToChangedEvents(Action<Axis, bool, int> axisChanged, Action<Interface, int> interfaceChanged,
        Action<SensorInput, int> sensorChanged, Action<string, int> sensorNotesChanged,
        Action<SensorOrientation, int> sensorOrientationChanged,
        Action<IVoltageRange, int> voltageRangeChanged)
    {
        _axisChanged += axisChanged;
        _interfaceChanged += interfaceChanged;
        _sensorChanged += sensorChanged;
        _voltageRangeChanged += voltageRangeChanged;
        _sensorNotesChanged += sensorNotesChanged;
        _sensorOrientationChanged += sensorOrientationChanged;
    }

    public void MakeNvhBoxControlsReflectConfigurations(IReadOnlyList<NvhBoxConfiguration> configurations)
    {
        using (_lock.EnterScope())
        {
            // When the screen already matches, resizing and the per-box update are skipped.
            if (NvhBoxConfigurationsMatchSettingsInNvhBoxControls(configurations, _boxes)) return;

            // With 5 boxes and 3 configurations, difference is -2 and the loop below runs for i =
            // 0 and -1, removing two boxes from the end; with equal counts but differing values,
            // difference is 0, so nothing is removed and only the update runs.
            var difference = configurations.Count - _boxes.Count;
            if (difference <= 0)
            {
                for (var i = 0; i > difference; i--)
                {
                    _boxes.RemoveLastItem();
                    // The panel control is removed together with the list entry so the two stay
                    // aligned by index.
                    _vibrationBoxTableLayoutPanel.Controls.RemoveLastItem();
                }
            }
            else
            {
                AddNvhBox(difference);
            }

            // By this point the box count equals the configuration count.
            UpdateNvhBoxControlsToReflectConfigurations(configurations);
        }
    }

    public void UpdateSensorLists(IReadOnlyList<NvhBoxConfiguration> configurations)
    {
        using (_lock.EnterScope())
        {
            // Only acts when counts already match; a caller with a different count has to resize
            // through MakeNvhBoxControlsReflectConfigurations first.
            if (configurations == null ||
                _boxes == null || configurations.Count != _boxes.Count)
                return;
            
            UpdateNvhBoxControlsToReflectConfigurations(configurations);
        }
    }

    public void UpdateVoltageRanges(IReadOnlyList<NvhBoxConfiguration> configurations)
    {
        using (_lock.EnterScope())
        {
            var i = 0;
            // Configurations are read by the box's position, so the list needs at least as many
            // entries as there are boxes, or the indexer throws; extra entries are ignored.
            foreach (var nvhBox in _boxes)
            {
                var configuration = configurations[i++];
                SetVibrationBoxVoltageRange(configuration, nvhBox);
            }
        }
    }

    public void SetVibrationSettings(VibrationSettings vibrationSettings)
    {
        _vibrationSettings = vibrationSettings;
    }

    /// <summary>
    /// Only the voltage range of the box at boxIndex is refreshed, and an index out of range
    /// throws.
    /// </summary>
    internal void ApplyConfigurationToBox(NvhBoxConfiguration configuration, int boxIndex)
    {
        using (_lock.EnterScope())
        {
            var control = _boxes[boxIndex];
            SetVibrationBoxVoltageRange(configuration, control);
        }
    }
    
    private void AddNvhBox(int difference)
    {
        for (var i = 0; i < difference; i++)
        {
            // The int argument each box reports is passed on unchanged to the subscribed handlers.
            var control = new NVHBox(OnVibrationBoxAxisChanged, OnVibrationBoxInterfaceChanged,
                OnVibrationBoxSensorChanged, OnVibrationBoxOnVoltageRangeChanged,
                OnSensorNotesChanged, OnSensorOrientationChanged);
            _boxes.Add(control);
            // The row is the current control count, so with 2 boxes present the new one goes to
            // row 2, below the others.
            _vibrationBoxTableLayoutPanel.Controls.Add(control, 0, _vibrationBoxTableLayoutPanel.Controls.Count);
        }
    }
    
    private void OnSensorOrientationChanged(SensorOrientation orientation, int obj)
    {
        _sensorOrientationChanged?.Invoke(orientation, obj);
    }
    
    private void OnSensorNotesChanged(string notes, int obj)
    {
        _sensorNotesChanged?.Invoke(notes, obj);
    }

    private void OnVibrationBoxAxisChanged(Axis axis, bool isChecked, int index)
    {
        _axisChanged?.Invoke(axis, isChecked, index);
    }
    
    public void NvhBoxConfigurationSensorChanged(int boxIndex, SensorInput sensor)
    {
        using (_lock.EnterScope())
        {
            // Sets the displayed sensor directly, with no bounds check on boxIndex.
            _boxes[boxIndex].Sensor = sensor;
        }
    }

    private void OnVibrationBoxInterfaceChanged(Interface obj, int index)
    {
        _interfaceChanged?.Invoke(obj, index);
    }

    private void OnVibrationBoxSensorChanged(SensorInput sensor, int boxIndex)
    {
        _sensorChanged?.Invoke(sensor, boxIndex);
    }
    
    public void UpdateEachNvhBoxControlsIsLessThanThreeChannelsProperty()
    {
        using (_lock.EnterScope())
        {
            // Null when the settings or their converter are absent, in which case the boxes are
            // left as they are.
            var hasLessThanThreeChannels = _vibrationSettings?.Converter?.HasLessThanThreeChannels;
            if (hasLessThanThreeChannels == null) return;
            
            foreach (var nvhBox in _boxes)
                nvhBox.SetIsLessThan3Channels(hasLessThanThreeChannels.Value, new InvertedChannelBehaviour());
        }
    }

    private void OnVibrationBoxOnVoltageRangeChanged(IVoltageRange obj, int index)
    {
        _voltageRangeChanged?.Invoke(obj, index);
    }

    private void SetVibrationBoxVoltageRange(NvhBoxConfiguration nvhBoxConfiguration,
        NVHBox nvhBoxToUpdate)
    {
        // Null while no settings are set, which then flows into the box and into the lookups
        // below.
        var availableVoltageRange = _vibrationSettings?.GetAvailableVoltageRanges(nvhBoxConfiguration);

        nvhBoxToUpdate.SetAvailableVoltageRanges(availableVoltageRange);

        // Matches by Text, so the configuration ends up holding the instance from the available
        // list; SingleOrDefault throws if two available ranges share that text.
        var voltageRangeInNvhBoxConfiguration = availableVoltageRange?.GetVoltageRanges().SingleOrDefault(range
            => range.Text == nvhBoxConfiguration.VoltageRange.Text);

        // If available texts are A and B and the configuration says C, no match is found and the
        // default range of the list is used.
        voltageRangeInNvhBoxConfiguration ??=
            VoltageRange.GetDefaultVoltageRange(availableVoltageRange?.GetVoltageRanges());

        // This writes back into the caller's configuration object; if neither step yields a range,
        // the configuration keeps its old range, and the box then shows that.
        if (voltageRangeInNvhBoxConfiguration != null)
            nvhBoxConfiguration.VoltageRange = voltageRangeInNvhBoxConfiguration;

        nvhBoxToUpdate.VoltageRange = nvhBoxConfiguration.VoltageRange;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Only the designer component container is disposed here; the boxes are child controls
            // and are disposed through the base class.
            components?.Dispose();
        }

        base.Dispose(disposing);
    }
    
    #region Component Designer generated code

    /// <summary>
    ///     Required method for Designer support - do not modify
    ///     the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        _vibrationBoxTableLayoutPanel = new TableLayoutPanel();
        SuspendLayout();
        // 
        // _vibrationBoxTableLayoutPanel
        // 
        _vibrationBoxTableLayoutPanel.Name = "_vibrationBoxTableLayoutPanel";
        AutoSizeMode = AutoSizeMode.GrowAndShrink;
        AutoScaleMode = AutoScaleMode.Font;
        _vibrationBoxTableLayoutPanel.Location = new Point(0, 0);
        Name = "NVHBoxContainer";
        _vibrationBoxTableLayoutPanel.ColumnCount = 1;
        _vibrationBoxTableLayoutPanel.Size = new Size(0, 0);
        _vibrationBoxTableLayoutPanel.RowCount = 1;
        _vibrationBoxTableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        Margin = new Padding(0, 0, 0, 0);
        ResumeLayout(false);
        PerformLayout();
        _vibrationBoxTableLayoutPanel.TabIndex = 54;
        _vibrationBoxTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
        // 
        // NVHBoxContainer
        // 
        Controls.Add(_vibrationBoxTableLayoutPanel);
        AutoSize = true;
        AutoScaleDimensions = new SizeF(6F, 13F);
        Size = new Size(0, 0);
        _vibrationBoxTableLayoutPanel.AutoSize = true;
        _vibrationBoxTableLayoutPanel.RowStyles.Add(new RowStyle());
    }
    
    #endregion
}
