using System;
using MelnoZa.Common.Interfaces;
using System.IO;

namespace MelnoZa.Common.Audio
{
	/// <summary>
	/// Null implementation of the NAudio object.
	/// </summary>
	public sealed class NullNAudio : INAudio
	{
		/// <summary>
		/// Disposes this instance.
		/// </summary>
		public void Dispose()
		{

		}

		/// <summary>
		/// Plays the audio.
		/// </summary>
		/// <param name="data">The data.</param>
		/// <param name="length">The length.</param>
		/// <param name="sampleRate">The sample rate.</param>
		/// <returns>Returns true if successful otherwise false.</returns>
		public bool PlayAudio(short[] data, int length, int sampleRate)
		{
			return false;
		}

		/// <summary>
		/// Plays the square wave signal.
		/// </summary>
		/// <param name="frequency">The frequency.</param>
		/// <returns>Returns true if successful otherwise false.</returns>
		public bool PlaySquareWaveSignal(float frequency)
		{
			return false;
		}

		/// <summary>
		/// Stops the audio.
		/// </summary>
		public void StopAudio()
		{

		}

		public INAudioData CreateSignalFromFile(string filename)
		{
			return new EmptyAudioData();
		}

		/// <summary>
		/// Plays the audio.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="stopped"></param>
		/// <returns></returns>
		public bool PlayAudio(INAudioData data, Action stopped)
		{
			return false;
		}

		/// <summary>
		/// Saves the audio to wav.
		/// </summary>
		/// <param name="stream">The stream.</param>
		/// <param name="data">The data.</param>
		/// <param name="length">The length.</param>
		/// <param name="sampleRate">The sample rate.</param>
		public void SaveAudioToWav(Stream stream, short[] data, int length, int sampleRate)
		{
            
		}
	}
}
