/*
 * Connects a recorded signal history with a playback controller and exposes both to the user
 * interface. The constructor builds the playback object and then the history, because assigning
 * SignalHistory immediately points playback at the new source. The Capturing flag is shared state:
 * the history reads it through a delegate, and Start switches it on and stops playback. Marker
 * methods change the history and raise events so the view can draw or erase the marked ranges.
 * Playback selection changes are re-raised, and GetChannelSummary turns hardware configuration
 * entries into display text.
 */
using System;
using System.Collections.Immutable;
using System.Globalization;
using System.Linq;
using System.Text;
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using NoiseVibrationHarshness.DataTypes;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze;
using NoiseVibrationHarshness.History;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;
using NoiseVibrationHarshness.Settings.HardwareConfiguration.Sensor;
using NoiseVibrationHarshness.Tach;
using Velbebex.Common;
using Velbebex.Numerics;
using TorleLia.BrivaVik.Core.Units;
using BrivaVik.Units;

namespace NoiseVibrationHarshness;

public partial class InterfaceManager : IDisposable
{
    private readonly SignalHistoryPlayback _signalHistoryPlayback;
    private readonly VibrationSettings _vibrationSettings;
    private readonly AdvancedOptions _advancedOptions;

    /// <summary>
    /// Parsed once and shared by all instances; GetChannelSummary formats it with one argument, the
    /// localized sensor orientation text.
    /// </summary>
    private static readonly CompositeFormat OrientationFormat = CompositeFormat.Parse(Resources.InterfaceManager_Orientation);
    
    public event EventHandler<SelectedTimeOrDurationChangedEventArgs>? SignalHistorysSelectedTimeOrDurationChanged;

    public event EventHandler? InvalidateUiRequested;

    public event EventHandler<SignalMarkerEventArgs>? PlaceSignalMarkerRequested;

    public event EventHandler<SignalMarkerEventArgs>? RemoveSignalMarkerRequested;

    /// <summary>
    /// Not captured as a value: the history reads it on demand through the delegate installed by
    /// the SignalHistory setter, so a later change made by Start reaches it without reassigning the
    /// history.
    /// </summary>
    private bool _capturing;
    public bool Capturing { get => _capturing;
        private set => _capturing = value; }

    public bool Playing => _signalHistoryPlayback.Playing;

    private SignalHistory? _signalHistory;

    public SignalHistory? SignalHistory
    {
        get => _signalHistory;
        set
        {
            _signalHistory = value;

            // The lambda reads the property each time it runs, so the history always sees the
            // manager's current capture state.
            _signalHistory.SetIsCapturing(() => Capturing);

            _signalHistoryPlayback.SetSource(value, _advancedOptions);
        }
    }

    public SelectedTimeOrDurationChangedEventArgs? CurrentSelection => _signalHistoryPlayback.CurrentSelection;

    public int NvhBoxConfigurationCount => _vibrationSettings.NvhHardwareConfiguration.NvhBoxConfigurations.Count;

    public InterfaceManager(ITachController? tachController, VibrationSettings vibrationSettings)
    {
        ArgumentNullException.ThrowIfNull(tachController, nameof(tachController));
        
        ArgumentNullException.ThrowIfNull(vibrationSettings, nameof(vibrationSettings));

        _advancedOptions = vibrationSettings.AdvancedOptions;
        _vibrationSettings = vibrationSettings;

        // Must be created before the SignalHistory assignment below, because that setter calls
        // SetSource on this object.
        _signalHistoryPlayback = new SignalHistoryPlayback(_vibrationSettings);

        // The configured road speed option is cast to Unit?; when it is null, the base of a kph
        // road speed unit is used instead.
        var roadSpeed = (Unit?)Velbebex.SimpleIoC.Current.Resolve<ICommonOptions>().Option(NoiseVibrationHarshness.Settings.HardwareConfiguration.NvhHardwareConfiguration.SingletonRoadSpeed).Value;

        var unitToUse = roadSpeed?.Base ?? new RoadSpeedKph().Base;

        SignalHistory = new SignalHistory(_vibrationSettings, tachController, unitToUse, _vibrationSettings.SampleRate, 50);

        // Subscribed after the history is assigned, so any selection change raised during that
        // assignment is not forwarded.
        _signalHistoryPlayback.SelectedTimeOrDurationChanged += SignalHistoryPlayback_SelectedTimeOrDurationChanged;
    }

