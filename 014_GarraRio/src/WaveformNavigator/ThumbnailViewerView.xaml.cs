/*
 * Code-behind for a user control that works out what fraction of its own height the thumbnail area
 * needs and sends that ratio to its view model. Both dependency properties share one change
 * callback. That callback, the DataContext-changed handler and the Loaded handler all run the same
 * recomputation. The recomputation reads the thumbnail size name, buffer count and matrix
 * dimensions from the view model. It also reads the scroll bar height and top margin from
 * NavigatorPanel, then executes RatioChangeRequest.
 */
using Velbebex.Services.WaveformNavigator;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Velbebex.Common.Types.WaveformNavigator;
using Velbebex.MVVM.Extensions;
using Velbebex.ViewModels.WaveformNavigator;
using DrawingSize = Velbebex.Common.Types.Drawing.Size;

namespace GarraRio.Wpf.WaveformNavigator;

#pragma warning disable S100 // Class name should not use object suffix
internal partial class ThumbnailViewerView : UserControl
{
    /// <summary>
    /// Default is Small. Any change reruns the ratio calculation, but the calculation reads the
    /// thumbnail size from the view model, not from this value.
    /// </summary>
    public static readonly DependencyProperty ThumbnailSizeProperty =
        DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ThumbnailViewerView>(view => view.ThumbnailSize),
            typeof (ThumbnailSize), typeof (ThumbnailViewerView),
            new PropertyMetadata(ThumbnailSize.Small, OnThumbnailViewerViewModelPropertiesChanged));

    public ThumbnailViewerView()
    {
        InitializeComponent();
    }

    public ThumbnailSize ThumbnailSize
    {
        get
        {
            return (ThumbnailSize) GetValue(ThumbnailSizeProperty);
        }
        set
        {
            SetValue(ThumbnailSizeProperty, value);
        }
    }

    /// <summary>
    /// Defaults to true and uses the same change callback. The calculation never reads this value.
    /// </summary>
    public static readonly DependencyProperty IsRunningProperty =
        DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ThumbnailViewerView>(view => view.IsRunning),
            typeof ( bool), typeof (ThumbnailViewerView),
            new PropertyMetadata(true, OnThumbnailViewerViewModelPropertiesChanged));

    public bool IsRunning
    {
        get
        {
            return (bool) GetValue(IsRunningProperty);
        }
        set
        {
            SetValue(IsRunningProperty, value);
        }
    }

    private static void OnThumbnailViewerViewModelPropertiesChanged(DependencyObject sender,
                                                                    DependencyPropertyChangedEventArgs args)
    {
        // The callback is static, so it gets the instance from sender and ignores any other object
        // type.
        if (sender is not ThumbnailViewerView view)
            return;

        view.UpdateViewportRatioRequest();
    }

    private void UpdateViewportRatioRequest()
    {
        // With no ThumbnailViewerViewModel as DataContext nothing is sent, so a callback that
        // fires before the DataContext is set has no effect.
        if (DataContext is not ThumbnailViewerViewModel viewModel)
            return;

        DrawingSize thumbnailSize = Velbebex.Services.WaveformNavigator.ThumbnailSizeToVelbebexSizeConverter.Convert(viewModel.ThumbnailSizeName);

        int totalBufferNumber = viewModel.TotalBufferNumber;
        DrawingSize viewport = viewModel.ThumbnailMatrixDimensions;
        double fillerRows;
        // If the matrix width is smaller than the buffer count, room for two thumbnail rows is
        // reserved, otherwise one. For example, width 4, 10 buffers and height 60 give 120.
        if (viewport.Width < totalBufferNumber)
            fillerRows = thumbnailSize.Height * 2;
        else
            fillerRows = thumbnailSize.Height;
        double thumbnailRows = fillerRows;
        double panelScrollBarHeight = NavigatorPanel.PanelScrollBar.Height;
        Thickness panelMargins = NavigatorPanel.ViewportGrid.Margin;
        double height = panelMargins.Top;
        const int TitleHeight = 33;
        // Adds rows, scroll bar height, top margin and the fixed title height, then divides by
        // ActualHeight. For example, (120+17+5+33)/350 = 0.5. If ActualHeight is 0, the double
        // division gives a non-finite ratio instead of throwing.
        double ratio = (thumbnailRows + panelScrollBarHeight + height + TitleHeight) / ActualHeight;

        viewModel.RatioChangeRequest.Execute(ratio);
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
    {
        UpdateViewportRatioRequest();
    }

    private void OnViewLoaded(object sender, RoutedEventArgs args)
    {
        UpdateViewportRatioRequest();
    }

    private void OnViewMouseLeftButtonUp(object sender, MouseButtonEventArgs args)
    {
        // Marks every left button release as handled, so the event stops routing beyond this
        // control.
        args.Handled = true;
    }
}
