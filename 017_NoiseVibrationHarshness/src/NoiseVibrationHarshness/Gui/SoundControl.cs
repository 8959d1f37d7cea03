/*
 * Loads a wave file, shows its channel count, length and sample rate, plays it, and hands its
 * samples to subscribers as a signal. Audio holds either a null instance or a real playback
 * instance. The Play button switches between the two, and ButtonPlayClickReset always puts the
 * null instance back. AudioData is replaced only by a successful load, and Create Signal turns it
 * into a SignalS. The function-generator listener added in the constructor is removed when the
 * control is disposed.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using MelnoZa.Common.Audio;
using MelnoZa.Common.Interfaces;
using BrivaVik.Signals;
using Velbebex.Common;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Settings;

namespace NoiseVibrationHarshness.Gui
{
    public partial class SoundControl : UserControl
    {
        private readonly VibrationSettings _vibrationSettings;
        private INAudio Audio;
        /// <summary>
        /// Set on each function-generator state event; true only when the generator is active and
        /// not muted.
        /// </summary>
        private bool UseFileAnyway;
        private INAudioData AudioData;

        public SoundControl(VibrationSettings vibrationSettings)
        {
            InitializeComponent();
            TranslateForm();
            // Starting with the null instance gives StopAudio and the Play toggle an object before
            // any file is loaded. Create and Play stay disabled until SetText runs after a
            // successful load.
            Audio = Velbebex.SimpleIoC.Current.Resolve<INAudioInstanceManager>().CreateNullInstance;
            AudioData = Audio.CreateSignalFromFile(string.Empty);
            buttonCreate.Enabled = buttonPlay.Enabled = false;
            Disposed += SoundControl_Disposed;
            // The settings object is kept in a field so RemoveListeners can unregister this same
            // handler on dispose.
            vibrationSettings.AddFunctionGeneratorListener(VibrationSettingsOnFunctionGeneratorStateEvent);
            this._vibrationSettings = vibrationSettings;
        }

        public event Action<Signal, int> NewSignalUpdateEvent;

        private static SignalS GetSignal(INAudioData audioData)
        {
            // ScaleX is seconds per sample, so the x axis reads as time. At 44100 Hz each step is
            // about 22.7 microseconds, and 44100 samples span one second.
            var result = new SignalS(audioData.Data.Length)
            {
                Data = audioData.Data,
                ScaleX = 1.0 / audioData.SampleRate,
                OffsetX = 0
            };

            result.Invalidate();
            return result;
        }

        private void TranslateForm()
        {
            buttonLoad.Text = Resources.SoundControl_Load;
            label2.Text = Resources.SoundControl_Channels;
            labelT.Text = Resources.SoundControl_Length;
            buttonCreate.Text = Resources.SoundControl_CreateSignal;
            groupBox.Text = Resources.SoundControl_SoundProperties;
            labelF.Text = Resources.SoundControl_Filename;
            buttonPlay.Text = Resources.SoundControl_Play;
            labelS.Text = Resources.SoundControl_SampleRate;
        }

        private void RemoveListeners()
        {
            _vibrationSettings.RemoveFunctionGeneratorListener(VibrationSettingsOnFunctionGeneratorStateEvent);
            Audio.StopAudio();
            textChannels.Text = string.Empty;
            textLength.Text = string.Empty;
            textSampleRate.Text = string.Empty;
        }

        private void VibrationSettingsOnFunctionGeneratorStateEvent(FunctionGeneratorState fgState)
        {
            UseFileAnyway = fgState.Active && !fgState.Muted;
        }

        private void SetText(string filename)
        {
            textChannels.Text = AudioData.Channels.ToString(CultureInfo.CurrentCulture);
            textLength.Text = string.Empty;
            // Minutes and Seconds are components of the time span, not totals. For 125 s this
            // gives "2 minute(s) and 5 second(s)". A clip shorter than one second leaves the text
            // empty.
            if (AudioData.TotalTime.TotalMinutes >= 1)
            {
                textLength.Text += AudioData.TotalTime.Minutes + @" minute(s) and ";
            }
            if (AudioData.TotalTime.TotalSeconds >= 1)
            {
                textLength.Text += AudioData.TotalTime.Seconds + @" second(s)";
            }
            textSampleRate.Text = AudioData.SampleRate.ToString(CultureInfo.CurrentCulture);
            textFile.Text = Path.GetFileName(filename);
            buttonCreate.Enabled = buttonPlay.Enabled = true;
        }

        private void buttonLoad_Click(object sender, EventArgs e)
        {
            using var openFileDialog = new OpenFileDialog {Title = Resources.SoundControl_buttonLoad_Click_Load_Wave_File, Filter = @"Wave Files (.wav) | *.wav"};

            if (openFileDialog.ShowDialog(this) != DialogResult.OK) return;
            try
            {
                var filename = openFileDialog.FileName;
                // Playback is stopped and the button reset before AudioData is replaced. If the
                // load then throws, the previous AudioData and the button states stay as they
                // were.
                Audio.StopAudio();
                ButtonPlayClickReset();
                AudioData = Velbebex.SimpleIoC.Current.Resolve<INAudioInstanceManager>().CreateInstance.CreateSignalFromFile(filename);
                SetText(filename);
            }
            catch (FileLoadException exception)
            {
                var infoMessage = Resources.SoundControl_buttonLoad_Click_Error_Loading_file_exception_ + exception;
                MessageBox.Show(infoMessage, Resources.SoundControl_buttonLoad_Click_File_Load_Exception);
                Tracer.WriteInfo(infoMessage);
            }
            catch (Exception ex)
            {
                Tracer.WriteException(ex);
                MessageBox.Show(Resources.SoundControl_buttonLoad_Click_Invalid_wave_file_header, Resources.SoundControl_buttonLoad_Click_Error_Loading_file_correct_or_invaild);
            }
        }

        private void ButtonPlayClick(object sender, EventArgs e)
        {
            // Only a started playback leaves a real NAudio instance in Audio, since
            // ButtonPlayClickReset swaps it back to the null one. A click in that state therefore
            // acts as Stop.
            if (Audio is MelnoZa.Common.Audio.NAudio){
                Audio.StopAudio();
                ButtonPlayClickReset();
                return;
            }

            Audio = Velbebex.SimpleIoC.Current.Resolve<INAudioInstanceManager>().CreateInstance;

            // ButtonPlayClickReset is passed to PlayAudio as its callback. A false result resets
            // the button at once and asks for an output device.
            if (Audio.PlayAudio(AudioData, ButtonPlayClickReset))
            {
                buttonPlay.Text = Resources.SoundControl_ButtonPlayClick_Stop;
            }
            else
            {
                ButtonPlayClickReset();
                MessageBox.Show(Resources.SoundControl_ButtonPlayClick_There_was_an_error_while_attempting_to_play_the_selected_audio__Please_plug_in_headphones_speakers_and_try_again_, Resources.SoundControl_ButtonPlayClick_Audio_Playback_Problem, MessageBoxButtons.OK);
            }
        }

        private void ButtonPlayClickReset()
        {
            Audio = Velbebex.SimpleIoC.Current.Resolve<INAudioInstanceManager>().CreateNullInstance;
            buttonPlay.Text = Resources.SoundControl_ButtonPlayClick_Play;
        }

        private void OnNewSignalUpdate(SignalS sig, int sampleRate)
        {
            NewSignalUpdateEvent?.Invoke(sig, sampleRate);
        }

        private void ButtonCreateClick(object sender, EventArgs e)
        {
            // Guards against creating a signal before any file has been loaded; an empty sample
            // array gets a message instead.
            if (!(AudioData.Data.Length > 0))
            {
                MessageBox.Show(@"The sound file has not been loaded.");
                return;
            }
            var sig = GetSignal(AudioData);

            OnNewSignalUpdate(sig, AudioData.SampleRate);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }

            base.Dispose(disposing);
        }

        private void SoundControl_Disposed(object sender, EventArgs e)
        {
            // Unregisters from the settings, stops audio and clears the property fields, so the
            // settings no longer call into this disposed control.
            RemoveListeners();
        }
    }
}
