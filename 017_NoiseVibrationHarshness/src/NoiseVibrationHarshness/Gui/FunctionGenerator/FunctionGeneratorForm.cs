/*
 * Provides a window for driving a function generator, either at a fixed or swept frequency or from
 * a selected vibration source. Slider, frequency box and sweep controls write to the generator.
 * The generator's frequency, mute and sweep-complete events flow back into the controls. A pair of
 * ignore flags stops the slider and the frequency box from echoing each other's updates. Sweep
 * bounds and time are cached when a sweep starts, so resuming can work out how much time is left.
 * A finished sweep starts the next one in the opposite direction, so the sweep runs back and forth
 * until paused.
 */
using Velbebex.Common;
using Velbebex.Windows;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Velbebex.Windows.Forms;
using EventArgs = System.EventArgs;
using ListBox = System.Windows.Forms.ListBox;
using NoiseVibrationHarshness.Vibrations;
using NoiseVibrationHarshness.Properties;

namespace NoiseVibrationHarshness.Gui.FunctionGenerator;

public class FunctionGeneratorForm : Form
{
    private readonly FunctionGenerator
        functionGenerator;

    private readonly VibrationController
        vibrationController;

    private readonly float
        minFrequencyInHz,
        maxFrequencyInHz;

    /// <summary>
    /// Full client height as laid out by the designer, captured before any collapsing, so the sweep
    /// group can be shown again later.
    /// </summary>
    private readonly int
        maxClientHeight;

    /// <summary>
    /// Set while one frequency control is updated in code, so its change handler does not push the
    /// value back into the other control or the generator.
    /// </summary>
    private bool
        ignoreFrequencyNumericUpDownChange,
        ignoreTrackBarChange;

    /// <summary>
    /// Cleared while the vibration list is rebuilt, so the transient selection changes raised by
    /// rebinding are ignored.
    /// </summary>
    private bool
        triggerOnVibrationComboBoxItemChange = true;

    /// <summary>
    /// True between mouse down and mouse up on the slider; generator frequency updates are not
    /// shown during a drag, so they do not fight the user.
    /// </summary>
    private bool
        mouseDownOnFrequencyTrackbar;

    /// <summary>
    /// Sweep start frequency, end frequency and time as captured when the sweep was started or last
    /// adjusted. The restart and resume methods use these instead of the live controls.
    /// </summary>
    private float
        sweepStartFrequencyInHz;

    private float
        sweepEndFrequencyInHz;

    private double
        sweepTimeInSeconds;

    /// <summary>
    /// Direction of the current or last sweep. It decides which end a resumed sweep heads for and
    /// which way the next sweep runs on completion.
    /// </summary>
    private SweepDirection
        currentSweepDirection;

    private bool
        correctionFactorVisible = true;

    /// <summary>
    /// True when the fixed-frequency source is selected, which enables the slider and sweep
    /// controls; false while a vibration drives the generator.
    /// </summary>
    private bool
        sweepMode = true;

    private SweepState
        currentSweepState = SweepState.NoSweepStarted;

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.NumericUpDown correctionFactorNumericUpDown;
    private Label correctionFactorLabel;
    private TrackBar trackBar;
    private ImageList muteImageList;
    private ComboBox vibrationComboBox;
    private GroupBox sweepGroupBox;
    private Button sweepDownButton;
    private Button sweepUpButton;
    private CancelableNumericUpDown startFrequencyNumericUpDown;
    private Label startFrequencyLabel;
    private CancelableNumericUpDown endFrequencyNumericUpDown;
    private Label endFrequencyLabel;
    private Button sweepPauseButton;
    private System.Windows.Forms.NumericUpDown sweepTimeNumericUpDown;
    private Label sweepTimeLabel;
    private Button sweepResumeButton;
    private Panel frequencyPanel;
    private System.Windows.Forms.NumericUpDown frequencyInHzNumericUpDown;
    private Label frequencyLabel;
    private CheckBox sweepModeCheckBox;
    private Button muteButton;
    private Label minFrequencyLabel;
    private Label maxFrequencyLabel;
    private Label waveTypeLabel;
    private Label sourceLabel;
    private ComboBox waveformComboBox;
    private TableLayoutPanel frequencyOutOfRangeMessage;
    private Label frequencyOutOfRangeLabel;

    public FunctionGeneratorForm(
        FunctionGenerator functionGenerator, 
        VibrationController vibrationController)
    {
        // The designer controls must exist before their texts, items and limits are set below.
        InitializeComponent();

        applyInputOutputToLabelTexts();

        waveformComboBox.Items.AddRange(
            Enum.GetValues<Waveform>()
                .Cast<object>()
                .ToArray());

        this.functionGenerator = functionGenerator;
        this.vibrationController = vibrationController;

        // Read before UpdateFormHeight shrinks the form, so it holds the designer height.
        maxClientHeight = ClientHeight;

        this.functionGenerator.SweepComplete += functionGenerator_SweepComplete;

        this.functionGenerator.FrequencyReadyForUiUpdate +=
            functionGenerator_FrequencyChanged;

        this.functionGenerator.MutedStateChanged +=
            functionGenerator_MutedStateChanged;

        this.vibrationController.Changed += currentVibration_changed;

        Icon = AppResources.GetIcon("FunctionGenerator");

        minFrequencyInHz =
            FunctionGenerator.MinSupportedFrequencyInHz;

        // The upper limit is the generator's supported maximum, capped at 12.8 kHz.
        maxFrequencyInHz =
            Math.Min(
                functionGenerator.MaxSupportedFrequencyInHz,
                12.8e3f);

        // The same limits are handed to the generator and, below, to all three frequency boxes, so
        // the UI cannot ask for a frequency the generator rejects.
        functionGenerator.MinAllowedFrequencyInHz = minFrequencyInHz;
        functionGenerator.MaxAllowedFrequencyInHz = maxFrequencyInHz;

        setMinMaxToLimits(
            frequencyInHzNumericUpDown,
            startFrequencyNumericUpDown,
            endFrequencyNumericUpDown);

        // Keeps the start-frequency maximum 0.01 Hz below the end maximum, so start can never
        // reach end and the sweep range stays positive.
        startFrequencyNumericUpDown.Maximum =
            endFrequencyNumericUpDown.Maximum - 0.01m;

        startFrequencyNumericUpDown.SetValue((decimal)minFrequencyInHz);
        endFrequencyNumericUpDown.SetValue((decimal)maxFrequencyInHz);

        // A range of 0..10000 replaces the designer's 0..100, giving finer steps. With ticks every
        // 10000 steps, ticks appear only at the two ends.
        trackBar.Minimum = 0;
        trackBar.Maximum = 10000;
        trackBar.TickFrequency = trackBar.Maximum;

        // The fixed "20 Hz" and "12.8 kHz" scale labels are correct only for this exact range, so
        // they are hidden otherwise.
        var defaultFrequencyRange =
            maxFrequencyInHz == 12.8e3f &&
            minFrequencyInHz == 20f;

        minFrequencyLabel.Visible = defaultFrequencyRange;
        maxFrequencyLabel.Visible = defaultFrequencyRange;

        waveformComboBox.SelectedIndex = 0;
        applyWaveTypeSettingToSweepGenerator();
        updateMuteButtonState();

        // Index 0 is always the fixed-frequency entry, so the form starts in fixed-frequency mode.
        FillVibrationComboBox();
        vibrationComboBox.SelectedIndex = 0;

        applySelectedVibration();
        applyCorrectionFactorSettingToSweepGenerator();
        updateCorrectionFactorVisibility();
        UpdateFormHeight();
    }

