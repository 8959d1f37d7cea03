/*
 * Builds a panel of selectable timebase buttons from the view model's Choices, grouped by
 * engineering magnitude, and highlights the button that matches Current. A view model is attached
 * either directly or by setting DataContext. Attaching subscribes to IsAvailable, Choices and
 * Current. A change to IsAvailable or Choices rebuilds the whole panel, while a change to Current
 * only moves the highlight. Each magnitude gets a localized label, a five-column grid of buttons
 * and a separator bar. Clicking a button writes its number to Current and highlights that button.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using GarraRio.Wpf.Controls.Buttons;
using Converters;
using Velbebex.Common.Types.Engineering;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.WPF.Extensions;
using Velbebex.ViewModels.Timebase;
using Velbebex.Services.Definitions;
using System;

namespace GarraRio.Wpf.Timebase
{
	/// <summary>
	/// Interaction logic for TimebaseCollectionConfigView.xaml
	/// </summary>
	internal sealed partial
	class TimebaseCollectionConfigView : UserControl
	{
		//
		// private fields
		///////////////////////////////////////////////////////////////////////////////////////////
		private readonly SolidColorBrush? mSeparatorBrush = ( SolidColorBrush )Application.Current.Resources[nameof( SolidColorBrush )] ?? Brushes.Transparent;
		/// <summary>
		/// Set only by AttachViewModel; the other members dereference it with the null-forgiving
		/// operator, so they expect a view model to be attached first.
		/// </summary>
		private TimebaseCollectionConfigViewModel? mViewModel;


		//
		// constructors
		///////////////////////////////////////////////////////////////////////////////////////////
		public TimebaseCollectionConfigView()
		{
			this.InitializeComponent();

			this.DataContextChanged += ( s, e ) =>
			{
				// Any DataContext that is not this view model type is ignored, and the previously
				// attached view model stays in place.
				if ( e.NewValue is not TimebaseCollectionConfigViewModel viewModel )
				{
					return;
				}

				this.AttachViewModel( viewModel );
			};
		}


		//
		// public methods
		///////////////////////////////////////////////////////////////////////////////////////////
		public void AttachViewModel( TimebaseCollectionConfigViewModel viewModel )
		{
			this.DataContext = viewModel;
			this.mViewModel = viewModel;

			// The subscriptions go to ShouldDispose, so they end with the view model. An
			// availability change rebuilds every button so that each IsEnabled reads the new
			// value.
			this.mViewModel.ShouldDispose( this.mViewModel.AttachMethodUp( () => this.mViewModel!.IsAvailable, v =>
			{
				this.DisableEnableButtons( v );
			} ) );

			this.mViewModel.ShouldDispose(
				this.mViewModel.AttachMethodUp( () => this.mViewModel!.Choices, collection => { this.OnChoicesChanged( collection ); } ) );

			this.mViewModel.ShouldDispose(
				this.mViewModel.AttachMethodUp( () => this.mViewModel!.Current, eng => { this.AddCurrentTimebase( eng ); } ) );

			this.AddChoicesControls();

			this.mViewModel.Invalidate();
		}


		//
		// private methods
		///////////////////////////////////////////////////////////////////////////////////////////
		private void AddChoicesControls()
		{
			// Each rebuild starts from an empty panel, so the old labels, grids and buttons are
			// dropped.
			this.choicePanel.Children.Clear();

			// Keeps the first number of each magnitude, in order of first appearance. For example,
			// choices 1 ms, 2 ms and 1 s give two entries, one for ms and one for s. These entries
			// supply the label text and the grid name.
			var magnitudes = this.mViewModel!.Choices.GroupBy( a => a.EngineeringMagnitude )
				.Select( a => a.First() )
				.ToArray();

			for ( var i = 0; i < magnitudes.Length; i++ )
			{
				var magnitude = magnitudes[i];

				var label = new Label
				{
					VerticalAlignment = VerticalAlignment.Center,
					HorizontalContentAlignment = HorizontalAlignment.Left,
					Style = this.FindResource( "TextBlockTitleSmall" ) as Style,
					Margin = new Thickness( 2, 2, 2, 2 ),
				};

				// The label shows this object's Result through a binding. The object is disposed
				// together with the view model.
				var loc = new LocalizedData( magnitude.GetUnitResourceString() );
				this.mViewModel.ShouldDispose( loc );

				label.SetBinding( ContentProperty, new System.Windows.Data.Binding( "Result" )
				{
					Source = loc
				} );

				this.choicePanel.Children.Add( label );

				// GetPanelForNumber later finds this grid by this name, so both places must build
				// the name the same way.
				var grid = new UniformGrid
				{
					Name = magnitude.EngineeringMagnitude + "_Panel",
					Columns = 5,
					Margin = new Thickness( 2, 2, 2, 8 ),
				};

				// A disposed view model gives an empty list, so the grid gets no buttons.
				var numbers = this.mViewModel.IsDisposed
					? new System.Collections.Generic.List<EngineeringNumber>()
					: this.mViewModel.Choices.Where( a => a.EngineeringMagnitude == magnitude.EngineeringMagnitude ).ToList();

				// Hidden placeholders, counted by Return125Index, push the first real button into
				// a later cell of the five-column grid.
				for ( int j = 0; j < numbers.Return125Index(); j++ )
				{
					grid.Children.Add( new UIElement(){ Visibility = Visibility.Hidden } );
				}

				foreach ( var number in numbers )
				{
					this.AddHintedButton( grid, number );
				}

				this.choicePanel.Children.Add( grid );

				var rect = new Rectangle()
				{
					Height = 3,
					Fill = this.mSeparatorBrush,
					Margin = new Thickness( 2, 2, 2, 20 ),
				};

				this.choicePanel.Children.Add( rect );
			}

			this.AddCurrentTimebase( this.mViewModel.Current );
		}


		private void AddHintedButton( Panel? panel, EngineeringNumber number )
		{
			if ( panel != null &&
				 number != null &&
				 this.mViewModel!.IsDisposed == false )
			{
				var button = new HintedButton
				{
					IsEnabled = this.mViewModel.IsAvailable,
					IsSelected = this.mViewModel.Current == number,

					Height = 10,
					MinWidth = 21,

					Content = number.GetValueString( 0 ),
					FontSize = Velbebex.Services.Definitions.Fonts.Medium,
				};

				// The Click event is wrapped as an observable, and the subscription is handed to
				// ShouldDispose. A click stores the number in Current and then highlights the
				// clicked button.
				this.mViewModel.ShouldDispose( Observable.FromEventPattern<RoutedEventHandler, EventArgs>( h => h.Invoke, x => button.Click += x, x => button.Click -= x ).Subscribe( e =>
				{
					this.mViewModel.Current = number;
					this.SelectTimebase( button );
				} ) );

				panel.Children.Add( button );
			}
		}


		private void AddCurrentTimebase( EngineeringNumber? number )
		{
			//Deselect all timebase buttons but the one in the Current property.
			this.GetAllButtons().ForEach( e => e.IsSelected = false );

			if ( number == null )
			{
				return;
			}

			var child = this.GetPanelForNumber( number );

			// No highlight is set when no grid exists for the number's magnitude, or when its unit
			// differs from the first choice's unit.
			if ( child == null ||
				 this.mViewModel!.Choices.FirstOrDefault().Unit != number.Unit )
			{
				return;
			}

			// The button is matched by its visible text, which was created with the same
			// GetValueString(0) call.
			var button = VisualTreeQueries.CollectDescendants<HintedButton>( child ).FirstOrDefault( a => a.Content.ToString() == number.GetValueString( 0 ) );
			if ( button != null )
			{
				button.IsSelected = true;
			}
		}


		private List<HintedButton> GetAllButtons()
		{
			// Only buttons inside UniformGrids are collected, so the labels and separators never
			// take part in selection.
			var grids = VisualTreeQueries.CollectDescendants<UniformGrid>( this.choicePanel );
			var buttons = new List<HintedButton>();

			foreach ( var grid in grids )
			{
				buttons.AddRange( VisualTreeQueries.CollectDescendants<HintedButton>( grid ) );
			}

			return buttons;
		}


		private UniformGrid? GetPanelForNumber( EngineeringNumber number )
		{
			var name = number.EngineeringMagnitude + "_Panel";

			var panels = VisualTreeQueries.CollectDescendants<UniformGrid>( this.choicePanel );

			if ( panels == null )
			{
				return null;
			}

			// Returns null when no grid has a matching name.
			return panels.FirstOrDefault( a => a.Name == name );
		}


		private void SelectTimebase( SelectedButton? button )
		{
			//Deselect all timebase buttons but the one that was clicked.
			this.GetAllButtons().ForEach( e => e.IsSelected = false );

			if ( button == null )
			{
				return;
			}

			button.IsSelected = true;
		}


		//
		// event handlers
		///////////////////////////////////////////////////////////////////////////////////////////
		private void OnChoicesChanged( IList<EngineeringNumber> choices )
		{
			this.AddChoicesControls();
		}


		private void DisableEnableButtons( Boolean isAvailable )
		{
			// Rebuilding the panel brings in the new state, because AddHintedButton reads
			// IsAvailable from the view model for each new button.
			this.AddChoicesControls();
		}
	}
}
