/*
 * Wraps a WPF MediaPlayer that plays an audio file and reports when playback ends. The constructor
 * checks the file exists, then builds the player on the main thread through the synchronizer and
 * waits for it. Play, Stop and handler removal are likewise sent to the main thread. A natural
 * end, a media failure and Stop all raise PlaybackCompleted, which is handed to a background
 * thread.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Media;
using Velbebex.Common.Interfaces;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;

namespace Converters;

sealed class FileSoundPlayer : ISound, IDisposable {
  private readonly MediaPlayer mediaPlayer;
  private readonly ISynchronizer synchronizer;
  private Action playbackCompleted;

  /// <summary>
  /// Throws FileNotFoundException before any player is made; the blocking Result means the
  /// constructor returns only after the main-thread creation has finished.
  /// </summary>
  public FileSoundPlayer(string filePath) {
    synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>(StringTable.GetString(31410));
    var loader = new MediaPlayerLoader();
    loader.SourcePath = filePath;
    loader.Owner = this;
    if (!File.Exists(loader.SourcePath)) {
      throw (new FileNotFoundException());
    }

    mediaPlayer = synchronizer.InvokeOnMainThreadAsync<MediaPlayer>(loader.CreateMediaPlayer).Result;
  }

  /// <summary>
  /// Ended and failed media share this handler, so subscribers see both as completion.
  /// </summary>
  private void OnMediaFinished(object sender, EventArgs e) {
    RaisePlaybackCompletedInBackground();
  }

  public void Play() {
    synchronizer.InvokeOnMainThread(() => PlayOnMainThread());
  }

  public void Stop() {
    synchronizer.InvokeOnMainThread(() => StopOnMainThread());
  }

  private void RaisePlaybackCompletedInBackground() {
    synchronizer.InvokeInBackground(() => RaisePlaybackCompleted());
  }

  public event Action PlaybackCompleted {
    add {
      // Lock-free add: combine with a snapshot and retry with the newer value whenever another
      // thread replaced the field in between.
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

  /// <summary>
  /// Stops and closes the player, which also raises PlaybackCompleted, then detaches the ended and
  /// failed handlers on the main thread.
  /// </summary>
  public void Dispose() {
    Stop();
    synchronizer.InvokeOnMainThread(() => DetachHandlers());
  }

  private void PlayOnMainThread() {
    mediaPlayer.Play();
  }

  private void StopOnMainThread() {
    mediaPlayer.Stop();
    mediaPlayer.Close();
    RaisePlaybackCompletedInBackground();
  }

  private void RaisePlaybackCompleted() {
    var handler = playbackCompleted;
    if (handler == null) {
      return;
    }

    handler();
  }

  private void DetachHandlers() {
    mediaPlayer.MediaEnded -= OnMediaFinished;
    mediaPlayer.MediaFailed -= OnMediaFinished;
  }

  /// <summary>
  /// Carries the path and owning instance into the delegate run on the main thread, where the
  /// player opens the absolute path and is wired to the owner's handler.
  /// </summary>
  private sealed class MediaPlayerLoader {
    public string SourcePath;
    public FileSoundPlayer Owner;

    internal MediaPlayer CreateMediaPlayer() {
      var player = new MediaPlayer();
      var uri = new Uri(Path.GetFullPath(SourcePath));
      player.Open(uri);
      player.MediaEnded += Owner.OnMediaFinished;
      player.MediaFailed += Owner.OnMediaFinished;
      return player;
    }
  }
}
