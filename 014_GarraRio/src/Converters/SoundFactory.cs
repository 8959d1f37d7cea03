/*
 * Creates sound players: file paths give FileSoundPlayer, resource keys give ResourceSoundPlayer.
 */
using Velbebex.Common.Interfaces;

namespace Converters;

sealed class SoundFactory : ISoundFactory {
  public ISound CreateFromFile(string filePath) {
    var sound = new FileSoundPlayer(filePath);
    return sound;
  }

  public ISound CreateFromResource(string resourceKey) {
    var sound = new ResourceSoundPlayer(resourceKey);
    return sound;
  }
}