    public void Start()
    {
        // Set before playback is stopped so that, by the time the UI is asked to redraw, the
        // history already reports capturing.
        Capturing = true;
            
        _signalHistoryPlayback.StopPlayback();
            
        InvalidateUiRequested?.Invoke(this, EventArgs.Empty);
    }
    
    /// <summary>
    /// Adds a marker for the newest data while recording, or for the selected time while reviewing.
    /// </summary>
    public void PlaceSignalMark()
    {
        // No marker can be placed until the history reports that signal creation is complete.
        if (!SignalHistory.SignalCreationComplete)
            return;

        NumericRange<double>? signalMarker = null;

        var timeMarker = SignalHistory.Range;

        // Playback mode needs both capture off and a non-null history range; if either fails, the
        // marker is recorded with the overload that takes no time.
        var addMarkerInPlaybackMode = !Capturing && timeMarker!=null;
        
        if (addMarkerInPlaybackMode)
        {
            var currentSelection = CurrentSelection;

            // In playback mode with no current selection, signalMarker stays null and no event is
            // raised.
            if (currentSelection != null)
            {
                var time = currentSelection.Time;

                signalMarker = SignalHistory.RecordMarker(time);
            }
        }
        else
        {
            signalMarker = SignalHistory.RecordMarker();
        }
               
        if (signalMarker == null)
            return;

        var signalMarkerToPlace = signalMarker.GetValueOrDefault();

        PlaceSignalMarkerRequested?.Invoke(this, new SignalMarkerEventArgs(signalMarkerToPlace));
    }

    /// <summary>
    /// Unlike the overload without a time, this one does not check SignalCreationComplete or the
    /// capture state.
    /// </summary>
    public void PlaceSignalMark(double time)
    {
        var signalMarker = SignalHistory.RecordMarker(time);

        if (signalMarker != null)
        {
            PlaceSignalMarkerRequested?.Invoke(this, new SignalMarkerEventArgs(signalMarker.GetValueOrDefault()));
        }
    }

    public void RemoveSignalMark(double time)
    {
        // The history returns the removed range, so the event carries the exact range that was
        // stored, not just the time that was passed in.
        var signalMarker = SignalHistory.RemoveMarker(time);

        if (signalMarker != null)
        {
            RemoveSignalMarkerRequested?.Invoke(this, new SignalMarkerEventArgs(signalMarker.GetValueOrDefault()));
        }
    }

    public void RemoveSignalMarker(NumericRange<double> signalMarker)
    {
        // The event is raised whatever the history did, so the view erases the range even if the
        // history held no such marker.
        SignalHistory.RemoveMarker(signalMarker);

        RemoveSignalMarkerRequested?.Invoke(this, new SignalMarkerEventArgs(signalMarker));
    }

    public void IfPlayingForwardsThenStopAndImmediatelyPlayAgain() =>
        _signalHistoryPlayback.IfPlayingForwardsThenStopAndImmediatelyPlayAgain();

    public void ThreadedPlayForward() =>
        _signalHistoryPlayback.ThreadedPlayForward();

    public void ThreadedPlayBackwards() =>
        _signalHistoryPlayback.ThreadedPlayBackwards();

    public void RewindPlayback() =>
        _signalHistoryPlayback.Rewind();

    public void FastForward() =>
        _signalHistoryPlayback.FastForwardToEnd();

    public void ScrollData(double time, double duration)
    {
        // The window is never shorter than the scan time: with ScanTime 2 and duration 0.5,
        // playback scrolls a 2 second span.
        _signalHistoryPlayback.ScrollData(time, Math.Max(_advancedOptions.ScanTime, duration));
    }

    public void ScrollData(double time) => _signalHistoryPlayback.ScrollData(time);