    [System.ComponentModel.DesignerSerializationVisibility(
        System.ComponentModel.DesignerSerializationVisibility.Visible)]
    public bool FrequencyOutOfRangeMessageVisible
    {
        // The message panel is docked to the bottom. BringToFront puts it on top of the other
        // controls before it is shown.
        get => frequencyOutOfRangeMessage.Visible;

        set
        {
            if (frequencyOutOfRangeMessage.Visible != value)
            {
                frequencyOutOfRangeMessage.BringToFront();
                frequencyOutOfRangeMessage.Visible = value;
                UpdateFormHeight();
            }
        }

    }

    [System.ComponentModel.DesignerSerializationVisibility(
        System.ComponentModel.DesignerSerializationVisibility.Visible)]
    public bool CorrectionFactorVisible
    {
        get => correctionFactorVisible;

        set
        {
            // Hiding the correction factor moves the frequency panel left to the vibration box's
            // edge. Showing it moves the panel right of the correction controls. The panel width
            // then fills the rest of the client width.
            correctionFactorVisible = value;

            correctionFactorLabel.Visible =
                correctionFactorNumericUpDown.Visible = value;

            frequencyPanel.Left =
                value ?
                    Math.Max(
                        correctionFactorNumericUpDown.Right,
                        correctionFactorLabel.Right)
                :
                    vibrationComboBox.Right;

            frequencyPanel.Width =
                ClientSize.Width -
                frequencyPanel.Left;
        }
    }

    [System.ComponentModel.DesignerSerializationVisibility(
        System.ComponentModel.DesignerSerializationVisibility.Visible)]
    public int ClientHeight
    {
        get => ClientSize.Height;
        // Only the height changes; the current client width is kept.
        set
        {
            ClientSize =
                new Size(
                    ClientSize.Width,
                    value);
        }
    }
    private bool getSweepMode()
    {
        return sweepMode;
    }

    private void setSweepMode(bool value)
    {
        // Changing only on an actual change avoids redundant control refreshes. Leaving sweep mode
        // pauses a running sweep, so a vibration source never runs on top of a sweep.
        if (sweepMode != value)
        {
            sweepMode = value;

            if (value is false)
            {
                pauseSweepIfRunning();
            }

            updateSweepControlStates();

            UpdateFormHeight();
        }
    }

    private float getStartFrequency()
    {
        return (float)startFrequencyNumericUpDown.Value;
    }

    private float getEndFrequency()
    {
        return (float)endFrequencyNumericUpDown.Value;
    }

    private double getSweepTime()
    {
        return (double)sweepTimeNumericUpDown.Value;
    }
    private SweepState
        getCurrentSweepState()
    {
        return currentSweepState;
    }

    private void setCurrentSweepState(SweepState value)
    {
        // Control enablement depends on this state, so every state change refreshes the buttons.
        if (currentSweepState != value)
        {
            currentSweepState = value;
            updateSweepControlStates();
        }
    }

    public void UpdateFormHeight()
    {
        int height;

        // In sweep mode the form shows everything if the sweep checkbox is ticked, or ends just
        // above the sweep group otherwise. Outside sweep mode it ends above the checkbox, which
        // hides the checkbox and the sweep group.
        if (getSweepMode())
        {
            height =
                sweepModeCheckBox.Checked ?
                    maxClientHeight :
                    sweepGroupBox.Top;
        }
        else
        {
            height = sweepModeCheckBox.Top;
        }

        ClientHeight = height;
    }

    private void openWaveFileButton_Click(object sender, EventArgs e)
    {
        // Acts as a toggle: if a capture is active, the click stops it and does not start a new
        // one.
        if (functionGenerator.WaveFileCaptureActive)
        {
            functionGenerator.StopWaveFileCapturing();
            MessageBox.Show(Resources.FunctionGeneratorForm_StoppedWaveFileCapturing);
            return;
        }

        var desktopFolderPath =
            Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

        var now = DateTime.Now;

        // The name is built as year-month-day--hour-minute.wav with unpadded numbers. Two captures
        // started within the same minute get the same name.
        var fileName =
            now.Year + "-" +
            now.Month + "-" +
            now.Day +
            "--" +
            now.Hour + "-" +
            now.Minute +
            ".wav";

        MessageBox.Show(
            Resources.FunctionGeneratorForm_WavFileCaptureStarted + fileName);

        // The message shows only the bare name; the capture itself is written to the desktop
        // folder.
        fileName = Path.Combine(desktopFolderPath, fileName);

        functionGenerator.BeginWaveFileCapture(fileName);
    }

    private void currentVibration_changed(object sender, EventArgs e)
    {
        UpdateVibrationComboBox();
    }

    private void UpdateVibrationComboBox()
    {
        // Selection events are suppressed while the list is rebound and the prior selection
        // restored. The finally block then raises the handler once, so the generator follows the
        // final selection even if an exception occurs.
        triggerOnVibrationComboBoxItemChange = false;

        try
        {
            // Read before the refill, because rebinding the data source resets the selection.
            var currentVibration =
                (Vibration)vibrationComboBox.SelectedValue;

            FillVibrationComboBox();

            SelectVibrationInComboBox(currentVibration);
        }
        finally
        {
            triggerOnVibrationComboBoxItemChange = true;

            ui_vibrationComboBox_selectedIndexChanged(
                this,
                EventArgs.Empty);
        }
    }

    private void FillVibrationComboBox()
    {
        // The first item always carries a null vibration, so a null SelectedValue anywhere in the
        // form means fixed-frequency mode.
        var vibrationsList = new List<VibrationComboBoxItem> { new(Resources.FunctionGeneratorForm_VibrationComboBox_Fixed_Frequency, null) };

        // Add all enabled vibrations
        foreach (var vibration in vibrationController.EnabledVibrations())
        {
            vibrationsList.Add(
                new VibrationComboBoxItem(vibration.Tag, vibration));
        }

        vibrationComboBox.DisplayMember = nameof(VibrationComboBoxItem.DisplayText);

        vibrationComboBox.ValueMember = nameof(VibrationComboBoxItem.Vibration);

        // Binding through DisplayMember and ValueMember makes SelectedValue return the item's
        // Vibration.
        vibrationComboBox.DataSource =
            new BindingSource(vibrationsList, string.Empty);
    }

