using System.Collections.Specialized;


namespace GarraRio.Wpf.Controls.MultiState
{
	/// <summary>
	/// Contract implemented by MultiWrap and WrappedButtonControl
	/// for DataBonding / ValueConverter
	/// </summary>
	public interface IWrappingMultiStateControl
	{
		/// <summary>
		/// Number of visible columns. The rest are clipped.
		/// </summary>
		int Columns
		{
			get; set;
		}

		/// <summary>
		/// Number of elements in the lookup table. This is separate to
		/// the number of selections in the lookup table (due to „show more“)
		/// </summary>
		int ChildrenCount
		{
			// Settable separately from ItemsSource, so the count is not bound to the collection's
			// length.
			get; set;
		}

		/// <summary>
		/// Button height
		/// </summary>
		double ButtonHeight
		{
			get; set;
		}

		/// <summary>
		/// ItemsSource of a MultiWrap control is intended for being a table of INotifyCollectionChanged (MultiWrapArrayCollection). If this is changed then the 
		/// controls UI will be regenerated using the new underlying collection.
		/// </summary>
		INotifyCollectionChanged ItemsSource
		{
			// Declared as INotifyCollectionChanged, so any observable collection is accepted, not
			// only MultiWrapArrayCollection.
			get; set;
		}
	}
}
