/*
 * Slides an options panel in and out by animating the margin of its content control, driven by the
 * view model bound as its DataContext. When the DataContext is set, the view reads the view
 * model's position and open behaviour, builds the two margin animations, and reruns
 * AnimateLeftPanel each time a filtered property-change notification arrives on the main
 * scheduler. Mouse-up on the main window closes the panel when the click lands outside this
 * control. Subscriptions and handler removals are handed to the view model through ShouldDispose.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Converters;
using GarraRio.Wpf.Controls;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.Services.Layouts;
using Application = System.Windows.Application;
using Disposable = System.Reactive.Disposables.Disposable;
using Point = System.Windows.Point;
using UserControl = System.Windows.Controls.UserControl;
using GarraRio.Wpf.Helpers.Definitions;

namespace GarraRio.Wpf.OptionsPanel;
/// <summary>
/// Interaction logic for OptionsPanelView.xaml
/// </summary>
internal sealed partial class OptionsPanelView : UserControl
{
	private OptionsPanelViewModel? _optionsPanelViewModel;

	/// <summary>
	/// The view locator
	/// </summary>
	private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(StringTable.GetString(2788));
	private readonly System.Windows.Thickness _showLeftThickness;
	private readonly System.Windows.Thickness _showRightThickness;
	private ThicknessAnimation? _showAnimation;
	private ThicknessAnimation? _hideAnimation;
	private readonly ISynchronizer _synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>(StringTable.GetString(2788));

	public OptionsPanelView()
	{
		// The offsets push the content off screen by the panel width, for example (-300,0,0,0) on
		// the left or (0,0,-300,0) on the right when the width is 300.
		_showLeftThickness = new System.Windows.Thickness(-(int)Dimensions.OptionsPanelWidthKey.DependencyProperty.DefaultMetadata.DefaultValue, 0, 0, 0);
		_showRightThickness = new System.Windows.Thickness(0, 0, -(int)Dimensions.OptionsPanelWidthKey.DependencyProperty.DefaultMetadata.DefaultValue, 0);
		InitializeComponent();
		DataContextChanged += OnDataContextChanged;
		if (_viewLocator.MainView is Window window)
			window.MouseLeftButtonUp += OnMouseLeftButtonUp;
	}

	private void OnDataContextChanged(object o, DependencyPropertyChangedEventArgs eventArgs)
	{
		// Starts the content at the off-screen margin for the current side, so it is hidden until
		// the first animation.
		_optionsPanelViewModel = (OptionsPanelViewModel)eventArgs.NewValue;
		OptionsPanelContentControl.Margin = _optionsPanelViewModel.PanelsPosition == PanelPosition.Left ? _showLeftThickness : _showRightThickness;
		_optionsPanelViewModel.ShouldDispose(_optionsPanelViewModel.WhenPropertyChanged
							  .Where(name => name.Equals(StringTable.GetString(1071)))
							  .ObserveOn(_synchronizer.MainScheduler)
							  .Subscribe(_ => AnimateLeftPanel()));
		// Any behaviour other than Over gives zero durations, so both margin changes happen at
		// once.
		var animationTime = _optionsPanelViewModel.OpenOverGraph == PanelBehaviour.Over ? ValueTable.GetInt(27) : 0;
		var startThickness = _optionsPanelViewModel.PanelsPosition == PanelPosition.Left ? _showLeftThickness : _showRightThickness;
		// This animation moves the margin to the off-screen offset and runs twice as long as the
		// one that moves it back to zero.
		_showAnimation = new ThicknessAnimation(startThickness, new Duration(TimeSpan.FromMilliseconds(animationTime * 2)));
		_hideAnimation = new ThicknessAnimation(new Thickness(0), new Duration(TimeSpan.FromMilliseconds(animationTime)));
		_showAnimation.Completed += OnShowAnimationCompleted;
		_optionsPanelViewModel.ShouldDispose(Disposable.Create(() => _showAnimation.Completed -= OnShowAnimationCompleted));
		// Updates both durations when the behaviour changes, keeping the two-to-one ratio.
		_optionsPanelViewModel.ShouldDispose(_optionsPanelViewModel.AttachMethodUp(() => _optionsPanelViewModel.OpenOverGraph, behaviour =>
		{
			animationTime = behaviour == PanelBehaviour.Over ? ValueTable.GetInt(27) : 0;
			_showAnimation.Duration = TimeSpan.FromMilliseconds(animationTime * 2);
			_hideAnimation.Duration = TimeSpan.FromMilliseconds(animationTime);
		}));
		// Updates only the target of the off-screen animation when the side changes.
		_optionsPanelViewModel.ShouldDispose(_optionsPanelViewModel.AttachMethodUp(() => _optionsPanelViewModel.PanelsPosition, position =>
		{
			startThickness = position == PanelPosition.Left ? _showLeftThickness : _showRightThickness;
			_showAnimation.To = startThickness;
		}));
	}

	private void AnimateLeftPanel()
	{
		if (_optionsPanelViewModel.CurrentOption == null)
		{
			// Slides the content off screen; OnShowAnimationCompleted then clears the content and
			// collapses the grid.
			OptionsPanelContentControl.BeginAnimation(MarginProperty, _showAnimation);
			return;
		}

		OptionsPanelContentControl.Content = _optionsPanelViewModel.CurrentOption;
		OptionsPanelViewGrid.Visibility = Visibility.Visible;
		// Starts the slide to zero margin at Loaded priority, after the new content and grid
		// visibility are queued.
		Application.Current.Dispatcher.InvokeAsync(() => OptionsPanelContentControl.BeginAnimation(MarginProperty, _hideAnimation), DispatcherPriority.Loaded);
	}

	private void OnMouseLeftButtonUp(object s, MouseButtonEventArgs eventArgs)
	{
		var position = eventArgs.GetPosition(this);
		// Comparisons are strict, so a click exactly on an edge counts as outside.
		if (position.X > 0 && position.X < ActualWidth && position.Y > 0 && position.Y < ActualHeight)
			return;
		var openEdit = false;
		if (eventArgs.OriginalSource is FrameworkElement element)
		{
			if (element.DataContext != null)
			{
				// A click whose DataContext is exactly an AutoCompleteListBox leaves the panel
				// open.
				if (element.DataContext.GetType() == typeof(AutoCompleteListBox))
				{
					openEdit = true;
				}
			}
		}
		if (openEdit)
		{
			return;
		}
		_optionsPanelViewModel?.Close.Execute(null);
	}

	private void OnShowAnimationCompleted(object? sender, EventArgs e)
	{
		OptionsPanelContentControl.Content = null;
		OptionsPanelViewGrid.Visibility = Visibility.Collapsed;
	}
}
