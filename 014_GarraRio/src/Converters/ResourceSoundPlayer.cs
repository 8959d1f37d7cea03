/*
 * Plays a sound stored as a byte array in localized resources through a System.Media SoundPlayer,
 * which has no end notification, so completion is signalled by a timer. The constructor reads the
 * sample layout from the bytes, computes the clip length in milliseconds and uses it as the timer
 * interval. Play starts the sound and the timer together. PlaybackCompleted fires from the timer's
 * Elapsed event or directly from Stop.
 */
using System;
using System.IO;
using System.Media;
using System.Threading;
using Velbebex.Common.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Timer = System.Timers.Timer;

namespace Converters;

sealed class ResourceSoundPlayer : ISound, IDisposable {
  private const string FormatChunkId = "fmt ";
  private const string DataChunkId = "data";
  private readonly SoundPlayer soundPlayer;
  private readonly Localizer localizer;
  private readonly Timer completionTimer;
  private Action playbackCompleted;

  public ResourceSoundPlayer(string resourceKey) {
    localizer = VelbebexIoC.Default.Resolve<Localizer>(StringTable.GetString(29713));
    soundPlayer = new SoundPlayer();
    // When the resource is missing or not a byte array, the player stays empty and completionTimer
    // stays null, which is why Play, Stop and Dispose check it.
    if (localizer.GetObject(resourceKey) is not byte[] data) {
      return;
    }

    int duration = GetDurationMilliseconds(data);
    completionTimer = new Timer(duration);
    completionTimer.AutoReset = ValueTable.GetInt(1) != 0;
    completionTimer.Elapsed += OnTimerElapsed;
    // Load reads the stream synchronously, so the stream is disposed at the end of the constructor
    // only after the data is in the player.
    using var stream = new MemoryStream(data);
    soundPlayer.Stream = stream;
    soundPlayer.Load();
  }

  /// <summary>
  /// Runs on a timer thread, not on the thread that called Play.
  /// </summary>
  private void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs e) {
    var handler = playbackCompleted;
    if (handler == null) {
      return;
    }

    handler();
  }

  /// <summary>
  /// Takes channel count, sample rate and bits per sample at fixed offsets after the first marker
  /// and the data length right after the second, then divides the data length by the byte rate and
  /// scales it, rounding up.
  /// </summary>
  private static int GetDurationMilliseconds(byte[] data) {
    int formatOffset = FindMarkerEnd(data, StringTable.GetString(30143));
    short channels = BitConverter.ToInt16(data, formatOffset + ValueTable.GetInt(20));
    int sampleRate = BitConverter.ToInt32(data, formatOffset + ValueTable.GetInt(6));
    short bitsPerSample = BitConverter.ToInt16(data, formatOffset + ValueTable.GetInt(25));
    int dataOffset = FindMarkerEnd(data, StringTable.GetString(30555));
    int dataSize = BitConverter.ToInt32(data, dataOffset);
    int bytesPerSecond = channels * sampleRate * bitsPerSample / ValueTable.GetInt(6);
    return (int)Math.Ceiling((double)dataSize / (double)bytesPerSecond * ValueTable.GetDouble(22));
  }

  /// <summary>
  /// Compares the marker's characters with the bytes at each scan position and returns the index
  /// just past the first match; throws once the scan reaches the end without one.
  /// </summary>
  private static int FindMarkerEnd(byte[] data, string marker) {
    int position = ValueTable.GetInt(1);
    while (position < data.Length) {
      int offset = ValueTable.GetInt(1);
      string text = marker;
      bool matched = ValueTable.GetInt(1) != 0;
      for (int index = ValueTable.GetInt(1); index < text.Length; index += ValueTable.GetInt(4)) {
        char expected = text[index];
        if (data[position + offset] != expected) {
          matched = ValueTable.GetInt(1) != 0;
          break;
        }

        matched = ValueTable.GetInt(4) != 0;
        offset += ValueTable.GetInt(4);
      }

      if (matched) {
        return position + marker.Length;
      }

      position += ValueTable.GetInt(4);
    }

    throw (new Exception(StringTable.GetString(28877)));
  }

  public void Play() {
    soundPlayer.Play();
    completionTimer?.Start();
  }

  /// <summary>
  /// Raises PlaybackCompleted at once on the calling thread, unlike the timer path.
  /// </summary>
  public void Stop() {
    soundPlayer.Stop();
    completionTimer?.Stop();
    var handler = playbackCompleted;
    if (handler == null) {
      return;
    }

    handler();
  }

  public event Action PlaybackCompleted {
    add {
      for (Action current = playbackCompleted, updated;;) {
        updated = (Action)Delegate.Combine(current, value);
        var previous = Interlocked.CompareExchange(ref playbackCompleted, updated, current);
        if (previous == current) {
          break;
        }

        current = previous;
      }
    }

    remove {
      for (Action current = playbackCompleted, updated;;) {
        updated = (Action)Delegate.Remove(current, value);
        var previous = Interlocked.CompareExchange(ref playbackCompleted, updated, current);
        if (previous == current) {
          break;
        }

        current = previous;
      }
    }
  }

  public void Dispose() {
    soundPlayer.Dispose();
    if (completionTimer == null) {
      return;
    }

    completionTimer.Elapsed -= OnTimerElapsed;
    completionTimer.Dispose();
  }
}