    public void SeekData(double value)
    {
        // Any running playback is stopped before the position changes.
        Stop(false);
        _signalHistoryPlayback.Seek(value);
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    public void EditSelectedRpm(double rpm, NumericRange<double> selectedRegion)
    {
        SignalHistory.EditRpmSamples(rpm, selectedRegion);
    }
    
    public void EditSelectedRoadSpeed(double roadSpeed, NumericRange<double> selectedRegion)
    {
        SignalHistory.EditRoadSpeedSamples(roadSpeed, selectedRegion);
    }

    public void ClearCurrentSelection()
    {
        _signalHistoryPlayback.ClearCurrentSelection();
    }

    /// <summary>
    /// Builds display text for one hardware box: its axes or channel, sensor name, orientation,
    /// calibration flag, voltage range and notes.
    /// </summary>
    public ChannelSummary GetChannelSummary(int nvhBoxConfigurationIndex)
    {
        var hasTenTimesAttenuation = false;
        
        var scopeChannelIndex = ScopeChannelIndex.kA;
            
        var nvhHardwareConfiguration = _vibrationSettings.NvhHardwareConfiguration;
        
        // Box 0 keeps channel A; box n uses the channel mapped to tag n + 1, moved on by 4 when
        // box n - 1 is in XYZ mode. For example, box 1 after an XYZ box 0 gives the channel for
        // tag 2 plus 4.
        if(nvhBoxConfigurationIndex > 0)
        {
            var channelTag = ChannelTag.FromInt32(nvhBoxConfigurationIndex + 1);

            scopeChannelIndex = _vibrationSettings.ChannelsConfiguration.GetChannelIndexFromChannelTag(channelTag);

            if(nvhHardwareConfiguration.NvhBoxConfigurations[nvhBoxConfigurationIndex - 1].NvhBoxMode == NvhBoxMode.XYZ)
            {
                scopeChannelIndex += 4;
            }
        }

        var activeXyzAxesStates = nvhHardwareConfiguration.NvhBoxConfigurations[nvhBoxConfigurationIndex].Interface;

        // XYZ mode decides both the axes text and the calibration flag below.
        hasTenTimesAttenuation = nvhHardwareConfiguration.NvhBoxConfigurations[nvhBoxConfigurationIndex].NvhBoxMode == NvhBoxMode.XYZ;
            
        var nvhBoxSensor = nvhHardwareConfiguration.NvhBoxConfigurations[nvhBoxConfigurationIndex].Sensor;

        string axes = Velbebex.Common.AppResources.GetString(nameof(Resources.InterfaceManager_Axes), false, false);
            
        axes += hasTenTimesAttenuation? 
            GetActiveXyzAxesCommaDelimitedString(activeXyzAxesStates.XyzAxesEnabledStates) 
            : ChannelIndexesNamesAndNumbers.GetChannelName(scopeChannelIndex); 
            
        axes += (" - " + nvhBoxSensor.Name);
            
        var sensorOrientation =
            SensorOrientationItem.Create(nvhBoxSensor.SensorOrientation);
                    
        // XYZ boxes are never marked uncalibrated; any other box is marked uncalibrated exactly
        // when its sensor is not a microphone.
        var uncalibrated = hasTenTimesAttenuation
            ? false
            : nvhBoxSensor.IsMicrophone==false;
                
        var summary = new ChannelSummary(
            axes, 
            string.Format(CultureInfo.CurrentCulture, InterfaceManager.OrientationFormat, sensorOrientation.LocalizedText),
            uncalibrated, 
            Resources.NVHBox_Location + " - " + nvhHardwareConfiguration.NvhBoxConfigurations[nvhBoxConfigurationIndex].VoltageRange.Text,
            Resources.NVHBox_Notes + " - " + nvhBoxSensor.Notes);

        return summary;
    }

    /// <summary>
    /// Array position i is treated as ScopeChannelIndex i. For [true, false, true] the result is
    /// the names of indexes 0 and 2 joined by ", ". An empty array or one that is all false gives
    /// an empty string.
    /// </summary>
    private static string GetActiveXyzAxesCommaDelimitedString(ImmutableArray<bool> activeXyzAxesStates)
    {
        var axes = string.Empty;

        for (int i = 0; i < activeXyzAxesStates.Length; i++)
        {
            if(activeXyzAxesStates[i])
            {
                var currentChannelName = ChannelIndexesNamesAndNumbers.GetChannelName((ScopeChannelIndex)i);
                
                // The first name found goes in without a leading separator; each later one is
                // prefixed with ", ".
                axes += string.IsNullOrWhiteSpace(axes) ? currentChannelName : $", {currentChannelName}";
            }
        }

        return axes;
    }

    private void SignalHistoryPlayback_SelectedTimeOrDurationChanged(object? sender, SelectedTimeOrDurationChangedEventArgs e)
    {
        // The original sender is passed through, so subscribers receive the playback object as
        // sender, not this manager.
        SignalHistorysSelectedTimeOrDurationChanged?.Invoke(sender, e);
    }

    protected virtual void Dispose(bool disposing)
    {
        if(!disposing)
            return;
            
        // The history is disposed before the playback object that reads from it.
        _signalHistory.Dispose();

        _signalHistoryPlayback?.Dispose();
    }

    internal void RemoveGearSamples(NumericRange<double> signalMarker)
    {
        _signalHistory.RemoveGearSamples(signalMarker);
    }
}
