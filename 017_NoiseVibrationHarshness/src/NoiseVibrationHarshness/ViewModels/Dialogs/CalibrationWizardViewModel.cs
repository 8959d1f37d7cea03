/*
 * Runs a two-step accelerometer calibration wizard: a lateral step that yields an X value and a
 * vibrational step that yields a Y value. Each step gets a new CalibrationProcessor from Start,
 * and Stop releases it, whether the user stops or the processor reports completion, movement or a
 * wrong sensor direction. Next moves from the lateral to the vibrational step. Once both values
 * exist, Next stores their scaled difference in the hardware configuration and asks the dialog to
 * close. Choosing default calibration clears the stored values instead. Command availability is
 * recomputed whenever the running state, the step or the default choice changes.
 */
using System;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MelnoZa.Common;
using NoiseVibrationHarshness.AccelerometerCalibration;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;
using NoiseVibrationHarshness.Settings.HardwareConfiguration.Sensor;

namespace NoiseVibrationHarshness.ViewModels.Dialogs;

/// <summary>
/// ViewModel of the calibration wizard dialog.
/// </summary>
public partial class CalibrationWizardViewModel : ObservableObject
{
    /// <summary>
    /// Raised by Next and Back so a listener can reset the capture view when the wizard changes
    /// step.
    /// </summary>
    public event EventHandler? ResetCaptureControl;

    public event EventHandler? CloseDialogRequest;

    /// <summary>
    /// Turning this on stops any running step and clears step completion (see
    /// OnUseDefaultCalibrationChanged). It also enables Next at any step and disables Start, Stop
    /// and Back.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(NextCommand))]
    [NotifyCanExecuteChangedFor(nameof(BackCommand))]
    [NotifyCanExecuteChangedFor(nameof(StartCommand))]
    [NotifyCanExecuteChangedFor(nameof(StopCommand))]
    bool useDefaultCalibration;

