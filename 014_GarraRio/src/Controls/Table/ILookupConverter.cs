using System.Windows.Data;
using Velbebex.Interfaces.Table;

namespace GarraRio.Wpf.Controls.Table
{
	/// <summary>
	/// Converter that translates between lookup values and their names using a source array of table rows
	/// </summary>
	public interface ILookupConverter : IMultiValueConverter, IValueConverter
	{
		/// <summary>
		/// Sets the source array that the values will be compared with to find text to display
		/// </summary>
		/// <param name="sourceArray"></param>
		void SetSourceArray(ITableRow[] sourceArray);
	}
}
