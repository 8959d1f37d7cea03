/*
 * Copies an InsertableItemViewModel's DisplayedTextResourceId into DisplayedText. An Rx
 * subscription to DataContextChanged, made in the constructor, sets up a text subscription for
 * each new view model and disposes the one before it; Dispose ends both.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.InsertableItems;

namespace GarraRio.Wpf.MathsChannels.FormulaEditor.InsertItemsSections.InsertableItems
{
    /// <summary>
    /// Interaction logic for InsertItemView.xaml
    /// </summary>
    internal sealed partial class InsertItemView : UserControl, IDisposable
    {
        private readonly CompositeDisposable _compositeDisposable;
        /// <summary>
        /// Holds only the current view model's text subscription and is replaced on each accepted
        /// data context.
        /// </summary>
        private CompositeDisposable? _viewModelCompositeDisposable;
        private InsertableItemViewModel? _viewModel;

        private string _displayedText;
        public string DisplayedText
        {
            get => _displayedText;
            private set => _displayedText = value;
        }

        public InsertItemView()
        {
            InitializeComponent();

            CompositeDisposable disposableCollection = [];

            Observable.
                FromEventPattern<DependencyPropertyChangedEventHandler, DependencyPropertyChangedEventArgs>
                (handler => this.DataContextChanged += handler, handler => this.DataContextChanged -= handler)
                .Subscribe(pattern => this.OnDataContextChanged(pattern.Sender, pattern.EventArgs))
                .DisposeWith(disposableCollection);

            this._compositeDisposable = disposableCollection;
        }

        public void Dispose()
        {
            // Ends the DataContextChanged subscription as well as the current text subscription.
            this._compositeDisposable?.Dispose();
            this._viewModelCompositeDisposable?.Dispose();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any other new value, null included, returns early, so the last view model's
            // subscription stays active.
            if (e.NewValue is not InsertableItemViewModel viewModel)
                return;

            this._viewModel = viewModel;

            // Disposed first so the old view model stops writing DisplayedText before the new one
            // is attached.
            this._viewModelCompositeDisposable?.Dispose();

            this.ConfigureTextChanges(this._viewModel);
        }

        private void ConfigureTextChanges(InsertableItemViewModel viewModel)
        {
            if (viewModel is null)
            {
                this.Visibility = Visibility.Collapsed;
                return;
            }

            CompositeDisposable disposableCollection = [];

            // The disposable that AttachMethodUp returns is collected here, so a later data
            // context change or Dispose can end the link.
            viewModel
                .AttachMethodUp(() => viewModel.DisplayedTextResourceId,
                x => this.DisplayedText = x)
                .DisposeWith(disposableCollection);

            this._viewModelCompositeDisposable = disposableCollection;
        }
    }
}
