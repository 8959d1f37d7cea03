/*
 * Declares audio playback, square wave output and WAV saving, with a manager that creates either a
 * real or a null audio instance.
 */
using System;
using System.IO;

namespace MelnoZa.Common.Interfaces
{
   public interface INAudio : IDisposable
   {
      bool PlayAudio(short[] data, int length, int sampleRate);
      bool PlaySquareWaveSignal(float frequency);
      void StopAudio();
      INAudioData CreateSignalFromFile (string filename);
      /// <summary>
      /// Plays data, such as the result of CreateSignalFromFile, and takes an action for when
      /// playback stops.
      /// </summary>
      bool PlayAudio(INAudioData data, Action stopped);
      void SaveAudioToWav (Stream stream, short[] data, int length, int sampleRate);
   }

   public interface INAudioInstanceManager
   {
      INAudio CreateInstance { get; }
      INAudio CreateNullInstance { get; }
   }

   public interface INAudioData
   {
      short[] Data { get; }
      int SampleRate { get; }
      TimeSpan TotalTime { get; }
      int Channels { get; }
   }
}
