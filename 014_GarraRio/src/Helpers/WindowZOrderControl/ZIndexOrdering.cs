/*
 * Two ordering directions; Ascending is zero and so the default value.
 */
using System.Windows;
using System.Windows.Interop;


namespace GarraRio.Wpf.Helpers.WindowZOrderControl
{
	/// <summary>
	/// ZIndexOrdering
	/// </summary>
	public enum ZIndexOrdering
	{
		Ascending,
		Descending
	}
}
