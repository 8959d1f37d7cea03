/*
 * Sizes a save-process panel relative to the application's main window and releases its event
 * hooks when its view model signals disposal. The constructor sets the grid size from the window's
 * current size and then follows the window's SizeChanged events. When the data context becomes a
 * SaveFileProcessViewModel, the view sets the button position and Options width for automotive or
 * standard mode. It also subscribes to the model's WhenDisposing, so cleanup runs once on the main
 * scheduler.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using GarraRio.Wpf.Helpers.Definitions;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.SaveFileProcess;

namespace GarraRio.Wpf.SaveFileProcess;

/// <summary>
/// Interaction logic for SaveFileProcessView.xaml
/// </summary>
internal sealed partial class SaveFileProcessView : UserControl
{
    /// <summary>
    /// Supplies the main scheduler so that cleanup, which removes UI event handlers, runs on the UI
    /// thread.
    /// </summary>
    private readonly ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>("SaveFileProcessView");
    /// <summary>
    /// Holds the WhenDisposing subscription; its IsDisposed flag also stops DisposeInternal from
    /// running twice.
    /// </summary>
    private readonly CompositeDisposable disposables = [];
    private SaveFileProcessViewModel viewModel;

    /// <summary>
    /// Each property is an int that defaults to 0, and its registered name comes from the property
    /// expression, so a rename keeps the two in step.
    /// </summary>
    public static readonly DependencyProperty GridWidthProperty =
        DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<SaveFileProcessView>(x => x.GridWidth),
            typeof(int),
            typeof(SaveFileProcessView),
            new PropertyMetadata(0));

    public static readonly DependencyProperty GridHeightProperty =
        DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<SaveFileProcessView>(x => x.GridHeight),
            typeof(int),
            typeof(SaveFileProcessView),
            new PropertyMetadata(0));

    public static readonly DependencyProperty SaveButtonPositionProperty =
        DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<SaveFileProcessView>(x => x.SaveButtonPosition),
            typeof(int),
            typeof(SaveFileProcessView),
            new PropertyMetadata(0));

    public SaveFileProcessView()
    {
        InitializeComponent();
        SetInitialSize();

        DataContextChanged += OnDataContextChanged;

        // Without a current application or main window, no resize tracking is attached and the
        // grid keeps its initial size.
        if (Application.Current?.MainWindow is { } mainWindow)
        {
            mainWindow.SizeChanged += OnMainWindowSizeChanged;
        }
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Other data context types are ignored, and each new SaveFileProcessViewModel adds one
        // more subscription.
        if (e.NewValue is SaveFileProcessViewModel vm)
        {
            var isAutomotive = vm.IsAutomotive;
            viewModel = vm;
            SaveButtonPosition = isAutomotive ? 1 : 0;
            // Automotive mode takes the width of the save-and-upload panel; otherwise the
            // entry-field width is used.
            Options.Width = isAutomotive ? (int)GetValue(Dimensions.SaveLightboxSaveAndUploadPanelWidthProperty) : (int)GetValue(Dimensions.EntryFieldWidthProperty);

            disposables.Add(vm.WhenDisposing
                .ObserveOn(synchronizer.MainScheduler)
                .Subscribe(_ => DisposeInternal()));
        }
    }

    private void SetInitialSize()
    {
        // A missing window yields 0, which makes the grid 0 by 0 until a resize arrives.
        var fullAppWidth = Application.Current?.MainWindow?.ActualWidth ?? 0;
        var fullAppHeight = Application.Current?.MainWindow?.ActualHeight ?? 0;
        SetGridSize(new Size(fullAppWidth, fullAppHeight));
    }

    private void OnMainWindowSizeChanged(object _, SizeChangedEventArgs e) => SetGridSize(e.NewSize);

    private void SetGridSize(Size size)
    {
        // For example, a 1000 by 800 window gives a grid of 800 by 480, with fractions truncated.
        GridWidth = (int)(size.Width * 0.8);
        GridHeight = (int)(size.Height * 0.6);
    }

    private void DisposeInternal()
    {
        // Later disposal notifications find the set already disposed and do nothing.
        if (!disposables.IsDisposed)
        {
            disposables.Dispose();
            DataContextChanged -= OnDataContextChanged;
            
            if (Application.Current?.MainWindow is { } mainWindow)
            {
                mainWindow.SizeChanged -= OnMainWindowSizeChanged;
            }
        }
    }

    public int GridWidth
    {
        get => (int)GetValue(GridWidthProperty);
        set => SetValue(GridWidthProperty, value);
    }

    public int SaveButtonPosition
    {
        get => (int)GetValue(SaveButtonPositionProperty);
        set => SetValue(SaveButtonPositionProperty, value);
    }

    public int GridHeight
    {
        get => (int)GetValue(GridHeightProperty);
        set => SetValue(GridHeightProperty, value);
    }
}
