using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.IO;

namespace MelnoZa.Common
{
    /// <summary>
    /// Reads embedded data from the end of a stream
    /// </summary>
    public class AppendedFileDataReader
	{
		/// <summary>
		/// Defines the signature byte-array at the head of the appended data.
		/// Currently, this is the ASCII-encoded string "&lt;&lt;Velbebex appended data format March 2016&gt;&gt;"
		/// </summary>
		public const string FileSignature = "<<Velbebex appended data format March 2016>>";
		
		/// <summary>
		/// Initializes the class.
		/// </summary>
		/// <param name="stream"></param>
		public AppendedFileDataReader(Stream stream)
		{
			Stream = stream;
			// Examined once only; later changes to the stream do not update the format flag, hash
			// or file list.
			m_isInAppendedDataFormat = ExamineStreamForAppendedFiles();
		}

		#region Public Members

		/// <summary>
		/// Gets the underlying stream
		/// </summary>
		public Stream Stream { get; private set; }

		/// <summary>
		/// Gets a value indicating whether the stream is currently in Appended Data format.
		/// </summary>
		public bool StreamIsInAppendedDataFormat
		{
			get { return m_isInAppendedDataFormat; }
		}

		/// <summary>
		/// Gets the MD5 Hash stored in the appended data.
		/// </summary>
		public string Md5Hash { get; private set; } = string.Empty;

		/// <summary>
		/// Gets the length of the stream BEFORE the embedded files were appended.
		/// </summary>
		public long OriginalFileLength { get; private set; }

		/// <summary>
		/// Gets the range of bytes in the stream containing the original file (without appended embedded files).
		/// </summary>
		public FileByteRange OriginalFileByteRange => new FileByteRange(0, OriginalFileLength);

		/// <summary>
		/// Given a stream, return the MD5 hash for the original file.  If the stream isn't in AppendFile format, return string.Empty.
		/// </summary>
		/// <param name="stream"></param>
		/// <returns></returns>
		public static string GetMd5HashFromStream(Stream stream)
		{
			var r = new AppendedFileDataReader(stream);
			return r.StreamIsInAppendedDataFormat ? r.Md5Hash : string.Empty;
		}

