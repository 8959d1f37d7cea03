using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace MelnoZa.Common
{
    /// <summary>
    /// Allows appending files on to the end of a stream
    /// </summary>
    public class AppendedFileDataWriter
	{
		public AppendedFileDataWriter(Stream stream)
		{
			Stream = stream;

			// An existing trailer and its appended files are cut off, so appending restarts at the
			// original end and earlier embedded files are not kept.
			var r = new AppendedFileDataReader(stream);
			if (r.StreamIsInAppendedDataFormat)
			{
				//The file is already in "appended" format, so we want to truncate it.
				Stream.SetLength(r.OriginalFileLength);
				m_lengthOfOriginalFile = r.OriginalFileLength;
			}
			else
			{
				m_lengthOfOriginalFile = Stream.Length;
			}
			m_fileList.Clear();
		}

		#region Public Members

		/// <summary>
		/// Gets the underlying stream
		/// </summary>
		public Stream Stream { get; }

		/// <summary>
		/// Given a filename, returns true if the file has already been appended
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		public bool FileAlreadyAppended(string filename)
		{
			return m_fileList.ContainsKey(filename.ToUpperInvariant());
		}
		/// <summary>
		/// Append a file to the end of the stream.  No more files can be appended once FinishWriting has been called.
		/// </summary>
		/// <param name="filename"></param>
		/// <param name="fileData"></param>
		public void AppendFile(string filename, Stream fileData)
		{
			// Names compare case-insensitively; a duplicate throws before anything is written.
			if (FileAlreadyAppended(filename))
				throw new ArgumentException("Filename has already been appended; it cannot be appended twice.", nameof(filename));
			if (m_finished)
				throw new InvalidOperationException("FinishWriting has already been called; no more files can be appended to output");

			// Each file goes at the current end, and its length is how far the stream position
			// moved during the copy.
			var originalLength = Stream.Length;
			// fileData must be seekable; it is always copied from its start.
			fileData.Position = 0;
			Stream.Position = originalLength;
			long lengthOfFile;
			{
				long originalPosition = Stream.Position;
				fileData.CopyTo(Stream);
				lengthOfFile = Stream.Position - originalPosition;
			}
			var v = new FileByteRange(originalLength, lengthOfFile);
			m_fileList[filename.ToUpperInvariant()] = v;
		}

		/// <summary>
		/// Finalize writing the stream, so no further files will be added.  The list of appended files, the original length and the signature are written out,
		/// and, if options is UsingMD5, an MD5 checksum of the stream is calculated and stored in order to detect corruption.
		/// 
		/// The data is actually written out immediately, so you can flush the stream if you wish; nothing will be changed.  However, you will not be able to Add any more files to the stream after this method is called, so don't call it until all files have been appended.
		/// </summary>
		/// <returns>The MD5 hexstring if options = UsingMD5, otherwise, empty string</returns>
		public string FinishWriting(FinishWritingOptions options)
		{
			// Set first, so AppendFile is refused even if writing the trailer throws.
			m_finished = true;
			string md5 = string.Empty;
			// The table starts right after the last appended file; its position is written below
			// so the reader can find it.
			var fileDataPosition = Stream.Length;
			Stream.Position = fileDataPosition;
			//Write the Appended Files at the end of the stream
			using (var writer = new BinaryWriter(Stream, Encoding.UTF8, true))
			{
				WriteFileData(writer);
				// These two Int64 values sit directly before the signature, where the reader looks
				// for them.
				writer.Write(m_lengthOfOriginalFile);
				writer.Write(fileDataPosition);
				writer.Flush();
				OutputAppendedFileSignature();
				if (options == FinishWritingOptions.UsingMD5)
				{
					// Flush so every byte reaches the stream before hashing from position 0. The
					// hash covers everything through the signature, not the MD5 string or the
					// final pointer.
					writer.Flush();
					Stream.Position = 0;
					using (var md5Object = System.Security.Cryptography.MD5.Create())
					{
						md5 = Convert.ToHexStringLower(md5Object.ComputeHash(Stream));
					}
					Stream.Position = Stream.Length;
				}
				writer.Flush();
				// The final Int64 points here, which is also where the signature ends.
				long md5Position = Stream.Position;
				// Written even when empty, as a zero length prefix, so the layout is the same with
				// or without MD5.
				writer.Write(md5);
				writer.Write(md5Position);
				writer.Flush();
				return md5;
			}
		}

		#endregion
		#region Private Members
		private void WriteFileData(BinaryWriter writer)
		{
			writer.Write(m_fileList.Count);
			foreach (KeyValuePair<string, FileByteRange> file in m_fileList)
			{
				writer.Write(file.Key);
				writer.Write(file.Value.StartPosition);
				writer.Write(file.Value.Length);
			}
		}

		private void OutputAppendedFileSignature()
		{
			using (var writer = new BinaryWriter(Stream, Encoding.ASCII, true))
			{
				for (int i = 0; i < AppendedFileDataReader.FileSignature.Length; i++)
				{
					char ch = AppendedFileDataReader.FileSignature[i];
					writer.Write(ch);
				}
				writer.Flush();
			}
		}
		#endregion
		#region Private Member Variables
		private readonly long m_lengthOfOriginalFile;
		readonly Dictionary<string, FileByteRange> m_fileList = new Dictionary<string, FileByteRange>();
		private bool m_finished;
		#endregion
	}
}
