/*
 * Generates a 16-bit square wave for playback, alternating between the values 169 and 170 every
 * half period.
 */
using NAudio.Wave;

namespace MelnoZa.Common.Audio
{
	internal sealed class SquareWave : WaveProvider16
	{
		private float _frequency;

		private int _sample;

		private int _samplesPerCycle;

		private bool _posEdge;

		public SquareWave(float frequency)
		{
			this._frequency = frequency;
		}

		public override int Read(short[] buffer, int offset, int sampleCount)
		{
			int sampleRate = base.WaveFormat.SampleRate;
			// Recomputed on each read; for example 44100 Hz at 1000 Hz gives 44 samples per cycle,
			// flipping every 22.
			_samplesPerCycle = (int)((float)sampleRate / _frequency);
			for (int i = 0; i < sampleCount; i++)
			{
				buffer[i + offset] = (short)(_posEdge ? 170 : 169);
				if (++_sample >= _samplesPerCycle / 2)
				{
					_sample = 0;
					_posEdge = !_posEdge;
				}
			}
			return sampleCount;
		}
	}
}
