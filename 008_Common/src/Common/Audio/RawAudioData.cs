#nullable disable
using System;
using MelnoZa.Common.Interfaces;

// Ignore Spelling: Raw

namespace MelnoZa.Common.Audio
{
	/// <summary>
	/// Contains raw audio data loaded from a file or created from raw data like a signal.
	/// </summary>
	internal sealed class RawAudioData : INAudioData
	{
		short[] data;
		int sampleRate;
		TimeSpan totalTime;
		int channels;

		/// <summary>
		/// Initializes a new instance of the <see cref="RawAudioData"/> class.
		/// </summary>
		/// <param name="data">The data.</param>
		/// <param name="sampleRate">The sample rate.</param>
		/// <param name="channels">The channels.</param>
		/// <param name="totalTime">The total time.</param>
		internal RawAudioData(short[] data, int sampleRate, int channels, TimeSpan totalTime)
		{
			Data = data;
			SampleRate = sampleRate;
			Channels = channels;
			TotalTime = totalTime;
		}

		/// <summary>
		/// Gets the data.
		/// </summary>
		/// <value>The data.</value>
		public short[] Data
		{
			get => data;
			private set => data = value;
		}

		/// <summary>
		/// Gets the sample rate.
		/// </summary>
		/// <value>The sample rate.</value>
		public int SampleRate
		{
			get => sampleRate;
			private set => sampleRate = value;
		}

		/// <summary>
		/// Gets the total time.
		/// </summary>
		/// <value>The total time.</value>
		public TimeSpan TotalTime
		{
			get => totalTime;
			private set => totalTime = value;
		}

		/// <summary>
		/// Gets the channels.
		/// </summary>
		/// <value>The channels.</value>
		public int Channels
		{
			get => channels;
			private set => channels = value;
		}
	}
}
