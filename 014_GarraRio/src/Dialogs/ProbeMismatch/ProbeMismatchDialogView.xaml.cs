/*
 * Code-behind that keeps the header's column widths in line with the scrolling item list. A
 * scroll-changed handler on the list records whether the vertical scrollbar shows and sets
 * HeaderWidth. It then raises change notifications for the header width and the four column
 * widths, which are read from Column0 to Column3. When a lightbox-closing event is published, the
 * subscriptions are disposed and the handler is removed.
 */
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using Velbebex.Common.Types.Events;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Dialogs.ProbeMismatch;
using Velbebex.Services.EventPublishers;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace GarraRio.Wpf.Dialogs.ProbeMismatch;

internal sealed partial class ProbeMismatchDialogView : UserControl, INotifyPropertyChanged
{
    private readonly IEventPublisher eventPublisher = VelbebexIoC.Default.Resolve<IEventPublisher>();
    private readonly CompositeDisposable disposables = new CompositeDisposable();

    private ProbeMismatchDialogViewModel? viewModel;
    private bool isScrolling = false;
    /// <summary>
    /// Kept in a field so that RemoveHandler gets the same delegate instance that AddHandler
    /// registered.
    /// </summary>
    private readonly ScrollChangedEventHandler scrollChangedHandler;

    public ProbeMismatchDialogView()
    {
        InitializeComponent();

        scrollChangedHandler = (s, e) =>
        {
            // True only when the event came from a ScrollViewer whose vertical scrollbar is
            // visible.
            isScrolling = (e.OriginalSource is ScrollViewer scrollViewer)
                            && (scrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible);
            // With a 400 viewport and a 17 scrollbar width, this gives 417.
            HeaderWidth = e.ViewportWidth + SystemParameters.VerticalScrollBarWidth;
            OnPropertyChanged(nameof(HeaderWidth));
            OnPropertyChanged(nameof(NameColumnWidth));
            OnPropertyChanged(nameof(SecondColumnWidth));
            OnPropertyChanged(nameof(ThirdColumnWidth));
            OnPropertyChanged(nameof(FourthColumnWidth));
        };
        MismatchItemList.AddHandler(ScrollViewer.ScrollChangedEvent, scrollChangedHandler);

        disposables.Add(eventPublisher.GetEvent<LightboxClosingEvent>().Subscribe(_ =>
        {
            // Disposing the composite also ends this subscription itself.
            disposables.Dispose();
            MismatchItemList.RemoveHandler(ScrollViewer.ScrollChangedEvent, scrollChangedHandler);
        }));

        this.DataContextChanged += OnDataContextChanged;
    }

    /// <summary>
    /// A 200-wide column minus a 17 scrollbar width gives 183.
    /// </summary>
    public double NameColumnWidth => Column0.ActualWidth - SystemParameters.VerticalScrollBarWidth;
    /// <summary>
    /// With no scrollbar showing, the second and third columns each grow by one unit.
    /// </summary>
    public double SecondColumnWidth => Column1.ActualWidth + (isScrolling ? 0 : 1);
    public double ThirdColumnWidth => Column2.ActualWidth + (isScrolling ? 0 : 1);
    public double FourthColumnWidth => Column3.ActualWidth;

    private double headerWidth;
    public double HeaderWidth
    {
        get => headerWidth;
        // The setter raises no notification, so the scroll handler raises it.
        private set => headerWidth = value;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is ProbeMismatchDialogViewModel viewModel)
        {
            this.viewModel = viewModel;
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    protected void OnPropertyChanged([CallerMemberName] string? name = null)
    {
        PropertyChanged?.Invoke(this, new(name));
    }
}
