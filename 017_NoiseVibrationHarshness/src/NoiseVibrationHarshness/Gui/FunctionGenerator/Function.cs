/*
 * Generates a mono float audio signal, either sine or square, and plays it through an NAudio
 * WaveOutEvent that pulls samples from Read. The frequency comes from a fixed setting, from a
 * linear sweep advanced once per sample, or from a Vibration. The Vibration is calculated from the
 * rpm, road speed and gear that the tach controller's events store in fields. Read applies mute
 * and waveform changes only at cycle boundaries, reports the current frequency to the UI once per
 * buffer, and copies each buffer to an optional WAV writer guarded by a lock. Active starts and
 * stops playback, and Dispose stops playback and capture and unsubscribes from the tach
 * controller.
 */
using NAudio.Wave;

using QuavoRix.EventTypes;

using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.Vibrations;

using Velbebex.Automotive;

using TorleLia.BrivaVik.Core.Units;

using System.IO;

using MelnoZa.Common.Audio;
using WaveProvider32 = MelnoZa.Common.Audio.WaveProvider32;

namespace NoiseVibrationHarshness.Gui.FunctionGenerator;

public class FunctionGenerator : WaveProvider32, IDisposable
{
    private const double CircleInRadians = 2 * Math.PI;

    private readonly ITachController _tachController;
    private readonly float _maxSupportedFrequencyInHz;
    private bool _disposed;
    /// <summary>
    /// Position within one cycle in radians, which Read keeps in [0, 2π). It is reset to zero when
    /// output unmutes, so each tone starts from phase zero.
    /// </summary>
    private double _phaseAngle;
    /// <summary>
    /// Starts true so that the first Read after Muted becomes false resets the phase. It follows
    /// Muted only at the end of a cycle, never mid-cycle.
    /// </summary>
    private bool _outputMuted = true;
    /// <summary>
    /// Waveform as captured by Read at unmute and at each cycle wrap, so a change to Waveform never
    /// switches shape in the middle of a cycle.
    /// </summary>
    private Waveform _activeWaveform;
    private WaveOutEvent? _waveOut;
    /// <summary>
    /// Sweep state: the number of samples over which the frequency moves linearly from start to
    /// destination, and the index of the next sample.
    /// </summary>
    private int _sweepSampleCount;
    private int _sweepPosition;
    private float _sweepStartFrequency;
    private float _sweepDestinationFrequency;
    private double _rpm;
    private double _roadSpeedMph;
    private int _currentGear;
    private WaveFileWriter? _waveFileWriter;
    private readonly object _waveFileLock = new();

    public FunctionGenerator(ITachController tachController)
    {
        _tachController = tachController;

        // Caps the usable frequency at a fifth of the sample rate, so 44100 Hz sampling gives 8820
        // Hz. The square wave also uses this cap to decide how many harmonics to add.
        _maxSupportedFrequencyInHz = WaveFormat.SampleRate / 5f;
        MinAllowedFrequencyInHz = 0;
        _tachController.RoadSpeedCaptured += OnRoadSpeedCaptured;
        MaxAllowedFrequencyInHz = MaxSupportedFrequencyInHz;
        _tachController.GearChanged += OnGearChanged;
        Muted = true;
        _tachController.RpmCaptured += OnRpmCaptured;
        FrequencyInHz = 1;
        Amplitude = 1;
    }

    public event EventHandler? SweepComplete;

    public event EventHandler<FrequencyChangeEventArgs>? FrequencyReadyForUiUpdate;

    public event EventHandler? MutedStateChanged;

    public event EventHandler? ActiveChanged;


    public static float MinSupportedFrequencyInHz => 0;

    public float FrequencyInHz { get; set; }

    public float Amplitude { get; set; }

    public Vibration? Vibration { get; set; }

    public float VibrationCorrectionFactor { get; set; } = 1;

    /// <summary>
    /// Raises MutedStateChanged only on an actual change. Setting it true does not silence output
    /// at once, because Read waits for the current cycle to finish.
    /// </summary>
    public bool Muted
    {
        get;
        set
        {
            if (field != value)
            {
                field = value;
                OnMutedStateChanged();
            }
        }
    }

    public float MaxSupportedFrequencyInHz => _maxSupportedFrequencyInHz;