    private void SelectVibrationInComboBox(Vibration vibration)
    {
        // Items are matched against the vibration with ==.
        var selectedIndex = -1;

        for (var i = 0; i < vibrationComboBox.Items.Count; i++)
        {
            if (((VibrationComboBoxItem)vibrationComboBox.Items[i]).Vibration == vibration)
            {
                selectedIndex = i;
                break;
            }
        }

        // If the old vibration is no longer enabled, selection falls back to fixed frequency and
        // the generator is muted, so no unexpected tone starts.
        if (selectedIndex == -1)
        {
            selectedIndex = 0;
            functionGenerator.Muted = true;
        }

        vibrationComboBox.SelectedIndex = selectedIndex;
    }

    private void functionGenerator_MutedStateChanged(object sender,
        EventArgs e)
    {
        updateMuteButtonState();
    }


    private void setMinMaxToLimits(
        params System.Windows.Forms.NumericUpDown[] numericUpDowns)
    {
        // Assigning Minimum before Maximum is safe here because the minimum never exceeds the
        // maximum.
        foreach (var numericUpDown in numericUpDowns)
        {
            numericUpDown.Minimum = (decimal)minFrequencyInHz;
            numericUpDown.Maximum = (decimal)maxFrequencyInHz;
        }
    }

    private void FunctionGeneratorForm_FormClosing(
        object sender,
        FormClosingEventArgs e)
    {
        // Cancel closing
        if (e.CloseReason is CloseReason.UserClosing)
        {
            Hide();
            e.Cancel = true;
            return;
        }

        functionGenerator.SweepComplete -= functionGenerator_SweepComplete;

        functionGenerator.FrequencyReadyForUiUpdate -=
            functionGenerator_FrequencyChanged;

        functionGenerator.MutedStateChanged -=
            functionGenerator_MutedStateChanged;

        vibrationController.Changed -= currentVibration_changed;
    }

    private void ui_muteButton_click(object sender, EventArgs e)
    {
        functionGenerator.Muted = functionGenerator.Muted is false;
    }

    private void updateMuteButtonState()
    {
        // Muted is converted to 1 or 0, selecting image "Muted" or "Unmuted" in the mute image
        // list.
        muteButton.ImageIndex = Convert.ToInt32(functionGenerator.Muted);
    }

    private void FunctionGeneratorForm_Shown(object sender, EventArgs e)
    {
        updateSweepControlStates();
    }

    private void FunctionGeneratorForm_VisibleChanged(object sender, EventArgs e)
    {
        // Hiding the window pauses any sweep, mutes and deactivates the generator, so no output
        // continues while the form is not visible.
        if (Visible is false)
        {
            pauseSweepIfRunning();
            functionGenerator.Muted = true;
            functionGenerator.Active = false;
        }
    }

    private void sweepPauseButton_Click(object sender, EventArgs e)
    {
        pauseSweepIfRunning();
    }

    private void pauseSweepIfRunning()
    {
        // Only an in-progress sweep is paused; a paused or never-started sweep is left unchanged.
        if (getCurrentSweepState() is SweepState.SweepInProgress)
        {
            functionGenerator.StopSweep();
            setCurrentSweepState(SweepState.SweepPaused);
        }
    }

    /// <summary>
    /// Linear map from slider steps to hertz. With 20 Hz to 12.8 kHz and 0..10000 steps, step 5000
    /// gives 5000 × 12780 / 10000 + 20 = 6410 Hz.
    /// </summary>
    private float frequencyInHzFromTrackbarValue(int trackBarValue)
    {
        var frequencyToShowInHz = maxFrequencyInHz - minFrequencyInHz;

        var trackBarMax =
            trackBar.Maximum - trackBar.Minimum;

        return (trackBarValue - trackBar.Minimum) * frequencyToShowInHz /
            trackBarMax + minFrequencyInHz;
    }

    /// <summary>
    /// Inverse of frequencyInHzFromTrackbarValue, rounded down. For example, 6410 Hz gives (6390 /
    /// 12780) × 10000 = 5000. A frequency outside the range yields a step outside the slider, which
    /// setTrackBarValue clamps.
    /// </summary>
    private int trackbarValueFromFrequency(float frequencyInHz)
    {
        var frequencyToShowInHz = maxFrequencyInHz - minFrequencyInHz;

        var trackBarMax =
            trackBar.Maximum - trackBar.Minimum;

        return (int)Math.Floor((frequencyInHz - minFrequencyInHz) /
            frequencyToShowInHz * trackBarMax + trackBar.Minimum);
    }

    private void setFrequencyNumericUpDownValue(decimal frequency)
    {
        // NumericUpDown.Value throws when assigned outside Minimum..Maximum, so the value is
        // clamped first. The out-of-range message signals generator frequencies beyond the limits.
        frequency = Math.Min(frequency, frequencyInHzNumericUpDown.Maximum);
        frequency = Math.Max(frequency, frequencyInHzNumericUpDown.Minimum);
        frequencyInHzNumericUpDown.Value = frequency;
    }

    private void setTrackBarValue(int value)
    {
        // TrackBar.Value also throws outside its range, hence the same clamping.
        value = Math.Min(value, trackBar.Maximum);
        value = Math.Max(value, trackBar.Minimum);
        trackBar.Value = value;
    }

    private void functionGenerator_FrequencyChanged(object sender,
        FrequencyChangeEventArgs e)
    {
        // While the user drags the slider or edits the frequency box, generator updates would
        // overwrite the input, so they are dropped and the out-of-range message is hidden.
        if (mouseDownOnFrequencyTrackbar || frequencyInHzNumericUpDown.Focused)
        {
            FrequencyOutOfRangeMessageVisible = false;
            return;
        }

        FrequencyOutOfRangeMessageVisible = e.FrequencyIsOutOfRange;

        // Both flags are set, so the programmatic updates below do not re-enter the change
        // handlers and send the frequency back to the generator.
        ignoreFrequencyNumericUpDownChange = true;
        ignoreTrackBarChange = true;

        try
        {
            setFrequencyNumericUpDownValue((decimal)e.NewFrequency);
            setTrackBarValue(trackbarValueFromFrequency(e.NewFrequency));
        }
        finally
        {
            ignoreFrequencyNumericUpDownChange = false;
            ignoreTrackBarChange = false;
        }
    }

    private void trackBar_ValueChanged(object sender, EventArgs e)
    {
        // Runs for user slider moves and for the replay from applySelectedVibration. It syncs the
        // frequency box and sets the generator frequency. Any running sweep is paused first, since
        // a manual frequency overrides the sweep.
        if (ignoreTrackBarChange is false)
        {
            ignoreFrequencyNumericUpDownChange = true;

            try
            {
                var newValueInHz = frequencyInHzFromTrackbarValue(trackBar.Value);

                setFrequencyNumericUpDownValue((decimal)newValueInHz);
                pauseSweepIfRunning();
                functionGenerator.FrequencyInHz = newValueInHz;
            }

            finally
            {
                ignoreFrequencyNumericUpDownChange = false;
            }
        }
    }

