using NAudio.Wave;

namespace MelnoZa.Common.Audio
{
	/// <summary>
	/// Provides a wave with 44.1 khz and a 32 bit depth.
	/// </summary>
	public abstract class  WaveProvider32 : IWaveProvider
	{
		/// <summary>
		/// The base sample rate used by CD audio files and the most widely used standard.
		/// </summary>
		public const int CdAudioSampleRate = 44100;

		/// <summary>
		/// The wave format
		/// </summary>
		private WaveFormat waveFormat;

		/// <summary>
		/// Gets the wave format.
		/// </summary>
		/// <value>The wave format.</value>
		public WaveFormat WaveFormat { get => waveFormat; private set => waveFormat = value; }

		/// <summary>
		/// Initializes a new instance of the <see cref="WaveProvider32"/> class.
		/// </summary>
		public WaveProvider32() : this(CdAudioSampleRate, 1)
		{

		}

		/// <summary>
		/// Initializes a new instance of the <see cref="WaveProvider32"/> class.
		/// </summary>
		/// <param name="sampleRate">The sample rate.</param>
		/// <param name="channels">The channels.</param>
		public WaveProvider32(int sampleRate, int channels)
		{
			SetWaveFormat(sampleRate, channels);
		}

		/// <summary>
		/// Sets the format of the wave.
		/// </summary>
		/// <param name="sampleRate">The sample rate.</param>
		/// <param name="channels">The channels.</param>
		public void SetWaveFormat(int sampleRate, int channels)
		{
			WaveFormat = WaveFormat.CreateIeeeFloatWaveFormat(sampleRate, channels);
		}

		public int Read(byte[] buffer, int offset, int count)
		{
			WaveBuffer waveBuffer = new WaveBuffer(buffer);
			int count2 = count / 4;
			return Read(waveBuffer.FloatBuffer, offset / 4, count2) * 4;
		}

		/// <summary>
		/// Reads the specified buffer.
		/// </summary>
		/// <param name="buffer">The buffer.</param>
		/// <param name="offset">The offset.</param>
		/// <param name="sampleCount">The sample count.</param>
		/// <returns></returns>
		protected abstract int Read(float[] buffer, int offset, int sampleCount);
	}
}