    public float MaxAllowedFrequencyInHz { get; set; }

    public float MinAllowedFrequencyInHz { get; set; }

    public Waveform Waveform { get; set; }

    public bool PerformingSweep { get; private set; }

    public bool WaveFileCaptureActive => _waveFileWriter is not null;

    /// <summary>
    /// True while a WaveOutEvent exists. If starting playback throws, the device is already
    /// released and ActiveChanged is not raised.
    /// </summary>
    public bool Active
    {
        get => _waveOut is not null;
        set
        {
            if (Active != value)
            {
                if (value)
                    StartPlaybackUnsafe();
                else
                    StopPlaybackUnsafe();

                OnActiveStateChanged();
            }
        }
    }

    public bool FrequencyIsOutOfRange => GetFrequencyIsOutOfRange(FrequencyInHz);

    public void Start() => Active = true;

    public void Stop() => Active = false;
    public void StopSweep() => PerformingSweep = false;

    /// <summary>
    /// The sample count is rounded up, so 0.5 s at 44100 Hz gives 22050 samples.
    /// </summary>
    public void StartSweepFromCurrentFrequency(float destinationFrequency, TimeSpan sweepTime)
    {
        StopSweep();
        _sweepPosition = 0;
        _sweepStartFrequency = FrequencyInHz;
        PerformingSweep = true;
        _sweepDestinationFrequency = destinationFrequency;
        _sweepSampleCount = (int)Math.Ceiling(WaveFormat.SampleRate * sweepTime.TotalSeconds);
    }

