namespace NoiseVibrationHarshness.ViewModels.Dialogs;

using System;
using System.IO;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MelnoZa.Common.Audio;
using MelnoZa.Common.Interfaces;
using Microsoft.Win32;
using NoiseVibrationHarshness.Properties;
using BrivaVik.Signals;

/// <summary>
/// ViewModel for LoadAudioFileDialog.
/// </summary>
public partial class LoadAudioFileViewModel : ObservableObject
{
    private static readonly INAudioInstanceManager audioService = Velbebex.SimpleIoC.Current.Resolve<INAudioInstanceManager>();
    private INAudioData audioData;
    private INAudio audioPlayer = audioService.CreateNullInstance;

    /// <summary>
    /// Initializes a new instance of the <see cref="LoadAudioFileViewModel"/> class.
    /// </summary>
    public LoadAudioFileViewModel() => this.audioData = this.audioPlayer.CreateSignalFromFile(string.Empty);

    /// <summary>
    /// Event for closing the <see cref="LoadAudioFileDialog"/>.
    /// </summary>
    public event EventHandler? CloseRequested;

    /// <summary>
    /// Event for providing a signal from the loaded wave file.
    /// </summary>
    public event EventHandler<SignalCreatedEventArgs>? SignalCreated;

    /// <summary>
    /// Gets the name of the loaded file.
    /// </summary>
    [ObservableProperty]
    private string fileName = string.Empty;

    /// <summary>
    /// Gets the sample rate of the loaded signal.
    /// </summary>
    [ObservableProperty]
    private int sampleRate;

    /// <summary>
    /// Gets the number of channels in the loaded signal.
    /// </summary>
    [ObservableProperty]
    private int channels;

    /// <summary>
    /// Gets the length of the loaded signal.
    /// </summary>
    [ObservableProperty]
    private TimeSpan length;

    /// <summary>
    /// Gets a value indicating whether audio is being played or not.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanOpenFile))]
    [NotifyPropertyChangedFor(nameof(CanCreateSignal))]
    [NotifyCanExecuteChangedFor(nameof(CreateSignalCommand))]
    [NotifyCanExecuteChangedFor(nameof(OpenCommand))]
    private bool isPlaying;

    /// <summary>
    /// Gets a value indicating whether a file was succesfully opened or not.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanCreateSignal))]
    [NotifyCanExecuteChangedFor(nameof(CreateSignalCommand))]
    [NotifyCanExecuteChangedFor(nameof(PlayCommand))]
    private bool fileOpened;

    /// <summary>
    /// Gets a message associated with the most recently encountered error.
    /// </summary>
    [ObservableProperty]
    private string? errorMessge = string.Empty;

    /// <summary>
    /// Gets value indicating whether the selected signal can be created or not.
    /// </summary>
    public bool CanCreateSignal => this.CanOpenFile && this.FileOpened;

    /// <summary>
    /// Gets a value indicating whether a new file can be opened or not.
    /// </summary>
    public bool CanOpenFile => this.IsPlaying == false;

    /// <summary>
    /// Opens a new wave file.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanOpenFile))]
    private void Open()
    {
        this.ErrorMessge = string.Empty;

        var dialog = new OpenFileDialog()
        {
            Title = Resources.SoundControl_buttonLoad_Click_Load_Wave_File,
            Filter = "Audio Files (*.wav)|*.wav"
        };

        bool? result = dialog.ShowDialog();
        // A cancelled or dismissed dialog returns false or null, which leaves the previously
        // loaded file and its values untouched.
        if (result != true)
        {
            return;
        }

        try
        {
            string path = dialog.FileName;
            // Playback is stopped before the data it reads is replaced.
            this.StopAudio();
            // A real instance is requested here because the stored player is normally the null
            // instance.
            this.audioData = audioService.CreateInstance.CreateSignalFromFile(path);
            this.FileName = Path.GetFileName(path);
            this.Channels = this.audioData.Channels;
            this.SampleRate = this.audioData.SampleRate;
            this.Length = this.audioData.TotalTime;
            this.FileOpened = true;
        }
        catch (FileLoadException ex)
        {
            // Clears the shown metadata so no stale values appear next to the error.
            this.ResetAudio();
            this.ErrorMessge = Resources.SoundControl_buttonLoad_Click_File_Load_Exception;
            Velbebex.Common.Tracer.WriteWarning(Resources.SoundControl_buttonLoad_Click_Error_Loading_file_exception_);
            Velbebex.Common.Tracer.WriteException(ex);
        }
        catch (Exception ex)
        {
            this.ResetAudio();
            this.ErrorMessge = Resources.SoundControl_buttonLoad_Click_Invalid_wave_file_header;
            Velbebex.Common.Tracer.WriteException(ex);
        }
    }