    private readonly VibrationSettings settings;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(BackCommand))]
    public partial AxisOrientation AxisOrientation { get; private set; }

    [ObservableProperty]
    SensorNumbers accelerometer;

    [ObservableProperty]
    public partial bool MovementDetected { get; private set; }
    
    [ObservableProperty]
    public partial bool IncorrectSensorDirection { get; private set; }

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(NextCommand))]
    public partial bool IsStepComplete { get; private set; }

    [ObservableProperty]
    public partial int Progress { get; private set; }

    /// <summary>
    /// Handed to each processor. Its ProgressChanged handler copies reports into Progress, and
    /// Progress&lt;T&gt; raises that handler through the synchronization context captured when this
    /// view model is built.
    /// </summary>
    private readonly Progress<int> progress_value = new();

    [ObservableProperty]
    public partial ChannelTag Channel { get; private set; }

    private readonly CaptureController captureController;

    /// <summary>
    /// NaN marks a step that has produced no calibrated value, so both steps must have stored one.
    /// </summary>
    public bool IsCalibrationComplete => !double.IsNaN(lastCalibratedX) && !double.IsNaN(lastCalibratedY);

    /// <summary>
    /// The processor is non-null exactly while a step runs, because Stop sets it back to null.
    /// </summary>
    public bool IsRunning => calibrationProcessor is not null;

    /// <summary>
    /// This reads as (!IsRunning &amp;&amp; IsStepComplete) || UseDefaultCalibration, so the
    /// default choice enables Next even during a run.
    /// </summary>
    public bool CanMoveNext => !IsRunning && IsStepComplete || UseDefaultCalibration;

    public bool CanMoveBack => AxisOrientation == AxisOrientation.Vibrational && !UseDefaultCalibration;

    public bool CanStartCalibration => !IsRunning && !UseDefaultCalibration;

    private double lastCalibratedX = double.NaN;
    private double lastCalibratedY = double.NaN;

    private CalibrationProcessor? calibrationProcessor;

    public string ChannelMessage
    {
        get
        {
            string channelName = settings.ChannelsConfiguration.GetChannelNameForDisplay(Channel);
            return string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.Calibration_Channel, channelName);
        }
    }

    public bool CanStopCalibration => IsRunning && !UseDefaultCalibration;

    public CalibrationWizardViewModel(VibrationSettings vibrationSettings, CaptureController captureController)
    {
        settings = vibrationSettings;
        this.captureController = captureController;
        progress_value.ProgressChanged += Progress_value_ProgressChanged;
        // Throws when the active channel configuration has no enabled channel, so construction
        // fails before the sensor check.
        CalculateChannelNumberedChannelTag();

        // Only a three-axis or single-axis accelerometer as the first sensor is accepted; anything
        // else, or no sensor, throws.
        var Acc = vibrationSettings.NvhHardwareConfiguration.GetFirstSensor() ?? throw new InvalidOperationException("Couldn't find accelerometers");
        switch(Acc.Number) 
        {
            case SensorNumbers.ThreeAxisAccelerometer: 
            case SensorNumbers.SingleAxisAccelerometer:
                break;
            default:
                throw new InvalidOperationException("Couldn't find accelerometers");
        }
        Accelerometer = Acc.Number;
    }

    public void SetVibrationSignalQuality(double averageSignal)
    {
        if (calibrationProcessor is null)
        {
            return;
        }

        calibrationProcessor.SetSignal(averageSignal);
    }
    
    [RelayCommand(CanExecute = nameof(CanStartCalibration))]
    private void Start()
    {
        // Each run gets a new processor, and its events are subscribed here and unsubscribed in
        // Stop.
        calibrationProcessor = new CalibrationProcessor(captureController, settings, Channel, progress_value);
        calibrationProcessor.MovementDetected += CalibrationProcessor_MovementDetected;
        calibrationProcessor.IncorrectSensorDirection += CalibrationProcessor_IncorrectSensorDirection;
        calibrationProcessor.Completed += CalibrationProcessor_Completed;

        if (AxisOrientation == AxisOrientation.Lateral)
        {
            // The lateral step passes DesiredOutputL4 for both arguments.
            calibrationProcessor.Start(CalibrationStepProcessor.DesiredOutputL4, CalibrationStepProcessor.DesiredOutputL4);
        }
        else
        {
            // The vibrational step starts from the lateral X value. It targets DesiredOutputL16
            // when the first interface reports 16 hardware outputs, and DesiredOutputL94
            // otherwise.
            var desiredVibration = settings.NvhHardwareConfiguration.GetFirstConfiguration().Interface.HardwareOutputCount == 16
                ? CalibrationStepProcessor.DesiredOutputL16
                : CalibrationStepProcessor.DesiredOutputL94;
            calibrationProcessor.Start(lastCalibratedX, desiredVibration);
        }

        // IsRunning is computed, so its change and the command states must be raised by hand.
        OnPropertyChanged(nameof(IsRunning));
        StartCommand.NotifyCanExecuteChanged();
        StopCommand.NotifyCanExecuteChanged();
        NextCommand.NotifyCanExecuteChanged();
    }

    [RelayCommand(CanExecute = nameof(CanStopCalibration))]
    private void Stop()
    {
        if (IsRunning)
        {
            // Handlers are detached after stopping, so this processor raises no further events
            // into the wizard once it is dropped.
            calibrationProcessor!.Stop();
            calibrationProcessor.MovementDetected -= CalibrationProcessor_MovementDetected;
            calibrationProcessor.IncorrectSensorDirection -= CalibrationProcessor_IncorrectSensorDirection;
            calibrationProcessor.Completed -= CalibrationProcessor_Completed;

            // A value is kept only when the processor reports one: the lateral step writes X and
            // the vibrational step writes Y.
            if (calibrationProcessor.HasCalibratedValue)
            {
                switch(AxisOrientation)
                {
                    case AxisOrientation.Lateral:
                        lastCalibratedX = calibrationProcessor.GetCalibratedValue();
                        break;
                    case AxisOrientation.Vibrational:
                        lastCalibratedY = calibrationProcessor.GetCalibratedValue();
                        break;
                }
            }
            calibrationProcessor = null;
            OnPropertyChanged(nameof(IsRunning));
            StartCommand.NotifyCanExecuteChanged();
            StopCommand.NotifyCanExecuteChanged();
            NextCommand.NotifyCanExecuteChanged();
            OnPropertyChanged(nameof(ChannelMessage));
        }
    }

    [RelayCommand(CanExecute = nameof(CanMoveNext))]
    private void Next()
    {
        if (IsRunning)
        {
            throw new InvalidOperationException("Second calibration step is not finished, stop first");
        }

        if (UseDefaultCalibration)
        {
            // Default calibration drops the stored calibration values rather than writing new
            // ones.
            settings.NvhHardwareConfiguration.ClearCalibrationValues();
        }
        else
        {
            if(AxisOrientation == AxisOrientation.Lateral)
            {
                // Progress and completion are reset so Next stays disabled until the vibrational
                // step completes.
                AxisOrientation = AxisOrientation.Vibrational;
                Progress = 0;
                IsStepComplete = false;
            }
            else
            {
                if (IsCalibrationComplete)
                {
                    // The stored value is the X–Y difference divided by 12; for example, X = 30
                    // and Y = 6 store 24 / 12 = 2.
                    settings.NvhHardwareConfiguration.SetCalibratedValue(Math.Abs(lastCalibratedX - lastCalibratedY) / 12);
                }
            }
        }

        ResetCaptureControl?.Invoke(this, EventArgs.Empty);

        // After the first lateral pass Y is still NaN, so only ResetCaptureControl fires and the
        // dialog stays open for the vibrational step.
        if (IsCalibrationComplete || UseDefaultCalibration)
        {
            CloseDialogRequest?.Invoke(this, EventArgs.Empty);
        }
    }

    private void Progress_value_ProgressChanged(object? sender, int e)
    {
        Progress = e;
    }

    [RelayCommand(CanExecute = nameof(CanMoveBack))]
    private void Back()
    {
        // Back returns to the lateral step and clears the step flags. Stored X and Y values are
        // not cleared.
        Progress = 0;
        AxisOrientation = AxisOrientation.Lateral;
        IsStepComplete = false;
        IncorrectSensorDirection = false;
        MovementDetected = false;
        ResetCaptureControl?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Each processor handler calls Stop first, so IsRunning is false before its flag is set.
    /// Setting IsStepComplete then re-evaluates Next.
    /// </summary>
    private void CalibrationProcessor_Completed(object? sender, EventArgs e)
    {
        Stop();
        IsStepComplete = true;
    }

    private void CalibrationProcessor_MovementDetected(object? sender, EventArgs e)
    {
        Stop();
        MovementDetected = true;
    }

    private void CalibrationProcessor_IncorrectSensorDirection(object? sender, EventArgs e)
    {
        Stop();
        IncorrectSensorDirection = true;
    }

    /// <summary>
    /// This is the generated change hook for UseDefaultCalibration. It acts only when the option is
    /// switched on.
    /// </summary>
    partial void OnUseDefaultCalibrationChanged(bool value)
    {
        if (value)
        {
            Stop();
            IsStepComplete = false;
        }
    }

    internal void CalculateChannelNumberedChannelTag()
    {
        var channelsOnFirstBoard = settings.ChannelsConfiguration.ConfigurationBehaviour.GetChannelsConfigurationThatIsActive();
        // Takes the first enabled channel of the active configuration; the wizard uses that
        // channel for every run.
        var enabled = channelsOnFirstBoard.Where(a => a.IsEnabled).Take(1).ToList();
        if (enabled.Count == 0)
        {
            throw new InvalidOperationException("No channel to assign to the first channel");
        }

        Channel = enabled[0];
    }
}
