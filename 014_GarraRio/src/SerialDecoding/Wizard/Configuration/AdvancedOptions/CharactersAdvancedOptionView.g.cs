namespace GarraRio.Wpf.SerialDecoding.Wizard.Configuration.AdvancedOptions {
    using System;
    using System.Linq.Expressions;
    using System.Reactive;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions;
    using Velbebex.MVVM.Interfaces;
    using Velbebex.MVVM.IoC;
    using Velbebex.MVVM.Base;
    
    
    internal sealed partial class CharactersAdvancedOptionView : AdvancedOptionViewBase {
        
        private bool canUpdateViewModel;
        
        private readonly ISynchronizer synchronizer;
        
        private readonly System.Reactive.Disposables.CompositeDisposable lifetimeDisposables;
        
        private System.Reactive.Disposables.CompositeDisposable viewModelSubscriptions;
        
        private CharactersAdvancedOptionViewModel viewModel;
        
        public CharactersAdvancedOptionView() {
            synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>();
            this.InitializeComponent();
            this.lifetimeDisposables = new System.Reactive.Disposables.CompositeDisposable();
            this.lifetimeDisposables.Add(Observable.FromEventPattern<DependencyPropertyChangedEventHandler, DependencyPropertyChangedEventArgs>((e) => this.DataContextChanged += e, (e) => this.DataContextChanged -= e).Subscribe((_) => this.OnDataContextChanged(_.EventArgs)));
            this.canUpdateViewModel = true;
        }
        
        private void DisposeSubscriptions() {
            System.Reactive.Disposables.CompositeDisposable d = this.lifetimeDisposables;
            if ((d != null)) {
                d.Dispose();
            }
            System.Reactive.Disposables.CompositeDisposable g = this.viewModelSubscriptions;
            if ((g == null)) {
                return;
            }
            g.Dispose();
        }
        
        private void OnDataContextChanged(DependencyPropertyChangedEventArgs args) {
            CharactersAdvancedOptionViewModel d = (args.NewValue as CharactersAdvancedOptionViewModel);
            if ((d != null)) {
                this.viewModel = d;
                this.viewModel.ShouldDispose(System.Reactive.Disposables.Disposable.Create(() => this.DisposeSubscriptions()));
                System.Reactive.Disposables.CompositeDisposable g = this.viewModelSubscriptions;
                if ((g != null)) {
                    g.Dispose();
                }
                this.AttachToViewModel();
            }
        }
        
        private void AttachToViewModel() {
                this.CharacterInputTextBox.Text = this.viewModel.CharacterInput;
                this.CharacterInputTextBox.SelectionLength = this.viewModel.SelectionLength;
                this.CharacterInputTextBox.SelectionStart = this.viewModel.SelectionStart;
                CharactersAdvancedOptionView j = this;
                System.Reactive.Disposables.CompositeDisposable k = new System.Reactive.Disposables.CompositeDisposable();
                k.Add(Observable.FromEventPattern<TextChangedEventHandler, TextChangedEventArgs>((e) => this.CharacterInputTextBox.TextChanged += e, (e) => this.CharacterInputTextBox.TextChanged -= e).Subscribe((_) => this.OnTextChanged()));
                k.Add(Observable.FromEventPattern<RoutedEventHandler, RoutedEventArgs>((e) => this.CharacterInputTextBox.SelectionChanged += e, (e) => this.CharacterInputTextBox.SelectionChanged -= e).Subscribe((_) => this.OnSelectionChanged()));
                k.Add(this.viewModel.AttachMethodUp<CharactersAdvancedOptionViewModel, int>(() => this.viewModel.SelectionStart, (a) => this.UpdateSelection(a, this.viewModel.SelectionLength)));
                k.Add(this.viewModel.AttachMethodUp<CharactersAdvancedOptionViewModel, int>(() => this.viewModel.SelectionLength, (a) => this.UpdateSelection(this.viewModel.SelectionStart, a)));
                k.Add(this.viewModel.AttachMethodUp<CharactersAdvancedOptionViewModel, string>(() => this.viewModel.CharacterInput, (a) => this.UpdateText(a)));
                j.viewModelSubscriptions = k;
        }
        
        private void CharacterInputTextBox_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
            this.synchronizer.InvokeOnMainThread(() => {
                this.viewModel.SelectionLength = 0;
                this.viewModel.SelectionStart = this.CharacterInputTextBox.Text.Length;
            });
            this.OnPreviewLostKeyboardFocus(e);
        }
        
        private void OnSelectionChanged() {
            this.synchronizer.InvokeOnMainThread(() => {
                int d;
                if (this.canUpdateViewModel) {
                    d = 0;
                }
                else {
                    d = 1;
                }
                if ((d == 0)) {
                    this.viewModel.SelectionLength = this.CharacterInputTextBox.SelectionLength;
                    this.viewModel.SelectionStart = this.CharacterInputTextBox.SelectionStart;
                }
            });
        }
        
        private void OnTextChanged() {
            this.synchronizer.InvokeOnMainThread(() => {
                int d;
                if (this.canUpdateViewModel) {
                    d = 0;
                }
                else {
                    d = 1;
                }
                if ((d == 0)) {
                    this.viewModel.CharacterInput = this.CharacterInputTextBox.Text;
                }
            });
        }
        
        private void UpdateSelection(int start, int length) {
            this.RunGuarded(() => {
                if ((this.CharacterInputTextBox.SelectionStart == start)) {
                    return (this.CharacterInputTextBox.SelectionLength != length);
                }
                return true;
            }, () => {
                this.CharacterInputTextBox.SelectionStart = start;
                this.CharacterInputTextBox.CaretIndex = start;
                this.CharacterInputTextBox.SelectionLength = length;
            });
        }
        
        private void UpdateText(string text) {
            this.RunGuarded(() => (this.CharacterInputTextBox.Text != text), () => {
                this.CharacterInputTextBox.Text = text;
            });
        }
        
        private void RunGuarded(System.Func<bool> condition, System.Action update) {
            this.synchronizer.InvokeOnMainThread(() => {
                int d;
                if (condition()) {
                    d = 0;
                }
                else {
                    d = 1;
                }
                if ((d == 0)) {
                    this.canUpdateViewModel = false;
                    try {
                        update();
                    }
                    finally {
                        this.canUpdateViewModel = true;
                    }
                }
            });
        }
    }
}
