using System.Windows;


namespace GarraRio.Wpf.Controls.Buttons
{
	/// <summary>
	/// Indexable interface must be implemented by ControlToggleButton
	/// so that the ControlToggleButtonGroup may clear the next / previous 
	/// buttons as they are set. It should be indexed in sequence. 
	/// </summary>
	public interface IIndexedButton
	{
		/// <summary>
		/// Assign indexes in sequence, so the group can find the next and previous buttons by
		/// index.
		/// </summary>
		int Index { get; set; }
	}
}