    private void ui_FrequencyInHzNumericUpDown_TextValueChanged(object sender,
        EventArgs e)
    {
        // Mirror of trackBar_ValueChanged for the frequency box: updates the slider under its
        // ignore flag, pauses any sweep and sets the generator frequency.
        if (ignoreFrequencyNumericUpDownChange is false)
        {
            ignoreTrackBarChange = true;

            try
            {
                var frequencyInHz = (float)frequencyInHzNumericUpDown.Value;

                setTrackBarValue(trackbarValueFromFrequency(frequencyInHz));
                pauseSweepIfRunning();
                functionGenerator.FrequencyInHz = frequencyInHz;
            }
            finally
            {
                ignoreTrackBarChange = false;
            }
        }
    }

    private void trackBar_MouseDown(object sender,
        MouseEventArgs e)
    {
        mouseDownOnFrequencyTrackbar = true;
    }

    private void trackBar_MouseUp(object sender,
        MouseEventArgs e)
    {
        mouseDownOnFrequencyTrackbar = false;
    }

    private void waveformComboBox_SelectedIndexChanged(object sender,
        EventArgs e)
    {
        applyWaveTypeSettingToSweepGenerator();
    }

    private void applyWaveTypeSettingToSweepGenerator()
    {
        // If nothing is selected, the cast gives null and the generator gets the default Waveform
        // value.
        functionGenerator.Waveform = ((Waveform?)waveformComboBox.SelectedItem).GetValueOrDefault();
    }

    /// <summary>
    /// Snapshot of the sweep inputs. Restart and resume rely on these cached fields, not on the
    /// live controls.
    /// </summary>
    private void updateSweepParameterVariables()
    {
        sweepStartFrequencyInHz = getStartFrequency();
        sweepEndFrequencyInHz = getEndFrequency();
        sweepTimeInSeconds = getSweepTime();
    }

    /// <summary>
    /// If the generator frequency lies in [start, end) and either no sweep is running or a downward
    /// sweep is running, the sweep continues upward from the current frequency for the remaining
    /// time. Otherwise, including an upward sweep already in progress, it restarts at the start
    /// frequency.
    /// </summary>
    private void startSweepUpwards()
    {
        var sweepRunningInOtherDirection =
            getCurrentSweepState() is SweepState.SweepInProgress &&
            currentSweepDirection is not SweepDirection.Upwards;

        var noSweepRunning =
            getCurrentSweepState() is not SweepState.SweepInProgress;

        // The cached parameters must be refreshed before continueSweep, which reads only the
        // cached fields.
        updateSweepParameterVariables();

        currentSweepDirection = SweepDirection.Upwards;

        var f = functionGenerator.FrequencyInHz;

        if (f >= getStartFrequency() &&
            f < getEndFrequency() &&
            (noSweepRunning || sweepRunningInOtherDirection))
        {
            continueSweep();
            return;
        }

        startSweepFromStartFrequency();
    }

    private void startSweepFromStartFrequency()
    {
        functionGenerator.FrequencyInHz = getStartFrequency();

        functionGenerator.StartSweepFromCurrentFrequency(
            getEndFrequency(),
            TimeSpan.FromSeconds(getSweepTime()));

        // The full sweep time is used because the sweep covers the whole range from the start
        // frequency.
        setCurrentSweepState(SweepState.SweepInProgress);
    }

    /// <summary>
    /// Called on sweep completion. It uses the cached values and does not touch the sweep state,
    /// which stays in progress.
    /// </summary>
    private void restartSweepUpwards()
    {
        currentSweepDirection = SweepDirection.Upwards;

        functionGenerator.FrequencyInHz = sweepStartFrequencyInHz;

        functionGenerator.StartSweepFromCurrentFrequency(
            sweepEndFrequencyInHz,
            TimeSpan.FromSeconds(sweepTimeInSeconds));
    }

    /// <summary>
    /// Mirror of startSweepUpwards. The range (start, end] is used, so a generator sitting exactly
    /// at the start frequency restarts from the end.
    /// </summary>
    private void startSweepDownwards()
    {
        var sweepRunningInOtherDirection =
            getCurrentSweepState() is SweepState.SweepInProgress &&
            currentSweepDirection is not SweepDirection.Downwards;

        var noSweepRunning =
            getCurrentSweepState() is not SweepState.SweepInProgress;

        updateSweepParameterVariables();

        currentSweepDirection = SweepDirection.Downwards;

        var f = functionGenerator.FrequencyInHz;

        if (f > getStartFrequency() &&
            f <= getEndFrequency() &&
            (noSweepRunning || sweepRunningInOtherDirection))
        {
            continueSweep();
            return;
        }

        startSweepFromEndFrequency();
    }

    private void startSweepFromEndFrequency()
    {
        functionGenerator.FrequencyInHz = getEndFrequency();

        functionGenerator.StartSweepFromCurrentFrequency(
            getStartFrequency(),
            TimeSpan.FromSeconds(getSweepTime()));

        setCurrentSweepState(SweepState.SweepInProgress);
    }

    private void restartSweepDownwards()
    {
        currentSweepDirection = SweepDirection.Downwards;

        functionGenerator.FrequencyInHz = sweepEndFrequencyInHz;

        functionGenerator.StartSweepFromCurrentFrequency(
            sweepStartFrequencyInHz,
            TimeSpan.FromSeconds(sweepTimeInSeconds));
    }

    /// <summary>
    /// Resumes with the cached parameters from the last start or adjustment.
    /// </summary>
    private void sweepResumeButton_Click(object sender, EventArgs e)
    {
        continueSweep();
    }

    /// <summary>
    /// Remaining time is scaled by the share of range not yet swept. With 100 to 1100 Hz, 20 s and
    /// the generator at 350 Hz, the swept fraction upward is 0.25, leaving 15 s. Downward, the
    /// fraction becomes 0.75, leaving 5 s. Start is kept below end, so the range is never zero.
    /// </summary>
    private void continueSweep()
    {
        var f =
            getValueClippedToSweepLimits(functionGenerator.FrequencyInHz);

        var sweepRangeInHz =
            sweepEndFrequencyInHz - sweepStartFrequencyInHz;

        var sweptFraction =
            (f - sweepStartFrequencyInHz) / sweepRangeInHz;

        if (currentSweepDirection is SweepDirection.Downwards)
        {
            sweptFraction = 1f - sweptFraction;
        }

        var elapsedTimeInSeconds =
            sweepTimeInSeconds * sweptFraction;

        var remainingTimeInSeconds =
            sweepTimeInSeconds - elapsedTimeInSeconds;

        // The clipped frequency is written back, so the sweep starts inside the range even if the
        // generator drifted outside it.
        functionGenerator.FrequencyInHz = f;

        functionGenerator.StartSweepFromCurrentFrequency(
            currentSweepDirection is SweepDirection.Upwards ?
                sweepEndFrequencyInHz :
                sweepStartFrequencyInHz,
            TimeSpan.FromSeconds(remainingTimeInSeconds));

        setCurrentSweepState(SweepState.SweepInProgress);
    }

    private float getValueClippedToSweepLimits(
        float newFrequencyAfterSweepStep)
    {
        // Raised to the start bound first, then lowered to the end bound. For example, with
        // 100..1100 Hz, 50 Hz becomes 100 Hz and 1500 Hz becomes 1100 Hz.
        newFrequencyAfterSweepStep =
            Math.Max(
                newFrequencyAfterSweepStep,

                sweepStartFrequencyInHz);

        newFrequencyAfterSweepStep =
            Math.Min(
                newFrequencyAfterSweepStep,
                sweepEndFrequencyInHz);

        return newFrequencyAfterSweepStep;
    }