    /// <summary>
    /// Plays the loaded audio, or stops it if it is already playing.
    /// </summary>
    [RelayCommand(CanExecute = nameof(FileOpened))]
    private void Play()
    {
        this.ErrorMessge = string.Empty;

        // The player's runtime type doubles as the playback flag: only a real NAudio instance
        // counts as playing, and the null instance stands for idle. This makes Play a toggle.
        if (this.audioPlayer is NAudio)
        {
            this.StopAudio();
            return;
        }

        // Each playback gets a fresh instance. FinishedAction swaps it back to the null instance,
        // so the check above only holds while audio is active.
        this.audioPlayer = Velbebex.SimpleIoC.Current.Resolve<INAudioInstanceManager>().CreateInstance;

        if (this.audioPlayer.PlayAudio(this.audioData, this.FinishedAction))
        {
            this.IsPlaying = true;
            this.ErrorMessge = string.Empty;
        }
        else
        {
            // On failure, this restores the idle state (IsPlaying false, null player) so the next
            // Play attempts playback again instead of trying to stop.
            this.FinishedAction();
            this.ErrorMessge = Resources.SoundControl_ButtonPlayClick_There_was_an_error_while_attempting_to_play_the_selected_audio__Please_plug_in_headphones_speakers_and_try_again_;
        }
    }

    /// <summary>
    /// Creates a signal from the loaded audio data and notifies listeners.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanCreateSignal))]
    private void CreateSignal()
    {
        this.ErrorMessge = string.Empty;
        // Empty data would produce a zero-length signal, so it is rejected here with a message.
        if (this.audioData.Data.Length == 0)
        {
            this.ErrorMessge = "Audio signal is empty.";
            return;
        }

        // Samples are spaced one sample period apart on the X axis. For example, 48000 Hz gives
        // 1/48000 s, about 20.8 µs per sample.
        var signal = new SignalS(this.audioData.Data.Length)
        {
            Data = this.audioData.Data,
            ScaleX = 1f / this.audioData.SampleRate,
            OffsetX = 1
        };
        signal.Invalidate();

        // SignalCreated is raised before CloseRequested so listeners receive the signal while the
        // dialog is still open.
        this.SignalCreated?.Invoke(this, new SignalCreatedEventArgs { Signal = signal, SampleRate = this.audioData.SampleRate });
        this.CloseRequested?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Cancels this window.
    /// </summary>
    [RelayCommand]
    private void Cancel()
    {
        // Stops playback so audio doesn't continue after the dialog closes.
        this.StopAudio();
        this.CloseRequested?.Invoke(this, EventArgs.Empty);
    }

    private void StopAudio()
    {
        if (this.audioPlayer is NAudio)
        {
            this.audioPlayer.StopAudio();
            // Clears IsPlaying and returns to the null player, which re-enables Open and
            // CreateSignal.
            this.FinishedAction();
        }
    }

    private void FinishedAction()
    {
        this.IsPlaying = false;
        this.audioPlayer = Velbebex.SimpleIoC.Current.Resolve<INAudioInstanceManager>().CreateNullInstance;
    }

    private void ResetAudio()
    {
        // Uses the same placeholder data the constructor builds.
        this.audioData = this.audioPlayer.CreateSignalFromFile(string.Empty);
        this.Channels = 0;
        this.SampleRate = 0;
        this.FileName = string.Empty;
        this.Length = TimeSpan.Zero;
    }
}
