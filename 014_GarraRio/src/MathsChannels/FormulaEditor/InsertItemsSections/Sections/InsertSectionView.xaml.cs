/*
 * Code-behind for one insert section, exposing two integer layout properties, ButtonWidth and
 * Columns, that XAML bindings can set. The constructor loads the markup and then subscribes to
 * DataContextChanged through Rx. That subscription lives in a composite disposable until Dispose
 * is called. On each change, the new context is kept when it is a section view model.
 */
namespace GarraRio.Wpf.MathsChannels.FormulaEditor.InsertItemsSections.Sections;

using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using Velbebex.MVVM.Extensions;
using Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.Sections;

internal sealed partial class InsertSectionView : IDisposable
{
    /// <summary>
    /// The registered name comes from the property expression, so it always matches the CLR wrapper
    /// below. The default is 1.
    /// </summary>
    public static readonly DependencyProperty ButtonWidthProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<InsertSectionView>(c => c.ButtonWidth),
        typeof(int),
        typeof(InsertSectionView),
        new PropertyMetadata(1));

    /// <summary>
    /// Registered the same way as ButtonWidth, also defaulting to 1.
    /// </summary>
    public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<InsertSectionView>(c => c.Columns),
        typeof(int),
        typeof(InsertSectionView),
        new PropertyMetadata(1));

    /// <summary>
    /// Holds the DataContextChanged subscription; disposing it detaches the handler from the event.
    /// </summary>
    private readonly CompositeDisposable _compositeDisposable;

    private InsertSectionViewModel? _viewModel;

    public InsertSectionView()
    {
        InitializeComponent();

        // Subscribing after InitializeComponent means only context changes from then on reach
        // OnDataContextChanged.
        _compositeDisposable = new CompositeDisposable
        {
            Observable.FromEventPattern<DependencyPropertyChangedEventHandler, DependencyPropertyChangedEventArgs>(h => DataContextChanged += h,
                                                                                                                   h => DataContextChanged -= h)
                      .Subscribe(args => OnDataContextChanged(args.Sender, args.EventArgs))
        };
    }

    public int ButtonWidth
    {
        get => (int) GetValue(ButtonWidthProperty);
        set => SetValue(ButtonWidthProperty, value);
    }

    public int Columns
    {
        get => (int) GetValue(ColumnsProperty);
        set => SetValue(ColumnsProperty, value);
    }

    /// <summary>
    /// After this call, later data-context changes no longer update _viewModel.
    /// </summary>
    public void Dispose()
    {
        _compositeDisposable?.Dispose();
    }

    /// <summary>
    /// A new context of another type, or null, is ignored, so the previously stored view model
    /// stays in place.
    /// </summary>
    private void OnDataContextChanged(object? sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is InsertSectionViewModel vm)
        {
            _viewModel = vm;
        }
    }
}
