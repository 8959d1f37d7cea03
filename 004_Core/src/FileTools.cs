using System;
using System.Diagnostics;
using System.IO;

namespace QuavoRix
{
	/// <summary>
	/// Provides helpful extension methods dealing with <see cref="FileInfo"/> objects.
	/// </summary>
	public static class FileTools
	{
		/// <summary>
		/// Gets the file version for the file located at <paramref name="filename"/>, or <see langword="null"/> if the file version was not found.
		/// </summary>
		/// <returns><strong><c>true</c></strong> if the file version was found, or <strong><c>false</c></strong> if <paramref name="filename"/> does not represent an existing file or has no file version.</returns>
		/// <exception cref="ArgumentNullException">Thrown if <paramref name="filename"/> is <see langword="null"/>.</exception>
		public static bool TryGetFileVersion(this string filename, out string? fileVersion)
		{
			// Only a missing file is turned into false; a null name and any other failure still
			// throw to the caller.
			try
			{
				fileVersion = FileVersionInfo.GetVersionInfo(filename).FileVersion;
				// A file that exists but has no version resource gives a null FileVersion and so
				// reports false.
				return fileVersion is not null;
			}
			catch (FileNotFoundException)
			{
				fileVersion = default;
				return false;
			}
		}
		/// <summary>
		/// If the file located at <paramref name="filename"/> exists, gets its corresponding file version, or <paramref name="defaultValue"/> otherwise.
		/// </summary>
		/// <param name="filename">The name of the file to get the version of. This method will return <paramref name="defaultValue"/> if the file does not exist.</param>
		/// <param name="defaultValue">The value to return if the <paramref name="filename"/> does not represent an existing file.</param>
		/// <returns>The file version of the file located at <paramref name="filename"/>, or <paramref name="defaultValue"/> if it does not exists or the file version could not be found.</returns>
		/// <exception cref="ArgumentNullException">Thrown if <paramref name="filename"/> is <see langword="null"/>.</exception>
		public static string GetFileVersionOrDefault(this string filename, string defaultValue)
		{
			if (filename.TryGetFileVersion(out string? fileVersion) == false)
				fileVersion = defaultValue;
			// The null-forgiving operator holds because fileVersion is non-null on success and
			// otherwise takes the non-nullable defaultValue.
			return fileVersion!;
		}

		/// <summary>
		/// Opens the specified <paramref name="file"/> using the operating system's default program.
		/// </summary>
		/// <param name="file">The file to open.</param>
		/// <exception cref="ArgumentNullException">Thrown if <paramref name="file"/> is <see langword="null"/>.</exception>
		/// <exception cref="FileNotFoundException">Thrown if <paramref name="file"/> represents a non-existing file.</exception>
		public static void OpenFileWithDefaultApplication(FileInfo file)
		{
			ArgumentNullException.ThrowIfNull(file, nameof(file));

			if (file.Exists == false)
				throw new FileNotFoundException("Cannot find file.");

			using Process p = new();
			// Passing the path to explorer lets the shell pick the application associated with the
			// file's type; ArgumentList quotes paths containing spaces.
			p.StartInfo.FileName = "explorer";
			p.StartInfo.ArgumentList.Add(file.FullName);
			// Disposing p at the end of the method only releases the handle; the started program
			// keeps running.
			p.Start();
		}
	}
}