    private void functionGenerator_SweepComplete(object sender, EventArgs e)
    {
        // Each completed sweep starts the opposite direction from the far end, so sweeping
        // continues back and forth until paused.
        if (currentSweepDirection == SweepDirection.Upwards)
        {
            restartSweepDownwards();
        }
        else
        {
            restartSweepUpwards();
        }
    }

    private void updateSweepControlStates()
    {
        sweepUpButton.Enabled =
            getSweepMode();

        sweepDownButton.Enabled =
            getSweepMode();

        // Pause is enabled only while sweeping and Resume only while paused, both only in sweep
        // mode. Any other state value throws.
        switch (getCurrentSweepState())
        {
            case SweepState.NoSweepStarted:
                sweepPauseButton.Enabled = false;
                sweepResumeButton.Enabled = false;
                break;

            case SweepState.SweepInProgress:
                sweepPauseButton.Enabled = getSweepMode();
                sweepResumeButton.Enabled = false;
                break;

            case SweepState.SweepPaused:
                sweepPauseButton.Enabled = false;
                sweepResumeButton.Enabled = getSweepMode();
                break;

            default:
                throw new ArgumentOutOfRangeException(
                    nameof(getCurrentSweepState),
                    getCurrentSweepState(),
                    null);
        }

        frequencyInHzNumericUpDown.Enabled =
            getSweepMode();

        trackBar.Enabled = getSweepMode();

        sweepGroupBox.Enabled =
            getSweepMode();

        startFrequencyNumericUpDown.Enabled =
            getSweepMode();

        endFrequencyNumericUpDown.Enabled =
            getSweepMode();

        sweepTimeNumericUpDown.Enabled =
            getSweepMode();
    }

    private void sweepUpButton_Click(object sender, EventArgs e)
    {
        // Starting a sweep always unmutes, so a sweep never runs silently because of an earlier
        // mute.
        functionGenerator.Muted = false;
        startSweepUpwards();
    }

    private void sweepDownButton_Click(object sender,
        EventArgs e)
    {
        functionGenerator.Muted = false;
        startSweepDownwards();
    }

    private void startFrequencyNumericUpDown_ValueChanged(object sender, EventArgs e)
    {
        updateSweepControlStates();

        // Paused is captured before pauseSweepIfRunning, which would turn a running sweep into a
        // paused one. This way only a sweep that was already paused stays paused after the change.
        var sweepPaused =
            getCurrentSweepState() is SweepState.SweepPaused;

        if (getCurrentSweepState() is SweepState.SweepInProgress || sweepPaused)
        {
            pauseSweepIfRunning();

            // A running sweep is paused, given the new start bound and continued, so its remaining
            // time is recomputed against the new range. A paused sweep only has its bound updated.
            sweepStartFrequencyInHz = getStartFrequency();

            if (sweepPaused is false)
            {
                continueSweep();
            }
        }
    }

    private void endFrequencyNumericUpDown_ValueChanged(object sender, EventArgs e)
    {
        updateSweepControlStates();

        var sweepPaused =
            getCurrentSweepState() is SweepState.SweepPaused;

        if (getCurrentSweepState() is SweepState.SweepInProgress || sweepPaused)
        {
            pauseSweepIfRunning();

            // Same handling as the start frequency, applied to the end bound.
            sweepEndFrequencyInHz = getEndFrequency();

            if (sweepPaused is false)
            {
                continueSweep();
            }
        }
    }

    /// <summary>
    /// A new sweep time also goes through pause and continue, so a running sweep finishes its
    /// remaining fraction at the new speed.
    /// </summary>
    private void sweepTimeNumericUpDown_ValueChanged(object sender, EventArgs e)
    {
        var sweepPaused =
            getCurrentSweepState() is SweepState.SweepPaused;

        if (getCurrentSweepState() is SweepState.SweepInProgress || sweepPaused)
        {
            pauseSweepIfRunning();

            sweepTimeInSeconds = getSweepTime();

            if (sweepPaused is false)
            {
                continueSweep();
            }
        }
    }

    private void ui_vibrationComboBox_selectedIndexChanged(object sender,
        EventArgs e)
    {
        // Skipped while UpdateVibrationComboBox rebinds the list; that method calls this handler
        // once afterwards.
        if (triggerOnVibrationComboBoxItemChange is false)
        {
            return;
        }

        // applySelectedVibration assigns the generator's vibration, which
        // updateCorrectionFactorVisibility then reads, so these calls must stay in this order.
        applySelectedVibration();
        updateCorrectionFactorVisibility();
        UpdateFormHeight();
    }

    private void updateCorrectionFactorVisibility()
    {
        // Correction factor controls show only when a vibration source is active.
        CorrectionFactorVisible = functionGenerator.Vibration is not null;
    }

    private void applySelectedVibration()
    {
        var vibration =
            (Vibration)vibrationComboBox.SelectedValue;

        // A null value is the fixed-frequency entry, which turns sweep mode on. Any vibration
        // turns it off and pauses a running sweep.
        var fixedFrequency = vibration is null;

        setSweepMode(fixedFrequency);

        functionGenerator.Vibration = vibration;

        // Replaying the slider handler pushes the slider's frequency back to the generator when
        // returning to fixed frequency.
        if (fixedFrequency)
        {
            trackBar_ValueChanged(this, EventArgs.Empty);
        }
    }

    private void ui_correctionFactorNumericUpDown_ValueChanged(object sender,
        EventArgs e)
    {
        applyCorrectionFactorSettingToSweepGenerator();
    }

    private void applyCorrectionFactorSettingToSweepGenerator()
    {
        functionGenerator.VibrationCorrectionFactor =
            (float)correctionFactorNumericUpDown.Value;
    }

    /// <summary>
    /// Unticking collapses the sweep group and pauses any running sweep. Ticking only restores the
    /// height.
    /// </summary>
    private void ui_sweepModeCheckBox_checkChanged(object sender, EventArgs e)
    {
        UpdateFormHeight();

        if (sweepModeCheckBox.Checked is false)
        {
            pauseSweepIfRunning();
        }
    }

    private void startFrequencyNumericUpDown_UserValueChanging(object sender,
        NumericUpDownChangedCancelableEventArgs e)
    {
        // Cancels a start frequency at or above the end, keeping start below end and the sweep
        // range positive.
        e.Cancel = e.ChangingToValue >= endFrequencyNumericUpDown.Value;
    }

    private void endFrequencyNumericUpDown_UserValueChanging(object sender,
        NumericUpDownChangedCancelableEventArgs e)
    {
        // Cancels an end frequency at or below the start, for the same invariant.
        e.Cancel = e.ChangingToValue <= startFrequencyNumericUpDown.Value;
    }