    /// <summary>
    /// Called by Read once per sample while sweeping. For example, a sweep from 100 Hz to 200 Hz
    /// over 4 samples gives 100, 125, 150, 175 and 200 Hz. The position then reaches 5, which
    /// exceeds 4, so the sweep ends after 5 samples and SweepComplete is raised from inside Read.
    /// </summary>
    public void UpdateFrequencyForSweep()
    {
        var totalRange = _sweepDestinationFrequency - _sweepStartFrequency;
        var nextFrequency = _sweepStartFrequency + (totalRange * _sweepPosition) / _sweepSampleCount;

        FrequencyInHz = nextFrequency;

        _sweepPosition++;

        if (_sweepPosition > _sweepSampleCount)
        {
            PerformingSweep = false;
            OnSweepComplete();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// A frequency must lie within both the supported range (0 to a fifth of the sample rate) and
    /// the caller's allowed range, and each bound is inclusive.
    /// </summary>
    public bool GetFrequencyIsOutOfRange(float frequencyInHz)
    {
        if (frequencyInHz < MinSupportedFrequencyInHz)
            return true;

        if (frequencyInHz > MaxSupportedFrequencyInHz)
            return true;

        if (frequencyInHz < MinAllowedFrequencyInHz)
            return true;

        if (frequencyInHz > MaxAllowedFrequencyInHz)
            return true;

        return false;
    }

    public void OnRpmCaptured(object? sender, ValueCapturedEventArgs<double> rpm) => _rpm = rpm.Data;

    /// <summary>
    /// Stores speed in mph. Kph values are converted, and any other unit yields zero.
    /// </summary>
    public void OnRoadSpeedCaptured(object? sender, ValueCapturedEventArgs<VehicleSpeed> roadSpeed)
    {
        if (roadSpeed.Data.Units == RoadSpeedUnits.Mph)
        {
            _roadSpeedMph = roadSpeed.Data.Value;
            return;
        }

        if (roadSpeed.Data.Units == RoadSpeedUnits.Kph)
        {
            _roadSpeedMph = roadSpeed.Data.Value.ConvertKphToMph();
            return;
        }

        _roadSpeedMph = 0;
    }

    public void OnGearChanged(object? sender, EventArgs e)
    {
        // The gear is read back from the sender, so the event only takes effect when an
        // ITachController raises it.
        if (sender is ITachController tachController)
        {
            _currentGear = tachController.CurrentGear;
        }
    }

    /// <summary>
    /// Returns false without touching the stream if a capture is already running. The file is
    /// 16-bit mono at the generator's sample rate, and Read converts its float samples as it writes
    /// them.
    /// </summary>
    public bool BeginWaveFileCapture(Stream destinationStream)
    {
        if (WaveFileCaptureActive)
            return false;

        var format = new WaveFormat(WaveFormat.SampleRate, 16, 1);
        _waveFileWriter = new WaveFileWriter(destinationStream, format);

        return true;
    }

    public bool BeginWaveFileCapture(string filename)
    {
        if (WaveFileCaptureActive)
            return false;

        var fileStream = new FileStream(filename, FileMode.Create, FileAccess.Write);
        return BeginWaveFileCapture(fileStream);
    }

    public void StopWaveFileCapturing()
    {
        // The writer is detached inside the same lock that Read holds while writing, so no buffer
        // is written to a disposed writer.
        lock (_waveFileLock)
        {
            if (WaveFileCaptureActive)
            {
                var writer = _waveFileWriter;
                _waveFileWriter = null;
                writer?.Dispose();
            }
        }
    }

    protected void OnSweepComplete() => SweepComplete?.Invoke(this, EventArgs.Empty);

    protected void OnFrequencyReadyForUiUpdate(float newFrequency, bool frequencyIsOutOfRange) => FrequencyReadyForUiUpdate?.Invoke(this, new FrequencyChangeEventArgs(newFrequency, frequencyIsOutOfRange));

    protected void OnMutedStateChanged() => MutedStateChanged?.Invoke(this, EventArgs.Empty);

    protected void OnActiveStateChanged() => ActiveChanged?.Invoke(this, EventArgs.Empty);

    protected virtual void Dispose(bool disposing)
    {
        if (_disposed)
            return;

        if (disposing)
        {
            // Stops and disposes the output device, then closes any running capture.
            Active = false;
            StopWaveFileCapturing();
            if (_tachController is not null)
            {
                _tachController.RpmCaptured -= OnRpmCaptured;
                _tachController.RoadSpeedCaptured -= OnRoadSpeedCaptured;
                _tachController.GearChanged -= OnGearChanged;
            }

            var waveOut = _waveOut;
            waveOut?.Dispose();
        }

        _disposed = true;
    }

    protected override int Read(float[] buffer, int offset, int sampleCount)
    {
        // Unmuting takes effect at once and starts a fresh cycle at phase zero with the current
        // Waveform.
        if (_outputMuted && !Muted)
        {
            _phaseAngle = 0;
            _outputMuted = false;
            _activeWaveform = Waveform;
        }

        // The Vibration-driven frequency is recomputed once per buffer. During a sweep, the sweep
        // sets the frequency instead.
        if (Vibration is not null && !PerformingSweep)
            CalculateFrequencyInHz();

        var phaseAnglePositionIncrement = CalculatePhaseAnglePositionIncrement();

        for (var offsetIndex = 0; offsetIndex < sampleCount; offsetIndex++)
        {
            // A sweep changes the frequency on every sample, so the phase increment is recomputed
            // here rather than once per buffer.
            if (PerformingSweep)
            {
                UpdateFrequencyForSweep();
                phaseAnglePositionIncrement = CalculatePhaseAnglePositionIncrement();
            }

            // Reports the frequency once per buffer, after the first sweep step. With no current
            // context, a plain SynchronizationContext runs the handler synchronously on the thread
            // calling Read.
            if (offsetIndex == 0)
            {
                var newFrequency = FrequencyInHz;
                var sc = SynchronizationContext.Current ?? new SynchronizationContext();

                //using Send blocks the UI thread, but this should not pose a problem as the audio will stall
                //regardless for the time interval the UI is blocked
                sc.Send(
                    state => OnFrequencyReadyForUiUpdate(
                        newFrequency,
                        GetFrequencyIsOutOfRange(newFrequency)),
                    null);
            }

            // While output is muted, zeros are written and the phase stays where it is.
            float amplitude = 0;

            if (!_outputMuted)
            {
                var waveform = _activeWaveform;

                if (waveform is Waveform.Sine)
                    amplitude = (float)Math.Sin(_phaseAngle) * Amplitude;
                else if (waveform is Waveform.Square)
                    amplitude = CalculateSquareWaveAmplitude(_phaseAngle, FrequencyInHz) * Amplitude;

                _phaseAngle += phaseAnglePositionIncrement;

                // Mute and waveform changes are applied when a full cycle wraps, so a sine stops
                // at a zero crossing instead of cutting off mid-swing.
                if (_phaseAngle >= CircleInRadians)
                {
                    _phaseAngle -= CircleInRadians;
                    //Only mute the signal if we were asked to mute, otherwise we get stuck in a perpetual mute status.
                    if (Muted)
                        _outputMuted = true;

                    _activeWaveform = Waveform;
                }
            }

            buffer[offsetIndex + offset] = amplitude;
        }

        // The whole buffer, silent samples included, is copied to the capture file under the lock
        // shared with StopWaveFileCapturing.
        lock (_waveFileLock)
        {
            _waveFileWriter?.WriteSamples(buffer, offset, sampleCount);
        }
        return sampleCount;
    }

    /// <summary>
    /// On failure the half-created device is stopped and disposed so that Active reads false, and
    /// the exception is rethrown.
    /// </summary>
    private void StartPlaybackUnsafe()
    {
        _waveOut = new WaveOutEvent();
        try
        {
            _waveOut.Init(this);
            _waveOut.Play();
        }

        catch (Exception)
        {
            StopPlaybackUnsafe();
            throw;
        }
    }

    /// <summary>
    /// Vibration returns a per-minute rate, and dividing by 60 gives cycles per second. So 1800
    /// with a correction factor of 1 gives 30 Hz, and negative results become 0 Hz.
    /// </summary>
    private void CalculateFrequencyInHz()
    {
        var rpmForVibration = Vibration!.Calculate(_rpm, _roadSpeedMph, _currentGear);

        if (rpmForVibration < 0)
            FrequencyInHz = 0;
        else
            FrequencyInHz = VibrationCorrectionFactor * (float)rpmForVibration / 60f;
    }

    /// <summary>
    /// Radians to advance per sample: at 441 Hz with 44100 Hz sampling, 2π·441/44100 ≈ 0.0628.
    /// Out-of-range frequencies give zero, so the phase stops advancing.
    /// </summary>
    private double CalculatePhaseAnglePositionIncrement() => FrequencyIsOutOfRange ? 0 : CircleInRadians * FrequencyInHz / WaveFormat.SampleRate;    //CircleInRadians equals 2 * Pi, which is the amount of rotation is required to "close" a perfect circle

    private float CalculateSquareWaveAmplitude(double currentPhaseAngleInRadians, float baseFrequency)
    {
        //https://www.allaboutcircuits.com/textbook/alternating-current/chpt-16/equation-calculating-square-wave-fourier-sum/
        //Calculates a good approximation of the wanted signal
        //This method should remain as allocation free as possible as it directly influences the quality of the sound output
        var wave = 0.0;
        //Only calculate odd harmonics. This also has the benefit of producing a square wave instead of a sawtooth wave
        if (baseFrequency > MinSupportedFrequencyInHz)
        {
            // Sums sin(nθ)/n over odd n = 1, 3, 5 and so on, which tends to π/4 times a unit
            // square wave. Terms stop when a harmonic would pass the maximum supported frequency,
            // or after 28 terms (n up to 55). For example, 1000 Hz with an 8820 Hz cap uses n = 1,
            // 3, 5 and 7, since 9000 Hz exceeds the cap. A base frequency of zero returns 0.
            var currentHarmonic = 0;
            var harmonicDivisor = 1.0;

            while (baseFrequency * harmonicDivisor <= MaxSupportedFrequencyInHz)
            {
                wave += Math.Sin(currentPhaseAngleInRadians * harmonicDivisor) / harmonicDivisor;

                if (currentHarmonic >= 27)
                    break;

                currentHarmonic++;
                harmonicDivisor += 2;
            }
        }

        return (float)wave; //Even at the most intense distortion the output level is close to 1.0f
    }

    /// <summary>
    /// Exceptions from Stop are swallowed so the device is still released. The field is cleared
    /// before Dispose so that Active reads false.
    /// </summary>
    private void StopPlaybackUnsafe()
    {
        if (_waveOut is not null)
        {
            try
            {
                _waveOut.Stop();
            }
            catch (Exception) { }
            var tmp = _waveOut;
            _waveOut = null;
            tmp.Dispose();
        }
    }
}