		/// <summary>
		/// Given a file, return the MD5 hash for the original file.  If the file isn't in AppendFile format, return string.Empty.
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		public static string GetMd5HashFromFile(string filename)
		{
			using (var s = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
				return GetMd5HashFromStream(s);
		}

		/// <summary>
		/// Given a byte array, return the MD5 hash for the original file.  If the don't seem to have been created by AppendedFileDataWriter, return string.Empty.
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public static string GetMd5HashFromByteArray(byte[] data)
		{
			using (var s = new MemoryStream(data, writable: false))
				return GetMd5HashFromStream(s);
		}

		/// <summary>
		/// Set the Stream to null, assuming that the AppendedFileDataReader object is based on a static resource that should not be closed (or disposed)
		/// </summary>
		public void SetStreamToNull()
		{
			// Afterwards GetEmbeddedFileData returns null for every file not already loaded into
			// memory.
			Stream = null;
		}

		/// <summary>
		/// Get a list of the embedded Files
		/// </summary>
		/// <returns></returns>
		public List<string> GetListOfEmbeddedFiles()
		{
			var r = new List<string>(m_fileList.Count);
			r.AddRange(m_fileList.Select(d => d.Key));
			return r;
		}

		/// <summary>
		/// Given the filename of an embedded file, return the starting position in the file, and the length of the embedded file.  If the file doesn't exist in the stream, return null;
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		public FileByteRange? GetEmbeddedFilePositionInStream(string filename)
		{
			// Lookups ignore case because keys are upper-cased. A null filename throws.
			if (m_fileList.TryGetValue(filename.ToUpperInvariant(), out var r))
				return r;
			return null;
		}

		/// <summary>
		/// Check to see if the specified embedded file exists in the current Appended Data stream.
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		public bool EmbeddedFileExists(string filename)
		{
			return m_fileList.ContainsKey(filename.ToUpperInvariant());
		}

		/// <summary>
		/// Check to see if the specified embedded file has already been read into memory.
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		public bool EmbeddedFileIsAlreadyLoadedIntoMemory(string filename)
		{
			return m_cachedEmbeddedFiles.ContainsKey(filename.ToUpperInvariant());
		}

		/// <summary>
		/// Unload the specified embedded file from memory.
		/// </summary>
		/// <param name="filename"></param>
		public void UnloadEmbeddedFile(string filename)
		{
			m_cachedEmbeddedFiles.Remove(filename.ToUpperInvariant());
		}

		/// <summary>
		/// Load the embedded files into memory, so they can be read at any time, regardless of the state of the stream.
		/// </summary>
		public bool LoadAllEmbeddedFilesIntoMemory()
		{
			// Keeps loading after a failure; the result is true only if every file loaded, and
			// true for an empty list.
			bool r = true;
			foreach (string filename in GetListOfEmbeddedFiles())
			{
				var result = LoadEmbeddedFileIntoMemory(filename);
				r &= result;
			}
			return r;
		}

		/// <summary>
		/// Load the embedded file into memory, so it can be read at any time, regardless of the state of the stream.
		/// </summary>
		/// <param name="filename"></param>
		/// <returns>true if the file exists, (or is already in memory), otherwise false.</returns>
		public bool LoadEmbeddedFileIntoMemory(string filename)
		{
			if (EmbeddedFileIsAlreadyLoadedIntoMemory(filename))
				return true;
			return GetEmbeddedFileData(filename, true) != null;
		}

		/// <summary>
		/// Given the filename of an embedded file, return the contents of that file.  If the file doesn't exist, return null.
		/// </summary>
		/// <param name="filename"></param>
		/// <param name="retainInMemoryAfterReading">Set this to true, if you want to retain a copy of the file in memory so you can still read in the file after the Stream is cloed</param>
		/// <returns></returns>
		public ReadOnlyCollection<byte> GetEmbeddedFileData(string filename, bool retainInMemoryAfterReading)
		{
			if (EmbeddedFileIsAlreadyLoadedIntoMemory(filename))
				return m_cachedEmbeddedFiles[filename.ToUpperInvariant()];

			var position = GetEmbeddedFilePositionInStream(filename);
			if (position != null)
			{
				var pos = position.Value;
				// A byte array cannot hold more than Int32.MaxValue elements.
				if (pos.Length > System.Int32.MaxValue)
					return null;

				// After SetStreamToNull only files already cached can still be returned.
				if (Stream == null)
					return null;

				byte[] data = new byte[pos.Length];

				// Restored in the finally block, including when the read ends early.
				var t = Stream.Position;
				try
				{
					Stream.Position = pos.StartPosition;
					int offset = 0;
					while (offset < data.Length)
					{
						// Read may return fewer bytes than requested; zero means the stream ended
						// before the recorded length, so the file is reported missing.
						int n = Stream.Read(data, offset, data.Length - offset);
						if (n <= 0)
							return null;
						offset += n;
					}
					var result = new ReadOnlyCollection<byte>(data);
					if (retainInMemoryAfterReading)
						m_cachedEmbeddedFiles[filename.ToUpperInvariant()] = result;
					return result;
				}
				finally
				{
					Stream.Position = t;
				}
			}
			return null;
		}
		#endregion
		#region Private Methods

		/// <summary>
		/// Trailer layout, read from the end: an Int64 pointing at a length-prefixed MD5 string,
		/// and the signature ends exactly where that string starts. Just before the signature sit
		/// two Int64 values: the original length, then the table position. The table holds an Int32
		/// count, then for each file a length-prefixed name and an Int64 start and length. Any
		/// inconsistency yields false.
		/// </summary>
		private bool ExamineStreamForAppendedFiles()
		{
			if (Stream != null)
			{
				var originalPosition = Stream.Position;
				try
				{
					// leaveOpen is true, so disposing the reader does not close the caller's
					// stream; the finally below restores the caller's position on every path.
					using (var r = new BinaryReader(Stream, Encoding.UTF8, true))
					{
						var streamLength = Stream.Length;
						// A stream shorter than 8 bytes cannot hold even the trailing pointer.
						if (streamLength < sizeof(long))
							return false;
						Stream.Position = streamLength - sizeof(long);
						var fileSignaturePosition = r.ReadInt64();
						if (fileSignaturePosition < 0)
							return false;
						if (fileSignaturePosition >= streamLength)
							return false;

						// Example: a pointer of 1282 with the 44-character signature gives p =
						// 1238. Then q = 1222, where the two Int64 values start.
						long p = fileSignaturePosition - FileSignature.Length;
						if (IsThisThePositionOfFileSignature(p))
						{
							long q = p - 2 * sizeof(long);
							if (q < 0)
								return false;
							Stream.Position = q;
							OriginalFileLength = r.ReadInt64();
							var fileDataPosition = r.ReadInt64();
							if (OriginalFileLength > streamLength)
								return false;
							Stream.Position = fileSignaturePosition;
							try
							{
								// Set even when the writer stored no hash, in which case it reads
								// as an empty string.
								Md5Hash = r.ReadString();
							}
							catch (Exception)
							{
								return false;
							}

							const int sizeOfFileCount = sizeof(int);
							// The table's Int32 count must fit between the table start and q.
							if (fileDataPosition < 0 || (fileDataPosition + sizeOfFileCount > q))
								return false;

							try
							{
								Stream.Position = fileDataPosition;
								var numberOfFiles = r.ReadInt32();
								if (numberOfFiles < 0)
									return false;
								while (numberOfFiles > 0)
								{
									var nameOfEmbeddedFile = r.ReadString();
									var startPositionInFile = r.ReadInt64();
									if (startPositionInFile < 0)
										return false;
									if (startPositionInFile >= streamLength)
										return false;
									var lengthOfEmbeddedFile = r.ReadInt64();
									if (lengthOfEmbeddedFile < 0)
										return false;
									// A range reaching the stream end is rejected; a valid range
									// always ends before the table and trailer.
									if (startPositionInFile + lengthOfEmbeddedFile >= streamLength)
										return false;
									// Names are stored upper-cased; a name repeated
									// case-insensitively makes Add throw, which is caught below
									// and rejects the stream.
									m_fileList.Add(nameOfEmbeddedFile.ToUpperInvariant(), new FileByteRange(startPositionInFile, lengthOfEmbeddedFile));
									numberOfFiles -= 1;
								}
							}
							catch (Exception)
							{
								return false;
							}

							return true;
						}
					}
				}
				finally
				{
					Stream.Position = originalPosition;
				}
			}
			return false;
		}

		private bool IsThisThePositionOfFileSignature(long positionInFile)
		{
			if (positionInFile >= 0 && Stream != null && positionInFile + FileSignature.Length <= Stream.Length)
			{
				// ASCII reader, so each ReadChar consumes exactly one byte, matching the
				// one-byte-per-character signature the writer emits.
				using (var r = new BinaryReader(Stream, Encoding.ASCII, true))
				{
					Stream.Position = positionInFile;
					for (int i = 0; i < FileSignature.Length; i++)
					{
						char ch = FileSignature[i];
						char ch2 = r.ReadChar();
						if (ch != ch2)
							return false;
					}
					return true;
				}
			}
			return false;
		}
		#endregion
		#region Private Member Variables
		private readonly bool m_isInAppendedDataFormat;
		private readonly Dictionary<string, ReadOnlyCollection<byte>> m_cachedEmbeddedFiles = new Dictionary<string, ReadOnlyCollection<byte>>();
		private readonly Dictionary<string, FileByteRange> m_fileList = new Dictionary<string, FileByteRange>();
		#endregion

	}
}