    /// <summary>
    /// Replaces the designer texts with resource strings, overriding the texts set in
    /// InitializeComponent.
    /// </summary>
    private void applyInputOutputToLabelTexts()
    {
        sourceLabel.Text =
            Resources.FunctionGeneratorForm_Source;

        frequencyOutOfRangeLabel.Text =
            Resources.FunctionGeneratorForm_FrequencyOutOfRange;

        waveTypeLabel.Text =
            Resources.FunctionGeneratorForm_WaveType;

        startFrequencyLabel.Text =
            Resources.FunctionGeneratorForm_StartFrequency;

        sweepModeCheckBox.Text =
            Resources.FunctionGeneratorForm_SweepMode;

        sweepPauseButton.Text =
            Resources.FunctionGeneratorForm_Pause;

        sweepUpButton.Text =
            Resources.FunctionGeneratorForm_SweepUp;

        sweepDownButton.Text =
            Resources.FunctionGeneratorForm_SweepDown;

        sweepTimeLabel.Text =
            Resources.FunctionGeneratorForm_SweepTimes;

        sweepGroupBox.Text =
            Resources.FunctionGeneratorForm_FrequencySweep;

        sweepResumeButton.Text =
            Resources.FunctionGeneratorForm_Resume;

        correctionFactorLabel.Text =
            Resources.FunctionGeneratorForm_CorrectionFactor;

        endFrequencyLabel.Text =
            Resources.FunctionGeneratorForm_EndFrequency;

        Text =
            Resources.FunctionGeneratorForm_Title;

        frequencyLabel.Text =
            Resources.FunctionGeneratorForm_Frequency;
    }

