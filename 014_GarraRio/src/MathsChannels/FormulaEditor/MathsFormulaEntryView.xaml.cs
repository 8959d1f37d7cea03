/*
 * Keeps a formula text box and a MathsFormulaEntryViewModel in two-way sync. When the DataContext
 * becomes such a view model, the view copies its formula and selection into the text box. It then
 * subscribes both ways: text box edits flow to the view model, and view model changes flow back to
 * the text box through the main-thread synchronizer. A flag is raised during each programmatic
 * write, so that events fired by that write are not echoed back.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.MathsChannels.FormulaEditor;

namespace GarraRio.Wpf.MathsChannels.FormulaEditor;

/// <summary>
/// Interaction logic for MathsFormulaEntryView.xaml
/// </summary>
internal sealed partial class MathsFormulaEntryView
    : UserControl
{
    /// <summary>
    /// Resolved by name from the IoC container when the control is built; every write to the text
    /// box or view model in this class goes through it.
    /// </summary>
    private readonly ISynchronizer synchronizer = VelbebexIoC.Default
        .Resolve<ISynchronizer>("MVVMSynchronizer");

    /// <summary>
    /// Holds only the DataContextChanged subscription, made once in the constructor.
    /// </summary>
    private readonly CompositeDisposable dataContextChangedDisposable;

    /// <summary>
    /// True only while ResetSelectionWithUpdateCleanup runs its action; the two view-to-view-model
    /// handlers skip their writes while it is set.
    /// </summary>
    private bool updatingViewModel;

    /// <summary>
    /// Holds the per-view-model subscriptions built in SyncViewModelDataToView; it is replaced each
    /// time a new view model arrives.
    /// </summary>
    private CompositeDisposable? attachedDisposable;

    private MathsFormulaEntryViewModel? viewModel;

    public MathsFormulaEntryView()
    {
        this.InitializeComponent();

        this.dataContextChangedDisposable = new CompositeDisposable
        {
            Observable
                .FromEventPattern<DependencyPropertyChangedEventHandler, DependencyPropertyChangedEventArgs>(
                    addHandler: h => this.DataContextChanged += h,
                    removeHandler: h => this.DataContextChanged -= h)
                .Subscribe(ep => this.OnDataContextChanged(ep.EventArgs)),
        };
    }

    /// <summary>
    /// Registered with the view model so that disposing it also detaches this view from both its
    /// DataContext and text box events.
    /// </summary>
    private void DisposeAttachedAndDataContextDisposable()
    {
        this.dataContextChangedDisposable?.Dispose();
        this.attachedDisposable?.Dispose();
    }

    private void OnDataContextChanged(DependencyPropertyChangedEventArgs e)
    {
        // Any DataContext that is not this view model type, null included, is ignored, and the
        // current bindings stay in place.
        if (e.NewValue is MathsFormulaEntryViewModel viewModel)
        {
            this.viewModel = viewModel;
            this.viewModel.ShouldDispose(System.Reactive.Disposables.Disposable.Create(this.DisposeAttachedAndDataContextDisposable));

            // The old subscriptions are dropped before new ones are built, so events never reach
            // two view models at once.
            this.attachedDisposable?.Dispose();

            this.SyncViewModelDataToView();
        }
    }

    private void GenericPreviewLostKeyboardFocus(object sender, RoutedEventArgs e)
    {
        // Marking the preview event handled keeps the keyboard focus from leaving the control that
        // raised it.
        e.Handled = true;
    }

    private void SyncViewModelDataToView()
    {
        // Initial values are copied before any handler is attached, so these writes reach no
        // subscriber.
        this.FormulaTextBox.Text = this.viewModel!.Formula;

        this.FormulaTextBox.SelectionStart = this.viewModel!.SelectionStart;

        this.FormulaTextBox.SelectionLength = this.viewModel!.SelectionLength;

        this.attachedDisposable = new CompositeDisposable
        {
            Observable
                .FromEventPattern<TextChangedEventHandler, TextChangedEventArgs>(
                    h => this.FormulaTextBox.TextChanged += h,
                    h => this.FormulaTextBox.TextChanged -= h)
                .Subscribe(_ => this.SyncViewModelDataFromView()),

            Observable
                .FromEventPattern<RoutedEventHandler, RoutedEventArgs>(
                    h => this.FormulaTextBox.SelectionChanged += h,
                    h => this.FormulaTextBox.SelectionChanged -= h)
                .Subscribe(_ => this.SyncViewSelectionFromViewModel()),

            this.viewModel.AttachMethodUp(() => this.viewModel!.SelectionStart, start => this.UpdateViewModelSelection(start: start, length: this.viewModel!.SelectionLength)),
            this.viewModel.AttachMethodUp(() => this.viewModel!.SelectionLength, length => this.UpdateViewModelSelection(start: this.viewModel!.SelectionStart, length: length)),
            this.viewModel.AttachMethodUp(() => this.viewModel!.Formula, this.OnViewModelFormulaChanged),
        };
    }

    private void UpdateViewModelSelection(int start, int length)
    {
        this.synchronizer.InvokeOnMainThread(
            this.ResetSelectionWithUpdateCleanup(
                condition: () => this.FormulaTextBox.SelectionStart != start || this.FormulaTextBox.SelectionLength != length,
                action: () =>
                {
                    this.FormulaTextBox.SelectionStart = start;
                    // Setting CaretIndex after SelectionStart and before SelectionLength places
                    // the caret at the selection start.
                    this.FormulaTextBox.CaretIndex = start;
                    this.FormulaTextBox.SelectionLength = length;
                    this.TryScrollSoSelectedCharactersAreVisible();
                }));
    }

    private void OnViewModelFormulaChanged(string formula)
    {
        this.synchronizer.InvokeOnMainThread(
            this.ResetSelectionWithUpdateCleanup(
                condition: () => this.FormulaTextBox.Text != formula,
                action: () => this.FormulaTextBox.Text = formula));
    }

    /// <summary>
    /// Builds, rather than runs, the guarded action; the synchronizer invokes the returned
    /// delegate. The finally clears the flag even when the action throws.
    /// </summary>
    private Action ResetSelectionWithUpdateCleanup(
        Func<bool> condition,
        Action action) => () =>
            {
                if (condition())
                {
                    try
                    {
                        this.updatingViewModel = true;
                        action();
                    }
                    finally
                    {
                        this.updatingViewModel = false;
                    }
                }
            };

    private void TryScrollSoSelectedCharactersAreVisible()
    {
        // The rectangle of character 0 is the reference for horizontal scrolling; an empty
        // rectangle means there is no layout yet, so nothing is scrolled.
        var lastViewableCharacterRect = this.FormulaTextBox.GetRectFromCharacterIndex(0);

        if (lastViewableCharacterRect == Rect.Empty)
        {
            return;
        }

        var rightOffsetForLastCharacter = Math.Max(0, this.viewModel!.SelectionStart - 1);

        // Scrolling happens only when the characters just before the selection and at its last
        // index are both spaces.
        if (rightOffsetForLastCharacter >= this.FormulaTextBox.Text.Length || this.FormulaTextBox.Text[rightOffsetForLastCharacter] != ' ')
        {
            return;
        }

        var selectionStartCharacterRect = this.FormulaTextBox.GetRectFromCharacterIndex(this.viewModel.SelectionStart);

        var leftOffsetForLastCharacter = Math.Max(0, this.viewModel!.SelectionStart + this.viewModel.SelectionLength - 1);

        if (leftOffsetForLastCharacter >= this.FormulaTextBox.Text.Length || this.FormulaTextBox.Text[leftOffsetForLastCharacter] != ' ')
        {
            return;
        }

        // For example, with text "a + b ", start 2 and length 0, indices 1 and 1 are spaces, so
        // the view scrolls until character 2 sits near the middle of the box.
        var newOffset = selectionStartCharacterRect.Left - lastViewableCharacterRect.Left - (this.FormulaTextBox.ActualWidth / 2);

        this.FormulaTextBox.ScrollToHorizontalOffset(newOffset);
    }

    private void SyncViewModelDataFromView()
    {
        this.synchronizer.InvokeOnMainThread(
            () =>
            {
                if (!this.updatingViewModel)
                {
                    this.viewModel!.Formula = this.FormulaTextBox.Text;
                }
            });
    }

    private void SyncViewSelectionFromViewModel()
    {
        this.synchronizer.InvokeOnMainThread(
            () =>
            {
                if (!this.updatingViewModel)
                {
                    // Length is written before start, so the view model's start callback later
                    // pairs the new start with the already updated length.
                    this.viewModel!.SelectionLength = this.FormulaTextBox.SelectionLength;
                    this.viewModel!.SelectionStart = this.FormulaTextBox.SelectionStart;
                }
            });
    }
}
