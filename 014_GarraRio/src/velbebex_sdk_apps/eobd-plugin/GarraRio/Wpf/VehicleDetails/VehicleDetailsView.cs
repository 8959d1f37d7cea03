/*
 * Shows a vehicle details panel whose GridWidth and GridHeight follow the main window's size. The
 * control removes its own subscriptions when its view model is disposed. The constructor resolves
 * the dispatcher synchronizer, loads the markup, sizes itself from the current main window, and
 * hooks the data context and window resize events. Setting a VehicleDetailsViewModel as data
 * context subscribes to its disposing signal on the main scheduler, and that signal runs a
 * one-time cleanup that unhooks both events.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Velbebex.MVVM.Extensions;
using Velbebex.ViewModels.VehicleDetails;

namespace GarraRio.Wpf.VehicleDetails;

internal sealed class VehicleDetailsView : global::System.Windows.Controls.UserControl, global::System.Windows.Markup.IComponentConnector
{
    private VehicleDetailsViewModel viewModel;
    /// <summary>
    /// Holds every view-model disposing subscription. Its IsDisposed state also serves as the
    /// record that cleanup has already run.
    /// </summary>
    private readonly CompositeDisposable isDisposable = new CompositeDisposable();
    private readonly global::Velbebex.MVVM.Interfaces.ISynchronizer knowDispatcher;
    public static readonly DependencyProperty GridHeightProperty;
    public static readonly DependencyProperty GridWidthProperty;
    internal VehicleDetailsView VehicleDetailsLightBoxControl;
    internal global::System.Windows.Controls.StackPanel Options;
    private bool _contentLoaded;

    public VehicleDetailsView()
    {
        // The synchronizer is resolved by key before anything else, because OnDataContextChanged
        // needs its main scheduler.
        knowDispatcher = global::Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<global::Velbebex.MVVM.Interfaces.ISynchronizer>(
            global::Converters.StringTable.GetString(19042));
        InitializeComponent();

        // Sizes the grid right away because SizeChanged fires only on later resizes. With no
        // application or main window, both sizes come out as zero.
        AdjustSize();
        DataContextChanged += OnDataContextChanged;

        (System.Windows.Application.Current?.MainWindow)?.SizeChanged += MainWindowSizeChanged;
    }

    private void OnDataContextChanged(object sender,
        DependencyPropertyChangedEventArgs e)
    {
        // Data contexts of other types, including null, are ignored and leave the previous view
        // model and its subscriptions in place. Each new view model adds one more subscription to
        // isDisposable.
        if (e.NewValue is VehicleDetailsViewModel vm)
        {
            viewModel = vm;
            // Observing on the main scheduler runs the cleanup on the UI thread, where this
            // control and the window have their events unhooked.
            isDisposable.Add(viewModel.WhenDisposing
                                         .ObserveOn(knowDispatcher.MainScheduler)
                                         .Subscribe(OnViewModelDisposing));
        }
    }

    private void MainWindowSizeChanged(object sender, SizeChangedEventArgs e)
    {
        AddSizeAccordingly(e.NewSize);
    }

    private void AdjustSize()
    {
        var width = System.Windows.Application.Current?.MainWindow?.ActualWidth ?? 0;
        var height = System.Windows.Application.Current?.MainWindow?.ActualHeight ?? 0;

        AddSizeAccordingly(new Size(width, height));
    }

    /// <summary>
    /// Scales each side by its own table factor and truncates toward zero. For example, a width of
    /// 1000 with factor f becomes (int)(1000 × f).
    /// </summary>
    private void AddSizeAccordingly(Size size)
    {
        GridWidth = (int)(size.Width * global::Converters.ValueTable.GetDouble(17));
        GridHeight = (int)(size.Height * global::Converters.ValueTable.GetDouble(11));
    }

    /// <summary>
    /// Runs its body at most once: after the composite is disposed, later calls do nothing. The
    /// resize handler is removed from whatever window is the main window at that moment.
    /// </summary>
    private void DisposeIfTrue()
    {
        if (!isDisposable.IsDisposed)
        {
            isDisposable.Dispose();
            DataContextChanged -= OnDataContextChanged;
            (System.Windows.Application.Current?.MainWindow)?.SizeChanged -= MainWindowSizeChanged;
        }
    }

    private void OnViewModelDisposing(IDisposable disposable)
    {
        DisposeIfTrue();
    }

    /// <summary>
    ///     Height
    /// </summary>
    public int GridHeight
    {
        get => (int)GetValue(GridHeightProperty);
        set => SetValue(GridHeightProperty, value);
    }

    /// <summary>
    ///     Width
    /// </summary>
    public int GridWidth
    {
        get => (int)GetValue(GridWidthProperty);
        set => SetValue(GridWidthProperty, value);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "10.0.14.0")]
    public void InitializeComponent()
    {
        if (!(_contentLoaded))
        {
            this._contentLoaded = global::Converters.ValueTable.GetInt(4) != 0;
            global::System.Uri resourceLocater = new global::System.Uri(
                global::Converters.StringTable.GetString(19270),
                (global::System.UriKind)global::Converters.ValueTable.GetInt(3));
            global::System.Windows.Application.LoadComponent(this,
                resourceLocater);
        }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "10.0.14.0")]
    internal global::System.Delegate _CreateDelegate(global::System.Type delegateType, string handler)
    {
        return global::System.Delegate.CreateDelegate(delegateType, this, handler);
    }

    /// <summary>
    /// Only two connection ids are kept: the base table value fills VehicleDetailsLightBoxControl
    /// and the index 3 value fills Options. Any other id only reassigns the load flag.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "10.0.14.0")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
    {
        if ((connectionId == global::Converters.ValueTable.GetInt(4)))
        {
            this.VehicleDetailsLightBoxControl = ((VehicleDetailsView)(target));
        }
        else
            if ((connectionId == global::Converters.ValueTable.GetInt(3)))
        {
            this.Options = ((global::System.Windows.Controls.StackPanel)(target));
        }
        else
        {
            this._contentLoaded = global::Converters.ValueTable.GetInt(4) != 0;
        }
    }

    /// <summary>
    /// Runs before the first instance constructor, so both properties exist before AdjustSize sets
    /// them. The registration names come from the wrapper property expressions, so renaming
    /// GridWidth or GridHeight keeps the names in step. Both properties default to the same table
    /// value.
    /// </summary>
    static VehicleDetailsView()
    {
        GridWidthProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<VehicleDetailsView>(view => view.GridWidth),
            typeof(int), typeof(VehicleDetailsView), new PropertyMetadata(
                                        global::Converters.ValueTable.GetInt(1))
                                   );
        GridHeightProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<VehicleDetailsView>(view => view.GridHeight),
            typeof(int), typeof(VehicleDetailsView), new PropertyMetadata(
                                        global::Converters.ValueTable.GetInt(1))
                                   );
    }
}
