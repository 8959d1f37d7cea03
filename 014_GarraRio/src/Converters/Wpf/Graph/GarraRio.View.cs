/*
 * Sizes the lozenge area of a measurement grid view from the view model's layout mode and an
 * estimated row count. When that height changes, it asks the view model to rescale through
 * SizeRatioChangeRequest. On load it finds the statistics WrapPanel by name in the visual tree and
 * computes once. After a DataContext change it recomputes whenever IsCompact, IsDetailed or
 * IsLarge turns true, or AllLozenges changes. The last area height is kept between calls so that a
 * request is sent only on a change, and SizeChanged uses it to track the leftover height.
 */
using System;
using System.Collections.Specialized;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Converters;
using Velbebex.Measurements.Helpers;
using Velbebex.ViewModels.Measurements;
using GarraRio.Wpf.Controls.MultiState;
namespace GarraRio.Wpf.Graph;
internal sealed partial class MeasurementMainGridView : UserControl
{
	private readonly CompositeDisposable subscriptions = new CompositeDisposable();
	private readonly Size smallLozengeSize = new System.Windows.Size(ValueTable.GetDouble(44), ValueTable.GetDouble(45));
	private readonly Size mediumLozengeSize = new System.Windows.Size(ValueTable.GetDouble(44), ValueTable.GetDouble(46));
	private readonly Size largeLozengeSize = new System.Windows.Size(ValueTable.GetDouble(47), ValueTable.GetDouble(48));
	private MeasurementMainGridViewModel viewModel;
	/// <summary>
	/// Each new area height is compared with this value so repeated requests are suppressed;
	/// OnSizeChanged skips its update while this is NaN.
	/// </summary>
	private double lastLozengeAreaHeight = ValueTable.GetDouble(49);
	private WrapPanel statisticsPanel;
	private double remainingHeight;
	public MeasurementMainGridView()
	{
		InitializeComponent();
		base.SizeChanged += OnSizeChanged;
		base.Loaded += OnLoaded;
	}
	private void OnLoaded(object sender, RoutedEventArgs e)
	{
		WrapPanel wrapPanel = FindChildByName(this, StringTable.GetString(51471)) as WrapPanel;
		if (wrapPanel != null)
		{
			statisticsPanel = wrapPanel;
			UpdateLozengeAreaHeight();
		}
	}
	private void OnSizeChanged(object sender, SizeChangedEventArgs e)
	{
		if (!double.IsNaN(lastLozengeAreaHeight))
		{
			remainingHeight = base.ActualHeight - lastLozengeAreaHeight;
		}
	}
	/// <summary>
	/// Needs viewModel and statisticsPanel to be set first. If no mode flag is true, no size is
	/// picked and areaHeight keeps its table default.
	/// </summary>
	private void UpdateLozengeAreaHeight()
	{
		Size size = default(Size);
		double areaHeight = ValueTable.GetDouble(2);
		int rowCount = GetRowCount();
		double ratio;
		double roundedRatio;
		if (viewModel.IsCompact)
		{
			if (rowCount == ValueTable.GetInt(4))
			{
				size = smallLozengeSize;
				areaHeight = size.Height;
			}
			else
			{
				double height;
				if (rowCount != ValueTable.GetInt(3))
				{
					size = largeLozengeSize;
					height = size.Height;
				}
				else
				{
					size = mediumLozengeSize;
					// In both compact and detailed modes, the medium size adds the same table
					// padding to its height.
					height = size.Height + ValueTable.GetDouble(20);
				}
				areaHeight = height;
			}
		}
		else if (viewModel.IsDetailed)
		{
			double detailedHeight;
			if (rowCount < ValueTable.GetInt(3))
			{
				size = mediumLozengeSize;
				detailedHeight = size.Height + ValueTable.GetDouble(20);
			}
			else
			{
				size = largeLozengeSize;
				detailedHeight = size.Height;
			}
			areaHeight = detailedHeight;
		}
		else if (viewModel.IsLarge)
		{
			size = largeLozengeSize;
			areaHeight = size.Height;
		}
		// The same offset is added to both heights before dividing, so an area of 60, a control of
		// 120 and an offset of 0 give a ratio of 0.5.
		ratio = (areaHeight + ValueTable.GetDouble(50)) / (MeasurementLozengeViewControls.ActualHeight + ValueTable.GetDouble(50));
		// A request needs a changed area height and a rounded ratio that differs from the table
		// constant, but the stored height is updated either way.
		if (!areaHeight.Equals(lastLozengeAreaHeight))
		{
			roundedRatio = Math.Round(ratio, ValueTable.GetInt(13));
			if (roundedRatio.CompareTo(ValueTable.GetDouble(3)) != 0)
			{
				viewModel.SizeRatioChangeRequest.Execute(ratio);
			}
		}
		lastLozengeAreaHeight = areaHeight;
	}
	/// <summary>
	/// Estimates rows as ceil(count × lozenge width / control width), so 10 lozenges 100 wide in
	/// 450 give ceil(2.22) = 3. Falls back to a table value while the panel has too few children or
	/// the control has no width; a style that matches no case keeps the default width.
	/// </summary>
	private int GetRowCount()
	{
		if (statisticsPanel.Children.Count > ValueTable.GetInt(1) && MeasurementLozengeViewControls.ActualWidth > 0)
		{
			int count = viewModel.AllLozenges.Count;
			double lozengeWidth = ValueTable.GetDouble(2);
			ValueLozengeStyle valueLozengeStyle = viewModel.ValueLozengeStyle;
			Size size;
			switch (valueLozengeStyle)
			{
			case ValueLozengeStyle.Small:
				size = smallLozengeSize;
				lozengeWidth = size.Width;
				break;
			case ValueLozengeStyle.Medium:
				size = mediumLozengeSize;
				lozengeWidth = size.Width;
				break;
			case ValueLozengeStyle.Large:
				size = largeLozengeSize;
				lozengeWidth = size.Width;
				break;
			}
			return Convert.ToInt32(Math.Ceiling(count * lozengeWidth / MeasurementLozengeViewControls.ActualWidth));
		}
		return ValueTable.GetInt(1);
	}
	/// <summary>
	/// Depth-first search that returns the first element, parent included, whose Name matches, or
	/// null when parent is null or nothing matches.
	/// </summary>
	private DependencyObject FindChildByName(DependencyObject parent, string name)
	{
		if (parent != null && !name.Equals((parent is FrameworkElement frameworkElement) ? frameworkElement.Name : null))
		{
			for (int i = ValueTable.GetInt(1); i < VisualTreeHelper.GetChildrenCount(parent); i += ValueTable.GetInt(4))
			{
				DependencyObject found = FindChildByName(VisualTreeHelper.GetChild(parent, i), name);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}
		return parent;
	}
	private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
	{
		MeasurementMainGridViewModel newViewModel = e.NewValue as MeasurementMainGridViewModel;
		// The old view model is detached only when a new one arrives; a null DataContext returns
		// early and leaves the existing hooks in place.
		if (viewModel != null && newViewModel != null)
		{
			viewModel.AllLozenges.CollectionChanged -= OnLozengesChanged;
			subscriptions.Clear();
		}
		if (newViewModel == null)
		{
			return;
		}
		viewModel = newViewModel;
		subscriptions.Add(Velbebex.MVVM.Base.ViewModelBaseExtensions.AttachMethodUp(viewModel, () => viewModel.IsDetailed, OnLayoutModeChanged));
		subscriptions.Add(Velbebex.MVVM.Base.ViewModelBaseExtensions.AttachMethodUp(viewModel, () => viewModel.IsLarge, OnLayoutModeChanged));
		subscriptions.Add(Velbebex.MVVM.Base.ViewModelBaseExtensions.AttachMethodUp(viewModel, () => viewModel.IsCompact, OnLayoutModeChanged));
		viewModel.AllLozenges.CollectionChanged += OnLozengesChanged;
	}
	/// <summary>
	/// Called for each of the three mode flags, but only a flag turning true recalculates, so the
	/// mode being switched off is ignored.
	/// </summary>
	private void OnLayoutModeChanged(bool isActive)
	{
		if (isActive)
		{
			UpdateLozengeAreaHeight();
		}
	}
	private void OnLozengesChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		UpdateLozengeAreaHeight();
		// For additions, the ScrollViewer is reached as the child of the control's Border child
		// and scrolled to the end; a different template structure would make these casts throw.
		if (e.NewItems != null)
		{
			((ScrollViewer)VisualTreeHelper.GetChild((Border)VisualTreeHelper.GetChild(MeasurementLozengeViewControls, ValueTable.GetInt(1)), ValueTable.GetInt(1))).ScrollToBottom();
		}
	}
	private void OnUnloaded(object sender, RoutedEventArgs e)
	{
		if (viewModel != null)
		{
			subscriptions.Clear();
		}
	}
}
