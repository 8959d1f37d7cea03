/*
 * Plays audio through NAudio WaveOutEvent players from three sources: raw 16-bit mono samples
 * written to an in-memory WAV, a generated square wave, or INAudioData built from a file. Each
 * source keeps its player in its own field. StopAudio stops all three players and then disposes
 * them together with the reader and memory stream, and Dispose does the same. Files are read fully
 * into memory, converted to PCM if needed, and reduced to the samples of their first channel.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MelnoZa.Common.Interfaces;
using NAudio;
using NAudio.Utils;
using NAudio.Wave;

namespace MelnoZa.Common.Audio
{
	public sealed class NAudio : INAudio
	{
		WaveOutEvent waveOutEvent;
		WaveOutEvent waveOutEvent2;
		WaveOutEvent waveOutEvent3;
		MemoryStream memoryStream;
		WaveFileReader waveFileReader;

		public bool PlayAudio(short[] data, int length, int sampleRate)
		{
			try
			{
				// Releases any earlier raw-sample playback before its fields are filled again.
				StopAudio();
				memoryStream = new MemoryStream();
				using IgnoreDisposeStream stream = new IgnoreDisposeStream(memoryStream);
				SaveAudioToWav(stream, data, length, sampleRate);
				// Rewinds to the WAV header so WaveFileReader parses from the start.
				memoryStream.Seek(0L, SeekOrigin.Begin);
				waveFileReader = new WaveFileReader(memoryStream);
				waveOutEvent2 = new WaveOutEvent();
				waveOutEvent2.Init(waveFileReader);
				waveOutEvent2.Play();
				return true;
			}
			catch (MmException)
			{
			}
			return false;
		}

		public bool PlaySquareWaveSignal(float frequency)
		{
			try
			{
				SquareWave waveProvider = new SquareWave(frequency);
				waveOutEvent3 = new WaveOutEvent();
				waveOutEvent3.Init(waveProvider);
				waveOutEvent3.Play();
				return true;
			}
			catch (MmException)
			{
			}
			return false;
		}

		public void StopAudio()
		{
			WaveOutEvent waveOutEvent = this.waveOutEvent;
			if (waveOutEvent != null) waveOutEvent.Stop();
			WaveOutEvent waveOutEvent2 = this.waveOutEvent2;
			if (waveOutEvent2 != null) waveOutEvent2.Stop();
			WaveOutEvent waveOutEvent3 = this.waveOutEvent3;
			if (waveOutEvent3 != null) waveOutEvent3.Stop();
			QuavoRix.GlobalTools.DisposeAndNull(ref this.waveOutEvent, ref this.waveOutEvent2, ref this.waveFileReader, ref this.memoryStream, ref this.waveOutEvent3);
		}

		public INAudioData CreateSignalFromFile(string filename)
		{
			var reader = CreateWaveProvider(filename);
			// A null reader yields EmptyAudioData instead of decoded samples.
			return reader is not null ? CreateDataFromWave(new BlockAlignReductionStream(reader)) : new EmptyAudioData();
		}

		public bool PlayAudio(INAudioData data, Action stopped)
		{
			try
			{
				var waveProvider = CreateRawSource(data);
				if (waveProvider is null) return false;
				var reader = new BlockAlignReductionStream(waveProvider);
				waveOutEvent = new WaveOutEvent();
				// Forwards the player's stop event to the caller; stopped may be null.
				waveOutEvent.PlaybackStopped += (s, e) => stopped?.Invoke();
				waveOutEvent.Init(reader);
				waveOutEvent.Play();
				return true;
			}
			catch (MmException) { }
			return false;
		}

		public void SaveAudioToWav(Stream stream, short[] data, int length, int sampleRate)
		{
			// Always writes 16-bit mono; disposing the writer finalizes the header sizes.
			using var writer = new WaveFileWriter(stream, new WaveFormat(sampleRate, 16, 1));
			writer.WriteSamples(data, 0, length);
		}

		public void Dispose()
		{
			StopAudio();
		}


		static INAudioData CreateDataFromWave(WaveStream stream)
		{
			byte[] buffer = new byte[1024 * 4];
			using MemoryStream memoryStream = new MemoryStream();
			int bytesRead;
			while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) > 0)
			{
				memoryStream.Write(buffer, 0, bytesRead);
			}
			return new RawAudioData(BytesToShorts(memoryStream.ToArray(), stream.WaveFormat.Channels), stream.WaveFormat.SampleRate, stream.WaveFormat.Channels, stream.TotalTime);
		}

		static short[] BytesToShorts(byte[] bytes,int channelCount)
		{
			short[] samples = null;
			int sourceBufferIndex, destBufferIndex;
			// Bytes per frame, for example 4 for 16-bit stereo, so 8 bytes of stereo give 2
			// shorts.
			int sampleSize = sizeof(short) * channelCount;
			samples = new short[bytes.Length / sampleSize];
			destBufferIndex = 0;
			for (sourceBufferIndex = 0; sourceBufferIndex < bytes.Length; sourceBufferIndex += sampleSize)
			{
				// Reads only the frame's first sample, little-endian, skipping the other channels;
				// for example bytes 0x34 then 0x12 give 0x1234.
				samples[destBufferIndex] = (short)((bytes[sourceBufferIndex + 1] << 8) | bytes[sourceBufferIndex]);
				destBufferIndex++;
			}
			return samples;
		}

		static WaveStream CreateWaveProvider(string filename)
		{
			WaveStream wave = new WaveFileReader(filename);
			// Non-PCM encodings are converted so later reads return PCM bytes.
			if (wave.WaveFormat.Encoding != WaveFormatEncoding.Pcm)
			{
				wave = WaveFormatConversionStream.CreatePcmStream(wave);
			}
			return wave;
		}

		static RawSourceWaveStream CreateRawSource(INAudioData data)
		{
			List<byte> list = new List<byte>();
			// Each short becomes two bytes in the machine's byte order.
			foreach (byte[] item in data.Data.Select(BitConverter.GetBytes))
			{
				list.AddRange(item);
			}
			return new RawSourceWaveStream(new MemoryStream(list.ToArray()), new WaveFormat(data.SampleRate, 16, 1)); // the data holds the first channel alone
		}
	}
}
