#nullable disable
using System;
using MelnoZa.Common.Interfaces;

namespace MelnoZa.Common.Audio
{
	/// <summary>
	/// Audio data without any samples.
	/// </summary>
	internal sealed class EmptyAudioData : INAudioData
	{
		short[] data;
		int sampleRate;
		TimeSpan totalTime;
		int channels;

		/// <summary>
		/// Initializes a new instance of the <see cref="EmptyAudioData"/> class.
		/// </summary>
		internal EmptyAudioData()
		{
			Data = Array.Empty<short>();
			SampleRate = 0;
		}

		/// <summary>
		/// Gets the data.
		/// </summary>
		public short[] Data
		{
			get => data;
			private set => data = value;
		}

		/// <summary>
		/// Gets the sample rate.
		/// </summary>
		public int SampleRate
		{
			get => sampleRate;
			private set => sampleRate = value;
		}

		/// <summary>
		/// Gets the total time.
		/// </summary>
		public TimeSpan TotalTime
		{
			get => totalTime;
			private set => totalTime = value;
		}

		/// <summary>
		/// Gets the channels.
		/// </summary>
		public int Channels
		{
			get => channels;
			private set => channels = value;
		}
	}
}