    protected override void Dispose(bool disposing)
    {
        // The components container owns the mute image list, which is released with it.
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds every control, sets its layout and wires its events. The 600 × 440 client size set
    /// here becomes maxClientHeight. The designer slider range of 0..100 is replaced in the
    /// constructor.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        var resources = new System.ComponentModel.ComponentResourceManager(typeof(FunctionGeneratorForm));
        correctionFactorNumericUpDown = new System.Windows.Forms.NumericUpDown();
        correctionFactorLabel = new Label();
        trackBar = new TrackBar();
        muteImageList = new ImageList(components);
        vibrationComboBox = new ComboBox();
        sweepGroupBox = new GroupBox();
        sweepResumeButton = new Button();
        sweepTimeLabel = new Label();
        sweepTimeNumericUpDown = new System.Windows.Forms.NumericUpDown();
        sweepPauseButton = new Button();
        endFrequencyLabel = new Label();
        endFrequencyNumericUpDown = new CancelableNumericUpDown();
        startFrequencyLabel = new Label();
        startFrequencyNumericUpDown = new CancelableNumericUpDown();
        sweepUpButton = new Button();
        sweepDownButton = new Button();
        frequencyPanel = new Panel();
        frequencyLabel = new Label();
        frequencyInHzNumericUpDown = new System.Windows.Forms.NumericUpDown();
        sweepModeCheckBox = new CheckBox();
        muteButton = new Button();
        minFrequencyLabel = new Label();
        maxFrequencyLabel = new Label();
        waveformComboBox = new ComboBox();
        waveTypeLabel = new Label();
        sourceLabel = new Label();
        frequencyOutOfRangeMessage = new TableLayoutPanel();
        frequencyOutOfRangeLabel = new Label();
        ((System.ComponentModel.ISupportInitialize)correctionFactorNumericUpDown).BeginInit();
        ((System.ComponentModel.ISupportInitialize)trackBar).BeginInit();
        sweepGroupBox.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)sweepTimeNumericUpDown).BeginInit();
        ((System.ComponentModel.ISupportInitialize)endFrequencyNumericUpDown).BeginInit();
        ((System.ComponentModel.ISupportInitialize)startFrequencyNumericUpDown).BeginInit();
        frequencyPanel.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)frequencyInHzNumericUpDown).BeginInit();
        frequencyOutOfRangeMessage.SuspendLayout();
        SuspendLayout();

        correctionFactorNumericUpDown.DecimalPlaces = 3;
        correctionFactorNumericUpDown.Location = new Point(180, 36);
        correctionFactorNumericUpDown.Margin = new Padding(4, 4, 4, 4);
        correctionFactorNumericUpDown.Name = "correctionFactorNumericUpDown";
        correctionFactorNumericUpDown.Size = new Size(150, 27);
        correctionFactorNumericUpDown.TabIndex = 2;
        correctionFactorNumericUpDown.Value = new decimal(new int[] { 10, 0, 0, 65536 });
        correctionFactorNumericUpDown.ValueChanged += ui_correctionFactorNumericUpDown_ValueChanged;

        correctionFactorLabel.AutoSize = true;
        correctionFactorLabel.Location = new Point(178, 11);
        correctionFactorLabel.Margin = new Padding(4, 0, 4, 0);
        correctionFactorLabel.Name = "correctionFactorLabel";
        correctionFactorLabel.Size = new Size(130, 20);
        correctionFactorLabel.TabIndex = 1;
        correctionFactorLabel.Text = "Correction factor";

        trackBar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        trackBar.Location = new Point(70, 80);
        trackBar.Margin = new Padding(4, 4, 4, 4);
        trackBar.Maximum = 100;
        trackBar.Name = "trackBar";
        trackBar.Size = new Size(510, 56);
        trackBar.TabIndex = 7;
        trackBar.TickFrequency = 100;
        trackBar.ValueChanged += trackBar_ValueChanged;
        trackBar.MouseDown += trackBar_MouseDown;
        trackBar.MouseUp += trackBar_MouseUp;

        muteImageList.ImageStream = (ImageListStreamer)resources.GetObject("muteImageList.ImageStream");
        muteImageList.TransparentColor = Color.Transparent;
        muteImageList.Images.SetKeyName(0, "Unmuted");
        muteImageList.Images.SetKeyName(1, "Muted");

        vibrationComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        vibrationComboBox.FormattingEnabled = true;
        vibrationComboBox.Location = new Point(24, 36);
        vibrationComboBox.Margin = new Padding(4, 4, 4, 4);
        vibrationComboBox.Name = "vibrationComboBox";
        vibrationComboBox.Size = new Size(150, 28);
        vibrationComboBox.TabIndex = 0;
        vibrationComboBox.SelectedIndexChanged += ui_vibrationComboBox_selectedIndexChanged;

        sweepGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        sweepGroupBox.Controls.Add(sweepResumeButton);
        sweepGroupBox.Controls.Add(sweepTimeLabel);
        sweepGroupBox.Controls.Add(sweepTimeNumericUpDown);
        sweepGroupBox.Controls.Add(sweepPauseButton);
        sweepGroupBox.Controls.Add(endFrequencyLabel);
        sweepGroupBox.Controls.Add(endFrequencyNumericUpDown);
        sweepGroupBox.Controls.Add(startFrequencyLabel);
        sweepGroupBox.Controls.Add(startFrequencyNumericUpDown);
        sweepGroupBox.Controls.Add(sweepUpButton);
        sweepGroupBox.Controls.Add(sweepDownButton);
        sweepGroupBox.Location = new Point(24, 262);
        sweepGroupBox.Margin = new Padding(4, 4, 4, 4);
        sweepGroupBox.Name = "sweepGroupBox";
        sweepGroupBox.Padding = new Padding(4, 4, 4, 4);
        sweepGroupBox.Size = new Size(560, 130);
        sweepGroupBox.TabIndex = 8;
        sweepGroupBox.TabStop = false;
        sweepGroupBox.Text = "Frequency sweep";

        sweepResumeButton.Enabled = false;
        sweepResumeButton.Location = new Point(440, 26);
        sweepResumeButton.Margin = new Padding(4, 4, 4, 4);
        sweepResumeButton.Name = "sweepResumeButton";
        sweepResumeButton.Size = new Size(100, 29);
        sweepResumeButton.TabIndex = 3;
        sweepResumeButton.Text = "Resume";
        sweepResumeButton.UseVisualStyleBackColor = true;
        sweepResumeButton.Click += sweepResumeButton_Click;

        sweepTimeLabel.AutoSize = true;
        sweepTimeLabel.Location = new Point(330, 93);
        sweepTimeLabel.Margin = new Padding(4, 0, 4, 0);
        sweepTimeLabel.Name = "sweepTimeLabel";
        sweepTimeLabel.Size = new Size(110, 20);
        sweepTimeLabel.TabIndex = 8;
        sweepTimeLabel.Text = "Sweep time (s)";

        sweepTimeNumericUpDown.Location = new Point(330, 62);
        sweepTimeNumericUpDown.Margin = new Padding(4, 4, 4, 4);
        sweepTimeNumericUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
        sweepTimeNumericUpDown.Name = "sweepTimeNumericUpDown";
        sweepTimeNumericUpDown.Size = new Size(150, 27);
        sweepTimeNumericUpDown.TabIndex = 9;
        sweepTimeNumericUpDown.Value = new decimal(new int[] { 20, 0, 0, 0 });
        sweepTimeNumericUpDown.ValueChanged += sweepTimeNumericUpDown_ValueChanged;

        sweepPauseButton.Enabled = false;
        sweepPauseButton.Location = new Point(330, 26);
        sweepPauseButton.Margin = new Padding(4, 4, 4, 4);
        sweepPauseButton.Name = "sweepPauseButton";
        sweepPauseButton.Size = new Size(100, 29);
        sweepPauseButton.TabIndex = 2;
        sweepPauseButton.Text = "Pause";
        sweepPauseButton.UseVisualStyleBackColor = false;
        sweepPauseButton.Click += sweepPauseButton_Click;

        endFrequencyLabel.AutoSize = true;
        endFrequencyLabel.Location = new Point(170, 92);
        endFrequencyLabel.Margin = new Padding(4, 0, 4, 0);
        endFrequencyLabel.Name = "endFrequencyLabel";
        endFrequencyLabel.Size = new Size(100, 20);
        endFrequencyLabel.TabIndex = 6;
        endFrequencyLabel.Text = "End frequency";

        endFrequencyNumericUpDown.DecimalPlaces = 2;
        endFrequencyNumericUpDown.Location = new Point(170, 62);
        endFrequencyNumericUpDown.Margin = new Padding(4, 4, 4, 4);
        endFrequencyNumericUpDown.Name = "endFrequencyNumericUpDown";
        endFrequencyNumericUpDown.Size = new Size(150, 27);
        endFrequencyNumericUpDown.TabIndex = 7;
        endFrequencyNumericUpDown.UserValueChangeConfirmation += endFrequencyNumericUpDown_UserValueChanging;
        endFrequencyNumericUpDown.ValueChanged += endFrequencyNumericUpDown_ValueChanged;

        startFrequencyLabel.AutoSize = true;
        startFrequencyLabel.Location = new Point(12, 92);
        startFrequencyLabel.Margin = new Padding(4, 0, 4, 0);
        startFrequencyLabel.Name = "startFrequencyLabel";
        startFrequencyLabel.Size = new Size(110, 20);
        startFrequencyLabel.TabIndex = 4;
        startFrequencyLabel.Text = "Start frequency";

        startFrequencyNumericUpDown.DecimalPlaces = 2;
        startFrequencyNumericUpDown.Location = new Point(12, 62);
        startFrequencyNumericUpDown.Margin = new Padding(4, 4, 4, 4);
        startFrequencyNumericUpDown.Name = "startFrequencyNumericUpDown";
        startFrequencyNumericUpDown.Size = new Size(150, 27);
        startFrequencyNumericUpDown.TabIndex = 5;
        startFrequencyNumericUpDown.UserValueChangeConfirmation += startFrequencyNumericUpDown_UserValueChanging;
        startFrequencyNumericUpDown.ValueChanged += startFrequencyNumericUpDown_ValueChanged;

        sweepUpButton.Location = new Point(160, 26);
        sweepUpButton.Margin = new Padding(4, 4, 4, 4);
        sweepUpButton.Name = "sweepUpButton";
        sweepUpButton.Size = new Size(130, 29);
        sweepUpButton.TabIndex = 1;
        sweepUpButton.Text = "Sweep up";
        sweepUpButton.UseVisualStyleBackColor = false;
        sweepUpButton.Click += sweepUpButton_Click;

        sweepDownButton.Location = new Point(24, 26);
        sweepDownButton.Margin = new Padding(4, 4, 4, 4);
        sweepDownButton.Name = "sweepDownButton";
        sweepDownButton.Size = new Size(130, 29);
        sweepDownButton.TabIndex = 0;
        sweepDownButton.Text = "Sweep down";
        sweepDownButton.UseVisualStyleBackColor = false;
        sweepDownButton.Click += sweepDownButton_Click;

        frequencyPanel.Controls.Add(frequencyLabel);
        frequencyPanel.Controls.Add(frequencyInHzNumericUpDown);
        frequencyPanel.Location = new Point(350, 11);
        frequencyPanel.Margin = new Padding(4, 4, 4, 4);
        frequencyPanel.Name = "frequencyPanel";
        frequencyPanel.Size = new Size(230, 60);
        frequencyPanel.TabIndex = 9;

        frequencyLabel.AutoSize = true;
        frequencyLabel.Location = new Point(4, 0);
        frequencyLabel.Margin = new Padding(4, 0, 4, 0);
        frequencyLabel.Name = "frequencyLabel";
        frequencyLabel.Size = new Size(110, 20);
        frequencyLabel.TabIndex = 7;
        frequencyLabel.Text = "Frequency (Hz)";

        frequencyInHzNumericUpDown.DecimalPlaces = 2;
        frequencyInHzNumericUpDown.Location = new Point(8, 24);
        frequencyInHzNumericUpDown.Margin = new Padding(4, 4, 4, 4);
        frequencyInHzNumericUpDown.Maximum = new decimal(new int[] { 20000, 0, 0, 0 });
        frequencyInHzNumericUpDown.Name = "frequencyInHzNumericUpDown";
        frequencyInHzNumericUpDown.Size = new Size(150, 27);
        frequencyInHzNumericUpDown.TabIndex = 8;
        frequencyInHzNumericUpDown.Value = new decimal(new int[] { 100, 0, 0, 0 });
        frequencyInHzNumericUpDown.ValueChanged += ui_FrequencyInHzNumericUpDown_TextValueChanged;

        sweepModeCheckBox.AutoSize = true;
        sweepModeCheckBox.Location = new Point(24, 230);
        sweepModeCheckBox.Margin = new Padding(4, 4, 4, 4);
        sweepModeCheckBox.Name = "sweepModeCheckBox";
        sweepModeCheckBox.Size = new Size(130, 24);
        sweepModeCheckBox.TabIndex = 10;
        sweepModeCheckBox.Text = "Sweep mode";
        sweepModeCheckBox.UseVisualStyleBackColor = true;
        sweepModeCheckBox.CheckedChanged += ui_sweepModeCheckBox_checkChanged;

        muteButton.FlatAppearance.BorderSize = 0;
        muteButton.FlatStyle = FlatStyle.Flat;
        muteButton.ImageIndex = 0;
        muteButton.ImageList = muteImageList;
        muteButton.Location = new Point(24, 80);
        muteButton.Margin = new Padding(4, 4, 4, 4);
        muteButton.Name = "muteButton";
        muteButton.Size = new Size(40, 42);
        muteButton.TabIndex = 11;
        muteButton.UseVisualStyleBackColor = false;
        muteButton.Click += ui_muteButton_click;

        minFrequencyLabel.AutoSize = true;
        minFrequencyLabel.Location = new Point(70, 130);
        minFrequencyLabel.Margin = new Padding(4, 0, 4, 0);
        minFrequencyLabel.Name = "minFrequencyLabel";
        minFrequencyLabel.Size = new Size(45, 20);
        minFrequencyLabel.TabIndex = 12;
        minFrequencyLabel.Text = "20 Hz";

        maxFrequencyLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        maxFrequencyLabel.AutoSize = true;
        maxFrequencyLabel.Location = new Point(520, 130);
        maxFrequencyLabel.Margin = new Padding(4, 0, 4, 0);
        maxFrequencyLabel.Name = "maxFrequencyLabel";
        maxFrequencyLabel.Size = new Size(62, 20);
        maxFrequencyLabel.TabIndex = 13;
        maxFrequencyLabel.Text = "12.8 kHz";

        waveformComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        waveformComboBox.FormattingEnabled = true;
        waveformComboBox.Location = new Point(24, 192);
        waveformComboBox.Margin = new Padding(4, 4, 4, 4);
        waveformComboBox.Name = "waveformComboBox";
        waveformComboBox.Size = new Size(150, 28);
        waveformComboBox.TabIndex = 14;
        waveformComboBox.SelectedIndexChanged += waveformComboBox_SelectedIndexChanged;

        waveTypeLabel.AutoSize = true;
        waveTypeLabel.Location = new Point(12, 168);
        waveTypeLabel.Margin = new Padding(4, 0, 4, 0);
        waveTypeLabel.Name = "waveTypeLabel";
        waveTypeLabel.Size = new Size(80, 20);
        waveTypeLabel.TabIndex = 15;
        waveTypeLabel.Text = "Wave type";

        sourceLabel.AutoSize = true;
        sourceLabel.Location = new Point(20, 11);
        sourceLabel.Margin = new Padding(4, 0, 4, 0);
        sourceLabel.Name = "sourceLabel";
        sourceLabel.Size = new Size(54, 20);
        sourceLabel.TabIndex = 20;
        sourceLabel.Text = "Source";

        frequencyOutOfRangeMessage.AutoSize = true;
        frequencyOutOfRangeMessage.BackColor = SystemColors.Control;
        frequencyOutOfRangeMessage.ColumnCount = 1;
        frequencyOutOfRangeMessage.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        frequencyOutOfRangeMessage.Controls.Add(frequencyOutOfRangeLabel, 0, 0);
        frequencyOutOfRangeMessage.Dock = DockStyle.Bottom;
        frequencyOutOfRangeMessage.Location = new Point(0, 400);
        frequencyOutOfRangeMessage.Margin = new Padding(4, 4, 4, 4);
        frequencyOutOfRangeMessage.Name = "frequencyOutOfRangeMessage";
        frequencyOutOfRangeMessage.RowCount = 1;
        frequencyOutOfRangeMessage.RowStyles.Add(new RowStyle());
        frequencyOutOfRangeMessage.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
        frequencyOutOfRangeMessage.Size = new Size(600, 40);
        frequencyOutOfRangeMessage.TabIndex = 16;
        frequencyOutOfRangeMessage.Visible = false;

        frequencyOutOfRangeLabel.AutoSize = true;
        frequencyOutOfRangeLabel.ForeColor = Color.Red;
        frequencyOutOfRangeLabel.Location = new Point(11, 10);
        frequencyOutOfRangeLabel.Margin = new Padding(11, 10, 11, 10);
        frequencyOutOfRangeLabel.Name = "frequencyOutOfRangeLabel";
        frequencyOutOfRangeLabel.Size = new Size(578, 20);
        frequencyOutOfRangeLabel.TabIndex = 0;
        frequencyOutOfRangeLabel.Text = "Frequency out of range";

        AutoScaleDimensions = new SizeF(8F, 20F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(600, 440);
        Controls.Add(frequencyOutOfRangeMessage);
        Controls.Add(sourceLabel);
        Controls.Add(waveTypeLabel);
        Controls.Add(waveformComboBox);
        Controls.Add(maxFrequencyLabel);
        Controls.Add(minFrequencyLabel);
        Controls.Add(muteButton);
        Controls.Add(sweepModeCheckBox);
        Controls.Add(frequencyPanel);
        Controls.Add(sweepGroupBox);
        Controls.Add(vibrationComboBox);
        Controls.Add(trackBar);
        Controls.Add(correctionFactorLabel);
        Controls.Add(correctionFactorNumericUpDown);
        FormBorderStyle = FormBorderStyle.FixedSingle;
        Margin = new Padding(4, 4, 4, 4);
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "FunctionGeneratorForm";
        Text = "Function Generator";
        FormClosing += FunctionGeneratorForm_FormClosing;
        Shown += FunctionGeneratorForm_Shown;
        VisibleChanged += FunctionGeneratorForm_VisibleChanged;
        ((System.ComponentModel.ISupportInitialize)correctionFactorNumericUpDown).EndInit();
        ((System.ComponentModel.ISupportInitialize)trackBar).EndInit();
        sweepGroupBox.ResumeLayout(false);
        sweepGroupBox.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)sweepTimeNumericUpDown).EndInit();
        ((System.ComponentModel.ISupportInitialize)endFrequencyNumericUpDown).EndInit();
        ((System.ComponentModel.ISupportInitialize)startFrequencyNumericUpDown).EndInit();
        frequencyPanel.ResumeLayout(false);
        frequencyPanel.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)frequencyInHzNumericUpDown).EndInit();
        frequencyOutOfRangeMessage.ResumeLayout(false);
        frequencyOutOfRangeMessage.PerformLayout();
        ResumeLayout(false);
        PerformLayout();
    }
}
