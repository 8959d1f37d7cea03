/*
 * Holds decimal gear ratios and passes the action of every change to the owning GearRatioEditor
 * through OnGearRatiosChanged. AddRange sets the owner's IgnoreUpDownValueChangeEvents flag while
 * appending, then reports one further Add once anything was added.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace NoiseVibrationHarshness.Gui
{
	public class GearRatioCollection : ObservableCollection<decimal>
	{
		private readonly GearRatioEditor _Owner;

		internal GearRatioCollection( GearRatioEditor owner )
		{
			_Owner = owner;
		}

		/// <summary>
		/// Grows by appending the fill value or shrinks by dropping items from the end; with Count
		/// 4 and requiredCount 6, two copies are appended.
		/// </summary>
		public void SetCount( int requiredCount, decimal valueToExpandCollectionWith = 0 )
		{
			while ( requiredCount > Count )
			{
				Add( valueToExpandCollectionWith );
			}
			while ( requiredCount < Count )
			{
				RemoveLastItem();
			}
		}

		public void AddRange( IEnumerable<decimal> collection )
		{
			bool itemsAdded = false;
			_Owner.IgnoreUpDownValueChangeEvents = true;
			try
			{
				foreach ( var item in collection )
				{
					Add( item );
					itemsAdded = true;
				}
			}
			finally
			{
				// Cleared in finally so that an exception from the enumeration still leaves the
				// flag reset.
				_Owner.IgnoreUpDownValueChangeEvents = false;
			}

			if ( itemsAdded )
			{
				_Owner.OnGearRatiosChanged( NotifyCollectionChangedAction.Add );
			}
		}

		public void RemoveLastItem()
		{
			int index = Count - 1;
			RemoveAt( index );
		}

		protected override void OnCollectionChanged( NotifyCollectionChangedEventArgs e )
		{
			base.OnCollectionChanged( e );
			_Owner.OnGearRatiosChanged( e.Action );
		}
	}
}
