/*
 * Code-behind that runs the view model's ShowPanel command when a left press is followed by a
 * mouse-up on the image; leaving the element in between cancels it. The view model is taken from
 * DataContext whenever it has the expected type.
 */
#nullable disable

using System.Windows;
using System.Windows.Input;
using GarraRio.Wpf.Controls;
using Velbebex.ViewModels.DeepMeasure;

namespace GarraRio.Wpf.DeepMeasure;

internal sealed partial class DeepMeasureGroupView
{
	private DeepMeasureGroupViewModel _viewModel;
	/// <summary>
	/// Set on left press and cleared on leave or after firing, so a release only counts after an
	/// uninterrupted press.
	/// </summary>
	private bool workspaceMouseDown;

	public DeepMeasureGroupView()
	{
		InitializeComponent();
		DataContextChanged += OnDataContextChanged;
	}

	private void OnImageMouseUp(object sender, MouseButtonEventArgs e)
	{
		if (!workspaceMouseDown)
		{
			return;
		}

		_viewModel.ShowPanel.Execute(null);
		e.Handled = true;
		workspaceMouseDown = false;
	}

	private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
	{
		workspaceMouseDown = true;
	}

	private void OnMouseLeave(object sender, MouseEventArgs e)
	{
		workspaceMouseDown = false;
	}

	private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
	{
		if (e.NewValue is not DeepMeasureGroupViewModel viewModel)
		{
			// Other DataContext values leave the previous view model in place.
			return;
		}

		_viewModel = viewModel;
	}
}
