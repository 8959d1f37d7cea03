using System.IO;

namespace BrivaVik.Signals;

/// <summary>
/// An interface that gives an object the ability to save it&#39;s content in compressed form to a disk file.
/// </summary>
public interface ICompressibleSave
{
	/// <summary>
	/// Saves the data.
	/// </summary>
	/// <param name="bw">The bw.</param>
	/// <param name="useCompression">True to use compression, false to not.</param>
	void SaveData(BinaryWriter bw, bool useCompression);
}
